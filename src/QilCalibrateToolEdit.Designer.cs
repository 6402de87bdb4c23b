using JczTools.QControl;

namespace QImageLib
{
    partial class QilCalibrateToolEdit
    {
        private CQLabelTextBox cqLabelTextBoxOriginX;
        private CQLabelTextBox cqLabelTextBoxOriginY;
        private CQLabelTextBox cqLabelTextBoxScaleX;
        private CQLabelTextBox cqLabelTextBoxScaleY;

        private void InitializeComponent()
        {
            this.cqLabelTextBoxOriginX = new CQLabelTextBox();
            this.cqLabelTextBoxOriginY = new CQLabelTextBox();
            this.cqLabelTextBoxScaleX = new CQLabelTextBox();
            this.cqLabelTextBoxScaleY = new CQLabelTextBox();
            // Docked to the top last first, so they stand as origin X, Y, scale X, Y.
            foreach (CQLabelTextBox box in new CQLabelTextBox[] { this.cqLabelTextBoxScaleY, this.cqLabelTextBoxScaleX, this.cqLabelTextBoxOriginY, this.cqLabelTextBoxOriginX })
            {
                box.Dock = System.Windows.Forms.DockStyle.Top;
                box.ValueChanged += new System.EventHandler(this.cqLabelTextBox_ValueChanged);
                this.Controls.Add(box);
            }
            this.Padding = new System.Windows.Forms.Padding(8);
        }
    }
}
