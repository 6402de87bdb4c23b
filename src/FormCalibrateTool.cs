/*
 * Wraps a QilCalibrateToolEdit in a dialog that edits a QilCalibrateTool and undoes the edits
 * unless the dialog closes with OK. Tool and ShowRealParam pass straight through to the edit
 * control. Tool must be set before the form loads, because the snapshot is taken on load. On
 * close, any result other than OK copies that snapshot back into the same tool object.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JczTools;

namespace QImageLib
{
    public partial class FormCalibrateTool : Form
    {
        [DllImport("BitDotNetLic.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum(int p0);
        [DllImport("BitDotNetLic-x64.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum_x64(int p0);

        private System.ComponentModel.IContainer components;
        private QilCalibrateToolEdit qilCalibrateToolEdit1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Set this before showing the dialog; the Load handler snapshots whatever tool is here at
        /// that moment.
        /// </summary>
        public QilCalibrateTool Tool
        {
            get { return qilCalibrateToolEdit1.CalibrateTool; }
            set { qilCalibrateToolEdit1.CalibrateTool = value; }
        }

        public bool ShowRealParam 
        {
            get { return qilCalibrateToolEdit1.ShowRealParam; }
            set { qilCalibrateToolEdit1.ShowRealParam = value; }
        }

        /// <summary>
        /// Stays null when no tool was set at load, and then closing restores nothing.
        /// </summary>
        QilCalibrateTool m_saveCalibrateTool;

        public FormCalibrateTool()
        {
            InitializeComponent();
        }

        // Keeps a copy of the tool for Cancel to put back.
        private void FormCalibrateTool_Load(object sender, EventArgs e)
        {
            Text = QLangFile.Str("CALIBRATION", "Calibration");
            buttonOK.Text = QLangFile.Str("IDOK", "OK");
            buttonCancel.Text = QLangFile.Str("IDCANCEL", "Cancel");
            if (null != Tool)
            {
                m_saveCalibrateTool = new QilCalibrateTool();
                m_saveCalibrateTool.CopyFrom(Tool);
            }
        }

        private void FormCalibrateTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancel, the close box and any other non-OK result all discard the edits. For
            // example, a value changed from 1 to 2 in the editor goes back to 1.
            if (DialogResult != DialogResult.OK && null != m_saveCalibrateTool)
                Tool.CopyFrom(m_saveCalibrateTool);
        }
    };
}
