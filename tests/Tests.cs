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
        // The pattern at (20, 30) and, with a shorter leg, at (100, 70).
        static QilDll.QIL_ID Picture()
        {
            Bitmap bmp = new Bitmap(160, 120);
            Graphics.FromImage(bmp).FillRectangles(Brushes.White, new Rectangle[] { new Rectangle(22, 32, 20, 6), new Rectangle(22, 38, 6, 14), new Rectangle(102, 72, 20, 6), new Rectangle(102, 78, 6, 12) });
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

        static void Mouse(Control control, string strEvent, int nX, int nY)
        {
            typeof(Control).GetMethod("OnMouse" + strEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, nX, nY, 0) });
        }

        // The picture at zoom 1 on a shown form.
        static QilDisplay Display()
        {
            QilDisplay display = new QilDisplay { Dock = DockStyle.Fill };
            new Form { ClientSize = new Size(160, 120), Controls = { display } }.Show();
            display.Image = Picture();
            return display;
        }

        static string Pixel(Control control, int nX, int nY)
        {
            Bitmap bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp.GetPixel(nX, nY).Name;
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
            tool.SetPatternParam(QilSearchPatternTool.QilPatternType.Cross, new QilDll.QIL_POINTF(), 1, 2, 3, 4);
            tool.SaveParamToFile("tool.qsp");
            Assert.True(loaded.LoadParamFromFile("tool.qsp"));
            Assert.Equal("Cross 32,42 112,82 ", loaded.PatternType + " " + Hits(loaded));
            loaded.SaveParamToFile("tool2.qsp");
            Assert.Equal(File.ReadAllBytes("tool.qsp"), File.ReadAllBytes("tool2.qsp"));
            new QilSearchPatternTool().SaveParamToFile("tool.qsp");
            Assert.True(new FileInfo("tool.qsp").Length < 400);
            File.WriteAllBytes("tool.qsp", new byte[300]);
            Assert.False(loaded.LoadParamFromFile("tool.qsp"));
        }

        [Fact]
        public void DisplayShowsTheImageAndASearchHitInGreen()
        {
            QilDisplay display = Display();
            QilSearchPatternTool tool = Trained();
            tool.Search(display.Image);
            display.StaticGraphicsSearchResult(tool, 1);
            // The rect's side at x 100, the X axis from the hit (112, 82).
            Assert.Equal("ff000000 ff00ff00 ff00ff00", Pixel(display, 5, 5) + " " + Pixel(display, 100, 80) + " " + Pixel(display, 118, 82));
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
        }

        [Fact]
        public void MouseDragsARectAndZoomsToAWindowBox()
        {
            QilDisplay display = Display();
            display.InteractiveGraphicsAddRect(new QilDll.QIL_RECTF { x = 40, y = 40, w = 20, h = 20 }, Color.Red, "R", 0);
            string strLog = "";
            display.m_DelegateMouseMove = (x, y) => strLog += " " + x + "," + y;
            display.m_DelegateDragEnd = (tag, rc) => strLog += " " + tag + " " + rc.x + "," + rc.y + " " + display.CurMouseState;
            Mouse(display, "Down", 50, 50);
            Mouse(display, "Move", 60, 45);
            Mouse(display, "Up", 0, 0);
            display.ContextMenuStrip.Items[5].PerformClick();
            Mouse(display, "Down", 0, 0);
            Mouse(display, "Move", 40, 30);
            Mouse(display, "Up", 0, 0);
            Mouse(display, "Move", 80, 60);
            Assert.Equal(" 60,45 R 50,35 3 40,30 20,15", strLog);
        }

        [Fact]
        public void CameraCorrectionShowsTheBoxInUnitsAndCorrectsTheScale()
        {
            QilCamera camera = new QilCamera { ScaleX = 0.05, ScaleY = 0.05 };
            camera.Connect(0);
            FormCameraCor form = new FormCameraCor { Camera = camera, StrUnit = "mm", m_dSelRectWidth = 200, m_dSelRectHeight = 100 };
            form.Show();
            CQLabelTextBox box1 = Field<CQLabelTextBox>(form, "cqLabelTextBox1"), box2 = Field<CQLabelTextBox>(form, "cqLabelTextBox2");
            Assert.Equal("10 5 mm", box1.GetValue() + " " + box2.GetValue() + " " + box2.UnitText);
            box1.SetValue(12);
            box2.SetValue(6);
            Field<Button>(form, "buttonOK").PerformClick();
            Assert.Equal("OK 0.06 0.06", form.DialogResult + " " + camera.ScaleX + " " + camera.ScaleY);
        }

        [Fact]
        public void CalibrateToolRestoresTheToolOnCancel()
        {
            QilCalibrateTool tool = new QilCalibrateTool();
            FormCalibrateTool form = new FormCalibrateTool { Tool = tool };
            form.Show();
            Field<CQLabelTextBox[]>(Field<QilCalibrateToolEdit>(form, "qilCalibrateToolEdit1"), "cqLabelTextBoxes")[0].SetValue(7);
            Assert.Equal(7, tool.OriginX);
            form.Close();
            Assert.Equal(0, tool.OriginX);
        }
    }
}
