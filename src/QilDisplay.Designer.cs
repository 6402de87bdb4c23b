using System.Windows.Forms;
using JczTools;

namespace QImageLib
{
    partial class QilDisplay
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopLive();
                if (components != null)
                    components.Dispose();
            }
            QilDll.QIL_FreeDisplay(m_idDisplay);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.fitWindowToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("FITWINDOW", "Fit window"), null, fitWindowToolStripMenuItem_Click),
                this.toolStripSeparator1 = new ToolStripSeparator(),
                this.zoomInToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("ZOOMIN", "Zoom in"), null, zoomInToolStripMenuItem_Click),
                this.zoomOutToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("ZOOMOUT", "Zoom out"), null, zoomOutToolStripMenuItem_Click),
                this.toolStripSeparator2 = new ToolStripSeparator(),
                this.zoomWindowToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("ZOOMWINDOW", "Zoom window"), null, zoomWindowToolStripMenuItem_Click),
                this.toolStripSeparator3 = new ToolStripSeparator(),
                this.saveToFileToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("SAVETOFILE", "Save to file"), null, saveToFileToolStripMenuItem_Click),
                this.cameraParamToolStripMenuItem = new ToolStripMenuItem(QLangFile.Str("CAMERAPARAM", "Camera param"), null, cameraParamToolStripMenuItem_Click) });
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.Paint += new PaintEventHandler(this.QilDisplay_Paint);
            this.MouseDown += new MouseEventHandler(this.QilDisplay_MouseDown);
            this.MouseMove += new MouseEventHandler(this.QilDisplay_MouseMove);
            this.MouseUp += new MouseEventHandler(this.QilDisplay_MouseUp);
            this.MouseWheel += new MouseEventHandler(this.QilDisplay_MouseWheel);
        }
    }
}
