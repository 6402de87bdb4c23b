using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QImageLib.Tests
{
    public class SearchPatternToolTests
    {
        // A dark picture with the pattern at (20, 30) and, a corner darkened, at (100, 70).
        internal static QilDll.QIL_ID Picture()
        {
            Bitmap bmp = new Bitmap(160, 120);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.FromArgb(30, 30, 30));
            g.FillRectangles(Brushes.White, new Rectangle[] { new Rectangle(22, 32, 20, 6), new Rectangle(102, 72, 20, 6) });
            g.FillRectangles(Brushes.Gray, new Rectangle[] { new Rectangle(22, 38, 6, 14), new Rectangle(102, 78, 6, 14) });
            g.FillRectangle(Brushes.Black, 118, 72, 4, 4);
            return QilDll.QIL_AllocImageFromBitmap(bmp);
        }

        internal static QilSearchPatternTool Trained()
        {
            QilSearchPatternTool tool = new QilSearchPatternTool { MaxSearchCount = 2 };
            tool.SetTrainImage(Picture());
            tool.SetTrainRect(new QilDll.QIL_RECTF { x = 20, y = 30, w = 24, h = 24 });
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = 32, y = 42 }, 12, 12, 0);
            Assert.True(tool.Train());
            return tool;
        }

        static string Hits(QilSearchPatternTool tool)
        {
            string strHits = "";
            for (int i = 0; i < tool.Search(Picture()); i++)
                strHits += tool.GetResult(i).fOriginX + "," + tool.GetResult(i).fOriginY + " ";
            return strHits;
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
        public void SavedFileLoadsEverySettingIntoANewTool()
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
        }

        [Fact]
        public void OtherVersionIsRefusedAndAShorterSaveLeavesNoTail()
        {
            Trained().SaveParamToFile("tool3.qsp");
            byte[] bytes = File.ReadAllBytes("tool3.qsp");
            bytes[0] = 1;
            File.WriteAllBytes("tool3.qsp", bytes);
            QilSearchPatternTool tool = new QilSearchPatternTool();
            Assert.False(tool.LoadParamFromFile("tool3.qsp"));
            Assert.Equal(1, tool.MaxSearchCount);
            tool.SaveParamToFile("tool3.qsp");
            Assert.True(new FileInfo("tool3.qsp").Length < 400);
        }
    }
}
