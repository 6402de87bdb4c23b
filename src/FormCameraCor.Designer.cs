using System.Drawing;
using System.Windows.Forms;
using JczTools.QControl;

namespace QImageLib
{
    partial class FormCameraCor
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button { Top = 10 };
            this.buttonCancel = new Button { Top = 10, DialogResult = DialogResult.Cancel };
            this.panel1 = new Panel { Dock = DockStyle.Bottom, Height = 44, Controls = { this.buttonOK, this.buttonCancel } };
            this.qilDisplay1 = new QilDisplay { Dock = DockStyle.Fill };
            this.cqLabelTextBox1 = new CQLabelTextBox { Bounds = new Rectangle(8, 20, 192, 24) };
            this.cqLabelTextBox2 = new CQLabelTextBox { Bounds = new Rectangle(8, 50, 192, 24) };
            this.groupBox1 = new GroupBox { Bounds = new Rectangle(6, 6, 208, 84), Controls = { this.cqLabelTextBox1, this.cqLabelTextBox2 } };
            this.buttonCali = new Button { Bounds = new Rectangle(6, 100, 208, 28) };
            this.panel2 = new Panel { Dock = DockStyle.Right, Width = 220, Controls = { this.groupBox1, this.buttonCali } };
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.buttonCali.Click += new System.EventHandler(this.buttonCali_Click);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(860, 530);
            this.Controls.AddRange(new Control[] { this.qilDisplay1, this.panel2, this.panel1 });
            this.Text = JczTools.QLangFile.Str("CAMERACOR", "Camera correction");
            this.Load += new System.EventHandler(this.FormCameraCor_Load);
        }
    }
}
