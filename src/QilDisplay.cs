using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FlyCapture2Managed;
using System.Timers;
using JczTools;

namespace QImageLib
{
    //============================================================================
    //
    //  display element.
    //  May be used as an image window or
    //  as a live cam display, depending on settings
    //
    //============================================================================
    public partial class QilDisplay : UserControl
    {
        [DllImport("BitDotNetLic.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum(int p0);
        [DllImport("BitDotNetLic-x64.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum_x64(int p0);

        /// <summary>
        /// Mouse interaction modes kept in m_nCurMouseState; only one is active at a time.
        /// </summary>
        public const int MOUSE_STATE_IDLE = 0;
        public const int MOUSE_STATE_PAN = 1;
        public const int MOUSE_STATE_WND = 2;
        public const int MOUSE_STATE_DRAG = 3;
        public const int MOUSE_STATE_PICKBOX = 4;
        int m_nCurMouseState;

        #region Fileds
        bool m_bEnableMouseZoom;
        bool m_bMouseDragStart;
        Point m_ptLastMouseLocation;
        Point m_ptCurrMouseLocation;
        QilDll.QIL_POINTF m_ptOldWndImageOrigin;
        QilDll.QIL_ID m_idDisplay;
        QilCamera m_cameraCur;
        int m_nFrameUpdateTime;
        System.Timers.Timer m_timerShow;
        bool m_bDisableZoom;
        bool m_bEnableBoxPick;
        public OnDelegateDisplayPickBoxChanged m_DelegatePickBoxChanged = null;
        public OnDisplayMouseMove m_DelegateMouseMove = null;
        public On_DelegateContourDrag m_DelegateContourDrag = null;
        public OnDelegateDragStart m_DelegateDragStart = null;
        public OnDelegateDraging m_DelegateDraging = null;
        public OnDelegateDragEnd m_DelegateDragEnd = null;
        #endregion

        /// <summary>
        /// Guards QilDisplay_Paint against re-entry; set only for the span of one native draw.
        /// </summary>
        bool bBusy = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fitWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem zoomInToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem zoomWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem saveToFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraParamToolStripMenuItem;

        #region Display functions
        private void QilDisplay_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (QilDll.IsEnable() && !bBusy)
                {
                    // bBusy stops a nested paint from drawing into the DC while a draw is running.
                    bBusy = true;
                    IntPtr pDC = e.Graphics.GetHdc();
                    // The native call draws straight into the control's device context, so the HDC
                    // is released right after; any exception is swallowed, which can leave bBusy
                    // true and stop further painting.
                    QilDll.QIL_ShowDisplayToDC(m_idDisplay, pDC, this.Width, this.Height);
                    e.Graphics.ReleaseHdc(pDC);
                    bBusy = false;
                }
            }
            catch
            { }
        }
        #endregion

        #region Properties

        public QilCamera Camera { get { return m_cameraCur; } set { m_cameraCur = value; } }
        public bool DisableZoom { get { return m_bDisableZoom; } set { m_bDisableZoom = value; } }
        public bool EnableBoxPick { get { return m_bEnableBoxPick; } set { m_bEnableBoxPick = value; } }
        public int FrameUpdateTime { get { return m_nFrameUpdateTime; } set { m_nFrameUpdateTime = value; } }
        public int CurMouseState { get { return m_nCurMouseState; } }
        public QilDll.QIL_ID DisplayID { get { return m_idDisplay; } }
        public QilDll.QIL_ID Image{ get; set; }
        /// <summary>
        /// Each read asks the native layer for a new copy, so every use yields a separate image id.
        /// </summary>
        public QilDll.QIL_ID GetImageCopy { get { return QilDll.QIL_GetDisplayedImageCopy(m_idDisplay); } }
        #endregion

        /// <summary>
        /// Draws one search hit as a green rectangle and a green axis cross; errors, such as a bad
        /// index, are swallowed and nothing is drawn.
        /// </summary>
        public void StaticGraphicsSearchResult(QilSearchPatternTool searchTool, int nIndexOfResult)
        {
            try
            {
                QilDll.CQilSearchResult rlt = searchTool.GetResult(nIndexOfResult);

                QilDll.QIL_RECTF TrainRect = searchTool.GetTrainRect();
                // Stays 0 unless the affine train rect is on; GetResultMapRect then updates it to
                // the angle of the mapped rectangle.
                double dTrainAngle = 0.0;
                if (searchTool.EnabelAffineRect)
                {
                    TrainRect = searchTool.GetTrainRectAffine(ref dTrainAngle);
                }
                QilDll.QIL_RECTF rcret = searchTool.GetResultMapRect(nIndexOfResult, TrainRect, ref dTrainAngle);
                StaticGraphicsAddRectAffine(rcret, dTrainAngle, Color.FromArgb(0, 255, 0));


                QilDll.QIL_POINTF ptOri;
                ptOri.x = rlt.fOriginX;
                ptOri.y = rlt.fOriginY;
                QilDll.QIL_POINTF ptSearchOri = new QilDll.QIL_POINTF();
                double dx = 0.0;
                double dy = 0.0;
                double da = 0.0;
                searchTool.GetTrainOrigin(ref ptSearchOri, ref dx, ref dy, ref da);
                // The axis angle adds the hit's rotation to the train origin's own angle, e.g. 5 +
                // 12 gives 17 degrees.
                StaticGraphicsAddAxisXY(ptOri, dx, dy, da + rlt.fAngle, Color.FromArgb(0, 255, 0));
            }
            catch 
            { }
        }
        
    };
}
