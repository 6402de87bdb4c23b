using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QImageLib.Tests
{
    public class SearchPatternToolTests
    {
        // A dark 160 x 120 picture with the pattern at (20, 30) and, with a corner darkened, at (100, 70).
        internal static QilDll.QIL_ID Picture()
        {
            Bitmap bmp = new Bitmap(160, 120);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.FromArgb(30, 30, 30));
            foreach (int n in new int[] { 0, 80 })
            {
                g.FillRectangle(Brushes.White, n + 22, n / 2 + 32, 20, 6);
                g.FillRectangle(Brushes.Gray, n + 22, n / 2 + 38, 6, 14);
            }
            g.FillRectangle(Brushes.Black, 118, 72, 4, 4);
            return QilDll.QIL_AllocImageFromBitmap(bmp);
        }

        internal static QilSearchPatternTool TrainedTool(QilDll.QIL_ID idImage)
        {
            QilSearchPatternTool tool = new QilSearchPatternTool();
            tool.SetTrainImage(idImage);
            tool.SetTrainRect(new QilDll.QIL_RECTF { x = 20, y = 30, w = 24, h = 24 });
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = 32, y = 42 }, 12, 12, 0);
            tool.MaxSearchCount = 2;
            Assert.True(tool.Train());
            return tool;
        }

        static double[] Hits(QilSearchPatternTool tool, QilDll.QIL_ID idImage)
        {
            double[] dHits = new double[tool.Search(idImage) * 2];
            for (int i = 0; i < dHits.Length; i++)
                dHits[i] = i % 2 == 0 ? tool.GetResult(i / 2).fOriginX : tool.GetResult(i / 2).fOriginY;
            return dHits;
        }

        [Fact]
        public void SearchFindsBothCopiesBestFirstAboveTheMinimumScore()
        {
            QilDll.QIL_ID idImage = Picture();
            QilSearchPatternTool tool = TrainedTool(idImage);
            Assert.Equal(new double[] { 32, 42, 112, 82 }, Hits(tool, idImage));
            tool.MinSearchScore = 99.9;
            Assert.Equal(new double[] { 32, 42 }, Hits(tool, idImage));
        }

        [Fact]
        public void SavedFileLoadsEverySettingIntoANewTool()
        {
            QilDll.QIL_ID idImage = Picture();
            QilSearchPatternTool tool = TrainedTool(idImage);
            tool.MinSearchAngle = -5;
            tool.SetPatternParam(QilSearchPatternTool.QilPatternType.Cross, new QilDll.QIL_POINTF(), 1, 2, 3, 4);
            Assert.True(tool.SaveParamToFile("tool1.qsp"));
            QilSearchPatternTool loaded = new QilSearchPatternTool();
            Assert.True(loaded.LoadParamFromFile("tool1.qsp"));
            Assert.Equal(new object[] { -5.0, 2, QilSearchPatternTool.QilPatternType.Cross }, new object[] { loaded.MinSearchAngle, loaded.MaxSearchCount, loaded.PatternType });
            Assert.Equal(new double[] { 32, 42, 112, 82 }, Hits(loaded, idImage));
            // Saved again, it writes the same bytes: origin, rects, image and contour came back.
            loaded.SaveParamToFile("tool2.qsp");
            Assert.Equal(File.ReadAllBytes("tool1.qsp"), File.ReadAllBytes("tool2.qsp"));
        }

        [Fact]
        public void OtherVersionIsRefusedAndAShorterSaveLeavesNoTail()
        {
            TrainedTool(Picture()).SaveParamToFile("tool3.qsp");
            byte[] bytes = File.ReadAllBytes("tool3.qsp");
            bytes[0] = 1;
            File.WriteAllBytes("tool3.qsp", bytes);
            QilSearchPatternTool tool = new QilSearchPatternTool();
            Assert.False(tool.LoadParamFromFile("tool3.qsp"));
            Assert.Equal(1, tool.MaxSearchCount);
            Assert.True(tool.SaveParamToFile("tool3.qsp"));
            Assert.True(tool.LoadParamFromFile("tool3.qsp"));
            Assert.True(new FileInfo("tool3.qsp").Length < 400);
        }
    }
}
