using System;
using System.Windows.Forms;
using JczTools;

namespace QImageLib
{
    public partial class QilCalibrateToolEdit : UserControl
    {
        QilCalibrateTool m_toolCalibrate = null;
        bool m_bShowRealParam = true;

        public QilCalibrateToolEdit()
        {
            InitializeComponent();
            cqLabelTextBoxOriginX.TitleText = QLangFile.Str("ORIGINX", "Origin X");
            cqLabelTextBoxOriginY.TitleText = QLangFile.Str("ORIGINY", "Origin Y");
            cqLabelTextBoxScaleX.TitleText = QLangFile.Str("SCALEX", "Scale X");
            cqLabelTextBoxScaleY.TitleText = QLangFile.Str("SCALEY", "Scale Y");
        }

        /// <summary>
        /// Setting it shows the tool's values; each edit is then written into the tool.
        /// </summary>
        public QilCalibrateTool CalibrateTool
        {
            get { return m_toolCalibrate; }
            set
            {
                m_toolCalibrate = null;
                cqLabelTextBoxOriginX.SetValue(value.OriginX);
                cqLabelTextBoxOriginY.SetValue(value.OriginY);
                cqLabelTextBoxScaleX.SetValue(value.ScaleX);
                cqLabelTextBoxScaleY.SetValue(value.ScaleY);
                m_toolCalibrate = value;
            }
        }

        // Shows or hides the scale fields, the ones in real units.
        public bool ShowRealParam
        {
            get { return m_bShowRealParam; }
            set { m_bShowRealParam = cqLabelTextBoxScaleX.Visible = cqLabelTextBoxScaleY.Visible = value; }
        }

        private void cqLabelTextBox_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (null != m_toolCalibrate)
                {
                    m_toolCalibrate.OriginX = cqLabelTextBoxOriginX.GetValue();
                    m_toolCalibrate.OriginY = cqLabelTextBoxOriginY.GetValue();
                    m_toolCalibrate.ScaleX = cqLabelTextBoxScaleX.GetValue();
                    m_toolCalibrate.ScaleY = cqLabelTextBoxScaleY.GetValue();
                }
            }
            catch { }
        }
    }
}
