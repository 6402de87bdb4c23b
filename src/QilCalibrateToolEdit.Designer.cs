using System.Windows.Forms;
using JczTools;
using JczTools.QControl;

namespace QImageLib
{
    partial class QilCalibrateToolEdit
    {
        private CQLabelTextBox[] cqLabelTextBoxes = new CQLabelTextBox[4];

        private void InitializeComponent()
        {
            string[] strTitles = { QLangFile.Str("ORIGINX", "Origin X"), QLangFile.Str("ORIGINY", "Origin Y"), QLangFile.Str("SCALEX", "Scale X"), QLangFile.Str("SCALEY", "Scale Y") };
            for (int i = cqLabelTextBoxes.Length - 1; i >= 0; i--)
            {
                this.cqLabelTextBoxes[i] = new CQLabelTextBox { Dock = DockStyle.Top, TitleText = strTitles[i] };
                this.cqLabelTextBoxes[i].ValueChanged += new System.EventHandler(this.cqLabelTextBox_ValueChanged);
                this.Controls.Add(this.cqLabelTextBoxes[i]);
            }
            this.Padding = new Padding(8);
        }
    }
}
