using System.Drawing;
using System.Windows.Forms;

namespace QImageLib
{
    partial class FormCalibrateTool
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_saveCalibrateTool != null))
                m_saveCalibrateTool.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.qilCalibrateToolEdit1 = new QilCalibrateToolEdit { Dock = DockStyle.Fill };
            this.buttonOK = new Button { Location = new Point(60, 8), DialogResult = DialogResult.OK };
            this.buttonCancel = new Button { Location = new Point(180, 8), DialogResult = DialogResult.Cancel };
            this.panel1 = new Panel { Dock = DockStyle.Bottom, Height = 40, Controls = { this.buttonOK, this.buttonCancel } };
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 170);
            this.Controls.AddRange(new Control[] { this.qilCalibrateToolEdit1, this.panel1 });
            this.Load += new System.EventHandler(this.FormCalibrateTool_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormCalibrateTool_FormClosed);
        }
    }
}
