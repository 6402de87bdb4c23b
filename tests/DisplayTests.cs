using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QImageLib.Tests
{
    public class DisplayTests
    {
        internal static void Mouse(Control control, string strEvent, int nX, int nY, int nDelta = 0)
        {
            typeof(Control).GetMethod(strEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, nX, nY, nDelta) });
        }

        // A 160 x 120 display on a shown form, at zoom 1.
        static QilDisplay Display(Form form)
        {
            QilDisplay display = new QilDisplay { Dock = DockStyle.Fill };
            form.ClientSize = new Size(160, 120);
            form.Controls.Add(display);
            form.Show();
            return display;
        }

        static Color Pixel(Control control, int nX, int nY)
        {
            using (Bitmap bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
                return bmp.GetPixel(nX, nY);
            }
        }

        [Fact]
        public void ShowsTheImageAndDrawsASearchHitInGreen()
        {
            QilDll.QIL_ID idImage = SearchPatternToolTests.Picture();
            QilSearchPatternTool tool = SearchPatternToolTests.TrainedTool(idImage);
            tool.Search(idImage);
            using (Form form = new Form())
            {
                QilDisplay display = Display(form);
                display.Image = idImage;
                display.ZoomFit();
                Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), Pixel(display, 110, 73).ToArgb());
                display.StaticGraphicsSearchResult(tool, 1);
                // The rect's left side at x 100 and the X axis from the hit origin (112, 82).
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), Pixel(display, 100, 80).ToArgb());
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), Pixel(display, 118, 82).ToArgb());
                Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), Pixel(display, 60, 10).ToArgb());
            }
        }

        [Fact]
        public void LiveShowsNewCameraFrames()
        {
            QilCamera camera = new QilCamera();
            camera.Connect(0);
            using (Form form = new Form())
            {
                QilDisplay display = Display(form);
                display.Camera = camera;
                display.FrameUpdateTime = 20;
                display.StartLive();
                int nFrames = camera.Camera.FrameCount;
                for (int i = 0; i < 20; i++, Thread.Sleep(10))
                    Application.DoEvents();
                Assert.True(camera.Camera.FrameCount > nFrames + 1);
                Assert.NotEqual(Color.Black.ToArgb(), Pixel(display, 5, 5).ToArgb());
            }
        }

        [Fact]
        public void MouseModesAndMenuWorkTheViewAndFireTheDelegates()
        {
            using (Form form = new Form())
            {
                QilDisplay display = Display(form);
                display.Image = SearchPatternToolTests.Picture();
                display.InteractiveGraphicsAddRect(new QilDll.QIL_RECTF { x = 40, y = 40, w = 20, h = 20 }, Color.Red, "R", 0);
                string strLog = "";
                display.m_DelegateMouseMove = (x, y) => strLog += " move " + x + "," + y;
                display.m_DelegateDragStart = tag => strLog += " start " + tag;
                display.m_DelegateDraging = (tag, rc) => strLog += " drag " + rc.x + "," + rc.y;
                display.m_DelegateDragEnd = (tag, rc) => strLog += " end " + rc.x + "," + rc.y;
                display.m_DelegatePickBoxChanged = rc => strLog += " box " + rc.x + "," + rc.y + "," + rc.w + "," + rc.h;
                Mouse(display, "OnMouseDown", 50, 50);
                Assert.Equal(QilDisplay.MOUSE_STATE_DRAG, display.CurMouseState);
                Mouse(display, "OnMouseMove", 60, 45);
                Mouse(display, "OnMouseUp", 60, 45);
                Assert.Equal(QilDisplay.MOUSE_STATE_IDLE, display.CurMouseState);
                display.EnableBoxPick = true;
                Mouse(display, "OnMouseDown", 10, 10);
                Assert.Equal(QilDisplay.MOUSE_STATE_PICKBOX, display.CurMouseState);
                Mouse(display, "OnMouseMove", 30, 40);
                Mouse(display, "OnMouseUp", 30, 40);
                Assert.Equal(" start R move 60,45 drag 50,35 end 50,35 move 30,40 box 10,10,20,30", strLog);
                // Pan by (10, 5): the image point under the cursor stays there.
                display.EnableBoxPick = false;
                Mouse(display, "OnMouseDown", 10, 10);
                Assert.Equal(QilDisplay.MOUSE_STATE_PAN, display.CurMouseState);
                Mouse(display, "OnMouseMove", 20, 15);
                Mouse(display, "OnMouseUp", 20, 15);
                Mouse(display, "OnMouseMove", 20, 15);
                Assert.EndsWith("move 10,10", strLog);
                // Zoom window on the window box (0, 0, 40, 30), the image box (-10, -5, 40, 30): zoom 4.
                display.ContextMenuStrip.Items[5].PerformClick();
                Mouse(display, "OnMouseDown", 0, 0);
                Assert.Equal(QilDisplay.MOUSE_STATE_WND, display.CurMouseState);
                Mouse(display, "OnMouseMove", 40, 30);
                Mouse(display, "OnMouseUp", 40, 30);
                Mouse(display, "OnMouseMove", 84, 64);
                Assert.EndsWith("move 11,11", strLog);
                display.ContextMenuStrip.Items[0].PerformClick();
                display.ContextMenuStrip.Items[2].PerformClick();
                Mouse(display, "OnMouseMove", 0, 0);
                Assert.EndsWith("move 40,30", strLog);
                Mouse(display, "OnMouseWheel", 0, 0, -120);
                Mouse(display, "OnMouseMove", 0, 0);
                Assert.EndsWith("move 40,30", strLog);
                Mouse(display, "OnMouseMove", 8, 0);
                Assert.EndsWith("move 45,30", strLog);
            }
        }
    }
}
