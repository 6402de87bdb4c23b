using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QImageLib.Tests
{
    public class SearchPatternToolTests
    {
        /// <summary>
        /// A dark 160 x 120 picture with the pattern at (20, 30) and, with one corner darkened, at (100, 70).
        /// </summary>
        internal static QilDll.QIL_ID Picture()
        {
            using (Bitmap bmp = new Bitmap(160, 120))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.FromArgb(30, 30, 30));
                    foreach (Point pt in new Point[] { new Point(20, 30), new Point(100, 70) })
                    {
                        g.FillRectangle(Brushes.White, pt.X + 2, pt.Y + 2, 20, 6);
                        g.FillRectangle(Brushes.Gray, pt.X + 2, pt.Y + 8, 6, 14);
                    }
                    g.FillRectangle(Brushes.Black, 118, 72, 4, 4);
                }
                return QilDll.QIL_AllocImageFromBitmap(bmp);
            }
        }

        internal static QilSearchPatternTool TrainedTool(QilDll.QIL_ID idImage)
        {
            QilSearchPatternTool tool = new QilSearchPatternTool();
            tool.SetTrainImage(idImage);
            tool.SetTrainRect(new QilDll.QIL_RECTF { x = 20, y = 30, w = 24, h = 24 });
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = 32, y = 42 }, 12, 12, 0);
            Assert.True(tool.Train());
            tool.MaxSearchCount = 2;
            return tool;
        }

        [Fact]
        public void SearchFindsBothCopiesBestFirst()
        {
            QilDll.QIL_ID idImage = Picture();
            QilSearchPatternTool tool = TrainedTool(idImage);
            Assert.Equal(2, tool.Search(idImage));
            Assert.Equal(new double[] { 32, 42, 112, 82 }, new double[] { tool.GetResult(0).fOriginX, tool.GetResult(0).fOriginY, tool.GetResult(1).fOriginX, tool.GetResult(1).fOriginY });
            Assert.True(tool.GetResult(0).fScore > tool.GetResult(1).fScore);
            tool.MinSearchScore = 99.9;
            Assert.Equal(1, tool.Search(idImage));
            tool.SetSearchRect(new QilDll.QIL_RECTF { x = 60, y = 0, w = 100, h = 120 });
            tool.MinSearchScore = 50;
            Assert.Equal(1, tool.Search(idImage));
            Assert.Equal(112, tool.GetResult(0).fOriginX);
        }

        [Fact]
        public void SavedFileLoadsIntoNewToolWithEverySetting()
        {
            QilDll.QIL_ID idImage = Picture();
            QilSearchPatternTool tool = TrainedTool(idImage);
            tool.MinSearchAngle = -5;
            tool.SearchAcuracy = 2;
            tool.SetPatternParam(QilSearchPatternTool.QilPatternType.Cross, new QilDll.QIL_POINTF { x = 3, y = 4 }, 1, 2, 3, 4);
            string strFile = Path.GetTempFileName(), strFile2 = Path.GetTempFileName();
            Assert.True(tool.SaveParamToFile(strFile));
            QilSearchPatternTool loaded = new QilSearchPatternTool();
            Assert.True(loaded.LoadParamFromFile(strFile));
            Assert.Equal(new double[] { -5, 2, 2 }, new double[] { loaded.MinSearchAngle, loaded.SearchAcuracy, loaded.MaxSearchCount });
            Assert.Equal(QilSearchPatternTool.QilPatternType.Cross, loaded.PatternType);
            Assert.Equal(24, loaded.GetTrainRect().w);
            Assert.Equal(2, loaded.Search(idImage));
            Assert.Equal(112, loaded.GetResult(1).fOriginX);
            // Saved again, the loaded tool writes the same bytes: origin, rects, image and contour came back.
            Assert.True(loaded.SaveParamToFile(strFile2));
            Assert.Equal(File.ReadAllBytes(strFile), File.ReadAllBytes(strFile2));
        }

        [Fact]
        public void OtherVersionIsRefusedAndShorterSaveLeavesNoTail()
        {
            QilSearchPatternTool tool = TrainedTool(Picture());
            string strFile = Path.GetTempFileName();
            tool.SaveParamToFile(strFile);
            byte[] bytes = File.ReadAllBytes(strFile);
            Assert.Equal(1000, System.BitConverter.ToInt32(bytes, 0));
            bytes[0] = 1;
            File.WriteAllBytes(strFile, bytes);
            QilSearchPatternTool other = new QilSearchPatternTool();
            Assert.False(other.LoadParamFromFile(strFile));
            Assert.Equal(1, other.MaxSearchCount);
            Assert.Equal(QilDll.QIL_ID.Q_INVALID, other.GetTrainImage());
            // A tool with no train image writes only the head and the pattern param over the long file.
            Assert.True(other.SaveParamToFile(strFile));
            Assert.True(new FileInfo(strFile).Length < 400);
            Assert.True(other.LoadParamFromFile(strFile));
        }
    }
}
