/*
 * Dialog that sets a camera's pixel-to-unit scale from a box of known size. The caller fills
 * Camera, the box fields m_dSelRect* in image pixels, and optionally StrUnit and ToolCalibrate,
 * then shows the form. On load, the box size in real units goes into two text boxes, and the box
 * is drawn as a tagged rectangle over live video. On OK, the rectangle is read back, and the typed
 * width and height divided by its pixel size become the new ScaleX and ScaleY. The Calibration
 * button opens FormCalibrateTool on the same calibrate tool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using JczTools;

namespace QImageLib
{
    public partial class FormCameraCor : Form
    {
        [DllImport("BitDotNetLic.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum(int p0);
        [DllImport("BitDotNetLic-x64.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum_x64(int p0);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private QilDisplay qilDisplay1;
        private System.Windows.Forms.GroupBox groupBox1;
        private JczTools.QControl.CQLabelTextBox cqLabelTextBox1;
        private JczTools.QControl.CQLabelTextBox cqLabelTextBox2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonCali;
        private System.Windows.Forms.Panel panel1;

        QilCamera m_camera = null;
        QilCalibrateTool m_toolCalibrate = null;

        public string m_strIniParamFile;
        public string m_strKeyName;

        public QilCamera Camera
        {
            get { return m_camera; }
            set { m_camera = value; }
        }

        public QilCalibrateTool ToolCalibrate
        {
            get { return m_toolCalibrate; }
            set { m_toolCalibrate = value; }
        }

        /// <summary>
        /// Box in image pixel coordinates. It is input on load and, after OK, holds where the user
        /// left the tagged rectangle.
        /// </summary>
        public double m_dSelRectX = 0.0;
        public double m_dSelRectY = 0.0;
        public double m_dSelRectWidth = 0.0;
        public double m_dSelRectHeight = 0.0;
        string strUnit = null;

        public string StrUnit
        {
            get { return strUnit; }
            set { strUnit = value; }
        }

        public FormCameraCor()
        {
            InitializeComponent();
        }

        private void FormCameraCor_Load(object sender, EventArgs e)
        {
            try
            {
                buttonOK.Text = QLangFile.Str("IDOK","OK");
                buttonCancel.Text = QLangFile.Str("IDCANCEL","Cancel");
                groupBox1.Text = QLangFile.Str("BOXSIZE","Box size");
                buttonCali.Text = QLangFile.Str("CALIBRATION","Calibration");

                cqLabelTextBox1.TitleText = QLangFile.Str("WIDTH","Width");
                cqLabelTextBox2.TitleText = QLangFile.Str("HEIGHT","Height");

                if (null != strUnit)
                {
                    cqLabelTextBox1.UnitText = strUnit;
                    cqLabelTextBox2.UnitText = strUnit;
                }
                // The calibration button shows only when a calibrate tool is set and its id is
                // valid.
                buttonCali.Visible = (null != m_toolCalibrate) && (m_toolCalibrate.ToolId != QilDll.QIL_ID.Q_INVALID);
                
                if(null != m_camera)
                {
                    // The box is converted from pixels to real units by the camera scale, e.g. 200 px
                    // at 0.05 gives 10.
                    double dw = m_camera.ScaleX * m_dSelRectWidth;
                    double dh = m_camera.ScaleY * m_dSelRectHeight;
                    cqLabelTextBox1.SetValue(dw);
                    cqLabelTextBox2.SetValue(dh);

                    qilDisplay1.Camera = m_camera;
                    qilDisplay1.StartLive();
                    // Removes only untagged graphics, so nothing here touches the tagged rectangle
                    // added below.
                    qilDisplay1.StaticGraphicsClear();
                    qilDisplay1.RefreshCenterLine(true, false, Color.LightGreen);

                    QilDll.QIL_RECTF BoxRect = new QilDll.QIL_RECTF(); //划出需要测量的矩形框
                    BoxRect.x = m_dSelRectX;
                    BoxRect.y = m_dSelRectY;
                    BoxRect.w = m_dSelRectWidth;
                    BoxRect.h = m_dSelRectHeight;
                    // The tag "RECT" is the key buttonOK_Click uses to find this rectangle again
                    // after the user has moved it.
                    qilDisplay1.InteractiveGraphicsAddRect(BoxRect, Color.Red, "RECT", 0);
                    qilDisplay1.ZoomFit();
                }
            }
            catch(Exception ex)
            {
                // A failure during setup is reported, but the form still opens and the button
                // layout below still runs.
                MessageBox.Show(ex.ToString());
            }
            // Centres the two buttons with a 60 px gap between them. For example, a width of 400
            // and a button 75 wide puts OK at 95 and Cancel at 230.
            buttonOK.Left = (this.Width/2) - buttonOK.Width - 30 ;
            buttonCancel.Left = (this.Width / 2) + 30;
        }

        // A bad number or no camera keeps the form open.
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                QilDll.QIL_RECTF BoxRect = new QilDll.QIL_RECTF();
                // When no tagged rect is found, the box passed in before load is used unchanged.
                if (qilDisplay1.InteractiveGraphicsGetRect("RECT", ref BoxRect))
                {
                    m_dSelRectX = BoxRect.x;
                    m_dSelRectY = BoxRect.y;
                    m_dSelRectWidth = BoxRect.w;
                    m_dSelRectHeight = BoxRect.h;
                }
                double dw = cqLabelTextBox1.GetValue();
                double dh = cqLabelTextBox2.GetValue();
                // The new scale is real units per pixel, the inverse of the load-time conversion.
                // For example, 10 typed over a 200 px box gives 0.05.
                m_camera.ScaleX = dw / m_dSelRectWidth;
                m_camera.ScaleY = dh / m_dSelRectHeight;
                // Setting DialogResult closes the modal form; this line is skipped if any step
                // above throws.
                DialogResult = DialogResult.OK;
            }
            catch { }
        }

        private void buttonCali_Click(object sender, EventArgs e)
        {
            // The nested dialog edits m_toolCalibrate itself and puts back its own snapshot when
            // not confirmed.
            using (FormCalibrateTool dlg = new FormCalibrateTool())
            {
                dlg.Tool = m_toolCalibrate;
                dlg.ShowDialog(this);
            }
        }
    }
}
