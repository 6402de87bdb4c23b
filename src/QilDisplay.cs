/*
 * Paints an image held by a native QilDll display object and layers graphics and mouse interaction
 * over it. The display id is allocated in the constructor. Images come from the Image property or
 * from a timer that grabs camera frames, and each change calls Invalidate so Paint passes the
 * control's device context to the native renderer. One graphics list per display holds untagged
 * static overlays and tagged interactive rectangles. Mouse handlers run a small state machine
 * (pan, zoom window, box pick or drag) and report through the public delegate fields.
 */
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
    /// <summary>
    /// Callback types the control raises: the picked box after a box drag, the pointer position in
    /// image coordinates, and the start, movement and end of dragging a tagged graphic.
    /// </summary>
    public delegate void OnDelegateDisplayPickBoxChanged(QilDll.QIL_RECTF rcBox);
    public delegate void OnDisplayMouseMove(double dX, double dY);
    public delegate void On_DelegateContourDrag(QilDll.QIL_ID idContour, double dOffsetX, double dOffsetY);
    public delegate void OnDelegateDragStart(string strTag);
    public delegate void OnDelegateDraging(string strTag, QilDll.QIL_RECTF rc);
    public delegate void OnDelegateDragEnd(string strTag, QilDll.QIL_RECTF rc);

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
        /// IDLE lies between gestures; PAN moves the view, WND zooms to the dragged box, DRAG moves
        /// a tagged graphic, and PICKBOX reports the dragged box.
        /// </summary>
        public const int MOUSE_STATE_IDLE = 0;
        public const int MOUSE_STATE_PAN = 1;
        public const int MOUSE_STATE_WND = 2;
        public const int MOUSE_STATE_DRAG = 3;
        public const int MOUSE_STATE_PICKBOX = 4;
        int m_nCurMouseState;

        #region Fields
        bool m_bEnableMouseZoom;
        /// <summary>
        /// True from a left press until release; MouseMove and MouseUp act on gestures only while
        /// it is set.
        /// </summary>
        bool m_bMouseDragStart;
        /// <summary>
        /// Window position of the press; together with m_ptCurrMouseLocation it spans the
        /// rubber-band box.
        /// </summary>
        Point m_ptLastMouseLocation;
        Point m_ptCurrMouseLocation;
        /// <summary>
        /// Image point shown at the window's top-left at press time. Panning offsets from this
        /// fixed anchor instead of adding up per-move steps.
        /// </summary>
        QilDll.QIL_POINTF m_ptOldWndImageOrigin;
        QilDll.QIL_ID m_idDisplay;
        QilCamera m_cameraCur;
        /// <summary>
        /// Live timer interval in milliseconds. It is read only when StartLive creates the timer,
        /// so a change applies from the next StartLive.
        /// </summary>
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
        QilDll.QIL_ID m_idImage;
        /// <summary>
        /// Graphic hit by the press, or null when the press hit nothing; its rect is moved in place
        /// while dragging.
        /// </summary>
        QilDll.QIL_GRAPHIC m_graphicDrag;
        #endregion

        public QilDisplay()
        {
            InitializeComponent();
            m_idDisplay = QilDll.QIL_AllocDisplay();
            m_nFrameUpdateTime = 100;
        }

        /// <summary>
        /// Set while painting so that a Paint arriving during another one skips drawing.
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
                // Nothing is drawn while QilDll reports itself disabled, and exceptions from
                // painting are swallowed.
                if (QilDll.IsEnable() && !bBusy)
                {
                    bBusy = true;
                    // The HDC is released right after the native draw, since GDI+ drawing on
                    // e.Graphics is not allowed while it is held.
                    IntPtr pDC = e.Graphics.GetHdc();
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
        /// <summary>
        /// Setting the image also hands it to the native display and repaints. The getter returns
        /// the last id set, not a frame shown by the live timer.
        /// </summary>
        public QilDll.QIL_ID Image{ get { return m_idImage; } set { m_idImage = value; QilDll.QIL_DisplaySetImage(m_idDisplay, value); Invalidate(); } }
        /// <summary>
        /// Each read asks the display for a fresh copy; saveToFile frees the one it gets with
        /// QIL_FreeImage.
        /// </summary>
        public QilDll.QIL_ID GetImageCopy { get { return QilDll.QIL_GetDisplayedImageCopy(m_idDisplay); } }
        #endregion

        /// <summary>
        /// Draws one search hit in green: the train rectangle mapped onto the hit and turned by the
        /// train angle plus the hit angle. It then draws the train origin's axes at the hit origin,
        /// turned by the axis angle plus the hit angle. Exceptions are ignored.
        /// </summary>
        public void StaticGraphicsSearchResult(QilSearchPatternTool searchTool, int nIndexOfResult)
        {
            try
            {
                QilDll.CQilSearchResult rlt = searchTool.GetResult(nIndexOfResult);

                QilDll.QIL_RECTF TrainRect = searchTool.GetTrainRect();
                // Stays 0 unless affine rects are enabled, so the mapped rect is then turned by
                // the hit angle alone.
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
                StaticGraphicsAddAxisXY(ptOri, dx, dy, da + rlt.fAngle, Color.FromArgb(0, 255, 0));
            }
            catch 
            { }
        }

        // Shows a camera frame now, then one every FrameUpdateTime ms on this control's thread.
        public void StartLive()
        {
            // Disposes any running timer first, so repeated calls never leave two timers ticking.
            StopLive();
            m_timerShow = new System.Timers.Timer(m_nFrameUpdateTime);
            m_timerShow.SynchronizingObject = this;
            m_timerShow.Elapsed += new ElapsedEventHandler(m_timerShow_Elapsed);
            m_timerShow_Elapsed(null, null);
            m_timerShow.Start();
        }

        public void StopLive()
        {
            if (null != m_timerShow)
                m_timerShow.Dispose();
            m_timerShow = null;
        }

        private void m_timerShow_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick grabs, hands over and frees one frame, so Camera must be set before
            // StartLive.
            QilDll.QIL_ID idFrame = m_cameraCur.Grab();
            QilDll.QIL_DisplaySetImage(m_idDisplay, idFrame);
            QilDll.QIL_FreeImage(idFrame);
            Invalidate();
        }

        public void StaticGraphicsClear()
        {
            // Only untagged graphics count as static; tagged interactive rects survive the clear.
            QilDll.QIL_DisplayGraphics(m_idDisplay).RemoveAll(g => null == g.strTag);
            Invalidate();
        }

        // The point dX, dY from ptCentre, turned about it by dAngle degrees.
        static QilDll.QIL_POINTF Turn(QilDll.QIL_POINTF ptCentre, double dX, double dY, double dAngle)
        {
            // Standard 2D rotation. For example, dX 1, dY 0 and 90 degrees about centre (5,5)
            // gives (5,6).
            double dRad = dAngle * Math.PI / 180;
            return new QilDll.QIL_POINTF { x = ptCentre.x + dX * Math.Cos(dRad) - dY * Math.Sin(dRad), y = ptCentre.y + dX * Math.Sin(dRad) + dY * Math.Cos(dRad) };
        }

        public void StaticGraphicsAddRectAffine(QilDll.QIL_RECTF rc, double dAngle, Color color)
        {
            QilDll.QIL_POINTF[] pts = new QilDll.QIL_POINTF[5];
            // Corners go round the centre as i=0 (-w/2,-h/2), 1 (+,-), 2 (+,+), 3 (-,+), and i=4
            // repeats corner 0 to close the outline. For example, rc 0,0,10,4 at 0 degrees gives
            // (0,0),(10,0),(10,4),(0,4),(0,0).
            for (int i = 0; i < 5; i++)
                pts[i] = Turn(new QilDll.QIL_POINTF { x = rc.x + rc.w / 2, y = rc.y + rc.h / 2 }, (i == 1 || i == 2 ? 0.5 : -0.5) * rc.w, (i == 2 || i == 3 ? 0.5 : -0.5) * rc.h, dAngle);
            QilDll.QIL_DisplayGraphics(m_idDisplay).Add(new QilDll.QIL_GRAPHIC { points = pts, color = color });
            Invalidate();
        }

        public void StaticGraphicsAddAxisXY(QilDll.QIL_POINTF ptOrigin, double dLenX, double dLenY, double dAngle, Color color)
        {
            // A polyline from the X-axis tip through the origin to the Y-axis tip, so both arms
            // meet at ptOrigin. For example, lengths 10 and 5 at 0 degrees from (0,0) give
            // (10,0),(0,0),(0,5).
            QilDll.QIL_DisplayGraphics(m_idDisplay).Add(new QilDll.QIL_GRAPHIC { points = new QilDll.QIL_POINTF[] { Turn(ptOrigin, dLenX, 0, dAngle), ptOrigin, Turn(ptOrigin, 0, dLenY, dAngle) }, color = color });
            Invalidate();
        }

        public void RefreshCenterLine(bool bShow, bool bDash, Color color)
        {
            QilDll.QIL_DisplaySetCenterLine(m_idDisplay, bShow, bDash, color);
            Invalidate();
        }

        public void InteractiveGraphicsAddRect(QilDll.QIL_RECTF rc, Color color, string strTag, int nReserved)
        {
            // The tag makes this rect findable by InteractiveGraphicsGetRect and keeps it through
            // StaticGraphicsClear.
            QilDll.QIL_DisplayGraphics(m_idDisplay).Add(new QilDll.QIL_GRAPHIC { strTag = strTag, rc = rc, color = color });
            Invalidate();
        }

        public bool InteractiveGraphicsGetRect(string strTag, ref QilDll.QIL_RECTF rc)
        {
            // With duplicate tags, the most recently added rect wins. When none matches, rc keeps
            // its incoming value and false is returned.
            QilDll.QIL_GRAPHIC graphic = QilDll.QIL_DisplayGraphics(m_idDisplay).FindLast(g => g.strTag == strTag);
            rc = null == graphic ? rc : graphic.rc;
            return null != graphic;
        }

        public void ZoomFit()
        {
            QilDll.QIL_DisplayZoomToRect(m_idDisplay, new QilDll.QIL_RECTF(), Width, Height);
            Invalidate();
        }

        void ZoomAt(int nX, int nY, double dFactor)
        {
            // Passes both the window point and the image point under it, so the zoom is anchored
            // at that spot.
            QilDll.QIL_DisplayZoomAt(m_idDisplay, QilDll.QIL_DisplayWndToImage(m_idDisplay, nX, nY), nX, nY, dFactor);
            Invalidate();
        }

        private void fitWindowToolStripMenuItem_Click(object sender, EventArgs e) { ZoomFit(); }
        /// <summary>
        /// Menu zooms anchor on the control centre; 2.0 doubles the scale and 0.5 halves it.
        /// </summary>
        private void zoomInToolStripMenuItem_Click(object sender, EventArgs e) { ZoomAt(Width / 2, Height / 2, 2.0); }
        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e) { ZoomAt(Width / 2, Height / 2, 0.5); }
        /// <summary>
        /// Only arms the mode; the next left drag draws a box, and MouseUp zooms to it.
        /// </summary>
        private void zoomWindowToolStripMenuItem_Click(object sender, EventArgs e) { m_nCurMouseState = MOUSE_STATE_WND; }

        private void saveToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog { Filter = "PNG|*.png" };
            QilDll.QIL_ID idImage = GetImageCopy;
            if (idImage != QilDll.QIL_ID.Q_INVALID && dlg.ShowDialog() == DialogResult.OK)
                QilDll.QIL_SaveImageToFile(idImage, dlg.FileName);
            // The copy is freed on every path, whether the user saved or cancelled.
            QilDll.QIL_FreeImage(idImage);
        }

        private void cameraParamToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (null != m_cameraCur)
                new CameraControlDialog(m_cameraCur.Camera).Show(this);
        }

        /// <summary>
        /// Maps the press and current window points to image coordinates and normalises them, so
        /// dragging up-left still gives a positive size. For example, with a 1:1 mapping, (50,40)
        /// to (10,20) gives x 10, y 20, w 40, h 20.
        /// </summary>
        QilDll.QIL_RECTF MouseBox()
        {
            QilDll.QIL_POINTF pt1 = QilDll.QIL_DisplayWndToImage(m_idDisplay, m_ptLastMouseLocation.X, m_ptLastMouseLocation.Y);
            QilDll.QIL_POINTF pt2 = QilDll.QIL_DisplayWndToImage(m_idDisplay, m_ptCurrMouseLocation.X, m_ptCurrMouseLocation.Y);
            return new QilDll.QIL_RECTF { x = Math.Min(pt1.x, pt2.x), y = Math.Min(pt1.y, pt2.y), w = Math.Abs(pt2.x - pt1.x), h = Math.Abs(pt2.y - pt1.y) };
        }

        // A left drag moves the tagged rect it starts on, else picks a box or pans.
        private void QilDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            Focus();
            m_bMouseDragStart = true;
            m_ptLastMouseLocation = m_ptCurrMouseLocation = e.Location;
            m_ptOldWndImageOrigin = QilDll.QIL_DisplayWndToImage(m_idDisplay, 0, 0);
            // Hit-tests at the pressed point in image coordinates; the result decides between
            // dragging and the other modes.
            m_graphicDrag = QilDll.QIL_DisplayHitTest(m_idDisplay, QilDll.QIL_DisplayWndToImage(m_idDisplay, e.X, e.Y));
            // An armed zoom-window mode wins over hit-testing. Otherwise a hit graphic means drag,
            // then box pick if enabled, else pan.
            if (m_nCurMouseState != MOUSE_STATE_WND)
                m_nCurMouseState = null != m_graphicDrag ? MOUSE_STATE_DRAG : m_bEnableBoxPick ? MOUSE_STATE_PICKBOX : MOUSE_STATE_PAN;
            if (m_nCurMouseState == MOUSE_STATE_DRAG && null != m_DelegateDragStart)
                m_DelegateDragStart(m_graphicDrag.strTag);
        }

        private void QilDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            QilDll.QIL_POINTF pt = QilDll.QIL_DisplayWndToImage(m_idDisplay, e.X, e.Y);
            // The previous position is mapped before m_ptCurrMouseLocation is updated below, which
            // gives the per-move delta used for dragging.
            QilDll.QIL_POINTF ptPrev = QilDll.QIL_DisplayWndToImage(m_idDisplay, m_ptCurrMouseLocation.X, m_ptCurrMouseLocation.Y);
            // Fires on every move, whether a button is pressed or not.
            if (null != m_DelegateMouseMove)
                m_DelegateMouseMove(pt.x, pt.y);
            if (!m_bMouseDragStart)
                return;
            m_ptCurrMouseLocation = e.Location;
            if (m_nCurMouseState == MOUSE_STATE_PAN)
                QilDll.QIL_DisplayZoomAt(m_idDisplay, m_ptOldWndImageOrigin, e.X - m_ptLastMouseLocation.X, e.Y - m_ptLastMouseLocation.Y, 1.0);
            else if (m_nCurMouseState != MOUSE_STATE_DRAG)
                QilDll.QIL_DisplaySetDragBox(m_idDisplay, MouseBox());
            else
            {
                // Moves by the image-space delta since the last move, so the rect stays under the
                // pointer at any zoom level.
                m_graphicDrag.rc.x += pt.x - ptPrev.x;
                m_graphicDrag.rc.y += pt.y - ptPrev.y;
                if (null != m_DelegateDraging)
                    m_DelegateDraging(m_graphicDrag.strTag, m_graphicDrag.rc);
            }
            Invalidate();
        }

        private void QilDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            if (!m_bMouseDragStart)
                return;
            m_bMouseDragStart = false;
            // The box is taken before the state resets, and only WND and PICKBOX use it.
            QilDll.QIL_RECTF rc = MouseBox();
            // Clears the rubber-band box.
            QilDll.QIL_DisplaySetDragBox(m_idDisplay, new QilDll.QIL_RECTF());
            if (m_nCurMouseState == MOUSE_STATE_WND)
                QilDll.QIL_DisplayZoomToRect(m_idDisplay, rc, Width, Height);
            if (m_nCurMouseState == MOUSE_STATE_PICKBOX && null != m_DelegatePickBoxChanged)
                m_DelegatePickBoxChanged(rc);
            if (m_nCurMouseState == MOUSE_STATE_DRAG && null != m_DelegateDragEnd)
                m_DelegateDragEnd(m_graphicDrag.strTag, m_graphicDrag.rc);
            // Every gesture returns to IDLE, so zoom-window mode lasts for one drag only.
            m_nCurMouseState = MOUSE_STATE_IDLE;
            Invalidate();
        }

        private void QilDisplay_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!m_bDisableZoom)
                ZoomAt(e.X, e.Y, e.Delta > 0 ? 1.25 : 0.8);
        }
    };
}
