using System;
using System.Windows.Forms;

namespace QImageLib
{
    public partial class QilCalibrateToolEdit : UserControl
    {
        QilCalibrateTool m_toolCalibrate = null;
        bool m_bShowRealParam = true;

        public QilCalibrateToolEdit()
        {
            InitializeComponent();
        }

        // Shows the tool's values and writes each edit into it.
        public QilCalibrateTool CalibrateTool
        {
            get { return m_toolCalibrate; }
            set
            {
                m_toolCalibrate = null;
                for (int i = 0; i < cqLabelTextBoxes.Length; i++)
                    cqLabelTextBoxes[i].SetValue(value.Param[i]);
                m_toolCalibrate = value;
            }
        }

        // Shows the scale fields, in real units.
        public bool ShowRealParam
        {
            get { return m_bShowRealParam; }
            set { m_bShowRealParam = cqLabelTextBoxes[2].Visible = cqLabelTextBoxes[3].Visible = value; }
        }

        private void cqLabelTextBox_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < cqLabelTextBoxes.Length && null != m_toolCalibrate; i++)
                    m_toolCalibrate.Param[i] = cqLabelTextBoxes[i].GetValue();
            }
            catch { }
        }
    }
}
