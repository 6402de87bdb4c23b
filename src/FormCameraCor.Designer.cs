using System.Drawing;
using System.Windows.Forms;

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
            this.panel1 = new Panel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.qilDisplay1 = new QilDisplay();
            this.panel2 = new Panel();
            this.groupBox1 = new GroupBox();
            this.cqLabelTextBox1 = new JczTools.QControl.CQLabelTextBox();
            this.cqLabelTextBox2 = new JczTools.QControl.CQLabelTextBox();
            this.buttonCali = new Button();
            this.panel1.Controls.AddRange(new Control[] { this.buttonOK, this.buttonCancel });
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Height = 44;
            this.buttonOK.Top = 10;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Top = 10;
            this.qilDisplay1.Dock = DockStyle.Fill;
            this.panel2.Controls.AddRange(new Control[] { this.groupBox1, this.buttonCali });
            this.panel2.Dock = DockStyle.Right;
            this.panel2.Width = 220;
            this.groupBox1.Controls.AddRange(new Control[] { this.cqLabelTextBox1, this.cqLabelTextBox2 });
            this.groupBox1.Bounds = new Rectangle(6, 6, 208, 84);
            this.cqLabelTextBox1.Bounds = new Rectangle(8, 20, 192, 24);
            this.cqLabelTextBox2.Bounds = new Rectangle(8, 50, 192, 24);
            this.buttonCali.Bounds = new Rectangle(6, 100, 208, 28);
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
