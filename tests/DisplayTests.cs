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

        // The picture at zoom 1 on a shown form.
        static QilDisplay Display()
        {
            QilDisplay display = new QilDisplay { Dock = DockStyle.Fill };
            new Form { ClientSize = new Size(160, 120), Controls = { display } }.Show();
            display.Image = SearchPatternToolTests.Picture();
            return display;
        }

        static int Pixel(Control control, int nX, int nY)
        {
            Bitmap bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp.GetPixel(nX, nY).ToArgb();
        }

        [Fact]
        public void ShowsTheImageAndASearchHitInGreen()
        {
            QilDisplay display = Display();
            QilSearchPatternTool tool = SearchPatternToolTests.Trained();
            tool.Search(display.Image);
            display.StaticGraphicsSearchResult(tool, 1);
            // The pattern, the rect's left side at x 100 and the X axis from the hit (112, 82).
            Assert.Equal(new int[] { -1, Color.Lime.ToArgb(), Color.Lime.ToArgb() }, new int[] { Pixel(display, 110, 73), Pixel(display, 100, 80), Pixel(display, 118, 82) });
        }

        [Fact]
        public void LiveShowsNewCameraFrames()
        {
            QilDisplay display = Display();
            display.Camera = new QilCamera();
            display.Camera.Connect(0);
            display.FrameUpdateTime = 20;
            display.StartLive();
            for (int i = 0; i < 20; i++, Thread.Sleep(10))
                Application.DoEvents();
            Assert.True(display.Camera.Camera.FrameCount > 2);
            Assert.Equal(Color.DimGray.ToArgb(), Pixel(display, 0, 0));
        }

        [Fact]
        public void MouseModesAndMenuMoveTheViewAndFireTheDelegates()
        {
            QilDisplay display = Display();
            display.InteractiveGraphicsAddRect(new QilDll.QIL_RECTF { x = 40, y = 40, w = 20, h = 20 }, Color.Red, "R", 0);
            string strLog = "";
            display.m_DelegateMouseMove = (x, y) => strLog += " " + x + "," + y;
            display.m_DelegateDragStart = tag => strLog += " " + tag;
            display.m_DelegateDragEnd = (tag, rc) => strLog += " end " + rc.x + "," + rc.y;
            display.m_DelegatePickBoxChanged = rc => strLog += " box " + rc.x + "," + rc.y + "," + rc.w + "," + rc.h;
            // Drag the rect by (10, -5), pick a box, pan by (10, 5), zoom to the window box (0, 0, 40, 30).
            for (int i = 0; i < 4; i++)
            {
                display.EnableBoxPick = i == 1;
                if (i == 3)
                    display.ContextMenuStrip.Items[5].PerformClick();
                Mouse(display, "OnMouseDown", new int[] { 50, 10, 10, 0 }[i], new int[] { 50, 10, 10, 0 }[i]);
                strLog += " " + display.CurMouseState;
                Mouse(display, "OnMouseMove", new int[] { 60, 30, 20, 40 }[i], new int[] { 45, 40, 15, 30 }[i]);
                Mouse(display, "OnMouseUp", 0, 0);
            }
            Mouse(display, "OnMouseMove", 84, 64);
            display.ContextMenuStrip.Items[0].PerformClick();
            display.ContextMenuStrip.Items[2].PerformClick();
            Mouse(display, "OnMouseWheel", 0, 0, -120);
            Mouse(display, "OnMouseMove", 8, 0);
            Assert.Equal(" R 3 60,45 end 50,35 4 30,40 box 10,10,20,30 1 20,15 2 30,25 11,11 45,30 0", strLog + " " + display.CurMouseState);
        }
    }
}
