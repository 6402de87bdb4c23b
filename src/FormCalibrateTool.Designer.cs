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
            this.qilCalibrateToolEdit1 = new QilCalibrateToolEdit();
            this.panel1 = new Panel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.qilCalibrateToolEdit1.Dock = DockStyle.Fill;
            this.panel1.Controls.AddRange(new Control[] { this.buttonOK, this.buttonCancel });
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Height = 40;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(60, 8);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(180, 8);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 170);
            this.Controls.AddRange(new Control[] { this.qilCalibrateToolEdit1, this.panel1 });
            this.Load += new System.EventHandler(this.FormCalibrateTool_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormCalibrateTool_FormClosed);
        }
    }
}
