using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JczTools.QControl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QImageLib.Tests
{
    public class Tests
    {
        // A dark picture with the pattern at (20, 30) and, a corner grayed, at (100, 70).
        static QilDll.QIL_ID Picture()
        {
            Bitmap bmp = new Bitmap(160, 120);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.FromArgb(30, 30, 30));
            g.FillRectangles(Brushes.White, new Rectangle[] { new Rectangle(22, 32, 20, 6), new Rectangle(102, 72, 20, 6) });
            g.FillRectangles(Brushes.Gray, new Rectangle[] { new Rectangle(22, 38, 6, 14), new Rectangle(102, 78, 6, 14), new Rectangle(118, 72, 4, 4) });
            return QilDll.QIL_AllocImageFromBitmap(bmp);
        }

        static QilSearchPatternTool Trained()
        {
            QilSearchPatternTool tool = new QilSearchPatternTool { MaxSearchCount = 2 };
            tool.SetTrainImage(Picture());
            tool.SetTrainRect(new QilDll.QIL_RECTF { x = 20, y = 30, w = 24, h = 24 });
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = 32, y = 42 }, 12, 12, 0);
            tool.Train();
            return tool;
        }

        static string Hits(QilSearchPatternTool tool)
        {
            string strHits = "";
            for (int i = 0; i < tool.Search(Picture()); i++)
                strHits += tool.GetResult(i).fOriginX + "," + tool.GetResult(i).fOriginY + " ";
            return strHits;
        }

        static T Field<T>(object obj, string strName)
        {
            return (T)obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        static void Mouse(Control control, string strEvent, double dX, double dY, int nDelta = 0)
        {
            typeof(Control).GetMethod("OnMouse" + strEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)dX, (int)dY, nDelta) });
        }

        // The picture at zoom 1 on a shown form.
        static QilDisplay Display()
        {
            QilDisplay display = new QilDisplay { Dock = DockStyle.Fill };
            new Form { ClientSize = new Size(160, 120), Controls = { display } }.Show();
            display.Image = Picture();
            return display;
        }

        static int Pixel(Control control, int nX, int nY)
        {
            Bitmap bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp.GetPixel(nX, nY).ToArgb();
        }

        [Fact]
        public void SearchFindsBothCopiesBestFirstAtTheMinimumScore()
        {
            QilSearchPatternTool tool = Trained();
            Assert.Equal("32,42 112,82 ", Hits(tool));
            tool.MinSearchScore = 99.9;
            Assert.Equal("32,42 ", Hits(tool));
        }

        [Fact]
        public void SavedFileLoadsIntoANewToolAndOtherVersionsAreRefused()
        {
            QilSearchPatternTool tool = Trained(), loaded = new QilSearchPatternTool();
            tool.MinSearchAngle = -5;
            tool.SetPatternParam(QilSearchPatternTool.QilPatternType.Cross, new QilDll.QIL_POINTF(), 1, 2, 3, 4);
            tool.SaveParamToFile("tool1.qsp");
            Assert.True(loaded.LoadParamFromFile("tool1.qsp"));
            Assert.Equal("-5 Cross 32,42 112,82 ", loaded.MinSearchAngle + " " + loaded.PatternType + " " + Hits(loaded));
            // Saved again, the same bytes: origin, rects, image and contour came back too.
            loaded.SaveParamToFile("tool2.qsp");
            Assert.Equal(File.ReadAllBytes("tool1.qsp"), File.ReadAllBytes("tool2.qsp"));
            new QilSearchPatternTool().SaveParamToFile("tool2.qsp");
            Assert.True(new FileInfo("tool2.qsp").Length < 400);
            File.WriteAllBytes("tool2.qsp", new byte[300]);
            Assert.False(loaded.LoadParamFromFile("tool2.qsp"));
            Assert.Equal(2, loaded.MaxSearchCount);
        }

        [Fact]
        public void DisplayShowsTheImageAndASearchHitInGreen()
        {
            QilDisplay display = Display();
            QilSearchPatternTool tool = Trained();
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
                Mouse(display, "Down", new int[] { 50, 10, 10, 0 }[i], new int[] { 50, 10, 10, 0 }[i]);
                strLog += " " + display.CurMouseState;
                Mouse(display, "Move", new int[] { 60, 30, 20, 40 }[i], new int[] { 45, 40, 15, 30 }[i]);
                Mouse(display, "Up", 0, 0);
            }
            Mouse(display, "Move", 84, 64);
            display.ContextMenuStrip.Items[0].PerformClick();
            display.ContextMenuStrip.Items[2].PerformClick();
            Mouse(display, "Wheel", 0, 0, -120);
            Mouse(display, "Move", 8, 0);
            Assert.Equal(" R 3 60,45 end 50,35 4 30,40 box 10,10,20,30 1 20,15 2 30,25 11,11 45,30 0", strLog + " " + display.CurMouseState);
        }

        [Fact]
        public void CameraCorrectionShowsTheBoxInUnitsAndCorrectsTheScale()
        {
            QilCamera camera = new QilCamera { ScaleX = 0.05, ScaleY = 0.05 };
            camera.Connect(0);
            FormCameraCor form = new FormCameraCor { Camera = camera, StrUnit = "mm", m_dSelRectX = 100, m_dSelRectY = 100, m_dSelRectWidth = 200, m_dSelRectHeight = 100 };
            form.Show();
            CQLabelTextBox box1 = Field<CQLabelTextBox>(form, "cqLabelTextBox1"), box2 = Field<CQLabelTextBox>(form, "cqLabelTextBox2");
            Assert.Equal("10 5 mm False", box1.GetValue() + " " + box2.GetValue() + " " + box2.UnitText + " " + Field<Button>(form, "buttonCali").Visible);
            // Drag the red box from (199, 147) to (219, 147) in the window, zoomed to 1 from (0, -3).
            QilDisplay display = Field<QilDisplay>(form, "qilDisplay1");
            Mouse(display, "Down", 199, 147);
            Mouse(display, "Move", 219, 147);
            Mouse(display, "Up", 0, 0);
            box1.SetValue(12);
            box2.SetValue(6);
            Field<Button>(form, "buttonOK").PerformClick();
            Assert.Equal("OK 0.06 0.06 120", form.DialogResult + " " + camera.ScaleX + " " + camera.ScaleY + " " + form.m_dSelRectX);
            // Without a camera the buttons are placed still, and a calibrate tool shows its button.
            form = new FormCameraCor { ToolCalibrate = new QilCalibrateTool() };
            form.Show();
            Assert.Equal(form.Width / 2 + 30, Field<Button>(form, "buttonOK").Right + 60);
            Assert.True(Field<Button>(form, "buttonCali").Visible);
        }

        [Fact]
        public void CalibrateToolRestoresTheToolOnCancelAndKeepsEditsOnOk()
        {
            QilCalibrateTool tool = new QilCalibrateTool { ScaleX = 0.5 };
            foreach (DialogResult result in new DialogResult[] { DialogResult.Cancel, DialogResult.OK })
            {
                Assert.Equal(0, tool.OriginX);
                FormCalibrateTool form = new FormCalibrateTool { Tool = tool, ShowRealParam = false };
                form.Show();
                CQLabelTextBox[] boxes = Field<CQLabelTextBox[]>(Field<QilCalibrateToolEdit>(form, "qilCalibrateToolEdit1"), "cqLabelTextBoxes");
                Assert.Equal("0.5 False", boxes[2].GetValue() + " " + boxes[2].Visible);
                boxes[0].SetValue(7);
                form.DialogResult = result;
                form.Close();
            }
            Assert.Equal(7, tool.OriginX);
        }
    }
}
