/*
 * Wraps a native QilDll pattern-search tool and defines a binary file format for its settings. The
 * tool id is allocated in the constructor and freed once, by Dispose or the finaliser. The
 * properties and Get/Set members read and write the native parameter blocks directly. Saving
 * writes a header struct, a pattern-parameter struct, then the train image and edge contour if
 * present, with the header holding each part's byte offset. Loading reads the header, checks the
 * version, seeks to each part, restores the settings and retrains.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JczTools;

namespace QImageLib
{
    //保存的参数文件的头
    struct SearchToolParamFileHead
    {
        public int nVersion;
        public int nMaxSearchCount;
        public double fMinAng;
        public double fMaxAng;
        public double fMinScale;
        public double fMaxScale;
        public double fMinScore;
        public int nSearchSpeed;
        public int nSearchAcuracy;

        public double fTrainPatternOriginX;
        public double fTrainPatternOriginY;
        public double fTrainPatternOriginAxisLenX;
        public double fTrainPatternOriginAxisLenY;
        public double fTrainPatternOriginAxisAng;

        public double fTrainRectX;
        public double fTrainRectY;
        public double fTrainRectW;
        public double fTrainRectH;
        public double fTrainRectAng;

        public double fSearchRegionRectX;
        public double fSearchRegionRectY;
        public double fSearchRegionRectW;
        public double fSearchRegionRectH;

        /// <summary>
        /// Byte offsets from the start of the file; load treats 0 as meaning the part is absent.
        /// </summary>
        public int nOffsetTrainImage;
        public int nOffsetTrainContour;
        public int nOffsetPatternParam;
        public int nReserved3;

        public double fReserved1;
        public double fReserved2;
        public double fReserved3;
        /// <summary>
        /// nVer is the format tag; save writes 1000, and load rejects any other value.
        /// </summary>
        public SearchToolParamFileHead(int nVer)
        {
            nVersion = nVer;
            nMaxSearchCount = 1;
            fMinAng = -10.0;
            fMaxAng = 10.0;
            fMinScale = 90.0;
            fMaxScale = 110.0;
            fMinScore = 50.0;
            nSearchSpeed = 0;
            nSearchAcuracy = 0;
            fTrainPatternOriginX = 0.0;
            fTrainPatternOriginY = 0.0;
            fTrainPatternOriginAxisLenX = 1.0;
            fTrainPatternOriginAxisLenY = 1.0;
            fTrainPatternOriginAxisAng = 0.0;
            fTrainRectX = 0.0;
            fTrainRectY = 0.0;
            fTrainRectW = 100.0;
            fTrainRectH = 100.0;
            fTrainRectAng = 0.0;
            fSearchRegionRectX = 0.0;
            fSearchRegionRectY = 0.0;
            fSearchRegionRectW = 1000.0;
            fSearchRegionRectH = 1000.0;
            nOffsetTrainImage = 0;
            nOffsetTrainContour = 0;
            nOffsetPatternParam = 0;
            nReserved3 = 0;
            fReserved1 = 0.0;
            fReserved2 = 0.0;
            fReserved3 = 0.0;
        }
    };

    //保存的模板参数
    struct SearchToolPatternParam
    {
        public QilSearchPatternTool.QilPatternType PatternType;
        public QilDll.QIL_POINTF m_ptBase;
        public double m_dParam1;
        public double m_dParam2;
        public double m_dParam3;
        public double m_dParam4;
        public int nReserved1;
        public int nReserved2;
        public int nReserved3;
        public double fReserved1;
        public double fReserved2;
        public double fReserved3;
        /// <summary>
        /// Defaults only. Save overwrites the type, base point and four params, leaving just the
        /// reserved fields as set here.
        /// </summary>
        public SearchToolPatternParam(QilSearchPatternTool.QilPatternType pt)
        {            
            PatternType = pt;
            m_ptBase.x = 0.0;
            m_ptBase.y = 0.0;
            m_dParam1 = 50.0;
            m_dParam2 = 50.0;
            m_dParam3 = 10.0;
            m_dParam4 = 10.0;
            nReserved1 = 0;
            nReserved2 = 0;
            nReserved3 = 0;
            fReserved1 = 0.0;
            fReserved2 = 0.0;
            fReserved3 = 0.0;
            
        }
    };

    public partial class QilSearchPatternTool : IDisposable
    {
        [DllImport("BitDotNetLic.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum(int p0);
        [DllImport("BitDotNetLic-x64.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Bit_CheckSerialNum_x64(int p0);

        /// <summary>
        /// Edge is 10, so the values are not contiguous; GetPatternParam casts the native int
        /// straight to this type.
        /// </summary>
        public enum QilPatternType
        {
            Circle,
            Cross,
            Rectangle,
            Edge = 10
        };
        

        /// <summary>
        /// Native handle, Q_INVALID after disposal. Both file methods return false while it is
        /// invalid.
        /// </summary>
        QilDll.QIL_ID m_toolId;

        public QilSearchPatternTool()
        {
            m_toolId = QilDll.QIL_AllocSearchTool();
        }

        /// <summary>
        /// Frees the native tool at most once and suppresses the finaliser; later calls leave the
        /// native side alone.
        /// </summary>
        public void Dispose()
        {
            if (m_toolId != QilDll.QIL_ID.Q_INVALID)
                QilDll.QIL_FreeSearchTool(m_toolId);
            m_toolId = QilDll.QIL_ID.Q_INVALID;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was not called first.
        /// </summary>
        ~QilSearchPatternTool()
        {
            if (m_toolId != QilDll.QIL_ID.Q_INVALID)
            {
                QilDll.QIL_FreeSearchTool(m_toolId);
                m_toolId = QilDll.QIL_ID.Q_INVALID;
            }
        }

        /// <summary>
        /// QilDisplay.StaticGraphicsSearchResult reads this to pick the affine train rect. The file
        /// format does not store it.
        /// </summary>
        bool m_bEnabelAffineRect = false;
        public bool EnabelAffineRect
        {
            get { return m_bEnabelAffineRect; }
            set { m_bEnabelAffineRect = value; }
        }

        /// <summary>
        /// These properties read or write the native parameter block on every access; nothing is
        /// cached here.
        /// </summary>
        public double MinSearchAngle { get { return QilDll.QIL_SearchToolParam(m_toolId).dMinAng; } set { QilDll.QIL_SearchToolParam(m_toolId).dMinAng = value; } }

        public double MaxSearchAngle { get { return QilDll.QIL_SearchToolParam(m_toolId).dMaxAng; } set { QilDll.QIL_SearchToolParam(m_toolId).dMaxAng = value; } }

        public double MaxSearchScale { get { return QilDll.QIL_SearchToolParam(m_toolId).dMaxScale; } set { QilDll.QIL_SearchToolParam(m_toolId).dMaxScale = value; } }

        public double MinSearchScale { get { return QilDll.QIL_SearchToolParam(m_toolId).dMinScale; } set { QilDll.QIL_SearchToolParam(m_toolId).dMinScale = value; } }

        public int MaxSearchCount { get { return QilDll.QIL_SearchToolParam(m_toolId).nMaxSearchCount; } set { QilDll.QIL_SearchToolParam(m_toolId).nMaxSearchCount = value; } }

        public double MinSearchScore { get { return QilDll.QIL_SearchToolParam(m_toolId).dMinScore; } set { QilDll.QIL_SearchToolParam(m_toolId).dMinScore = value; } }

        public int SearchSpeed { get { return QilDll.QIL_SearchToolParam(m_toolId).nSearchSpeed; } set { QilDll.QIL_SearchToolParam(m_toolId).nSearchSpeed = value; } }

        public int SearchAcuracy { get { return QilDll.QIL_SearchToolParam(m_toolId).nSearchAcuracy; } set { QilDll.QIL_SearchToolParam(m_toolId).nSearchAcuracy = value; } }

        /// <summary>
        /// Only the type is returned; the other pattern values are fetched and dropped.
        /// </summary>
        public QilPatternType PatternType { 
            get 
            {
                QilPatternType pt = QilPatternType.Circle;
                QilDll.QIL_POINTF pf = new QilDll.QIL_POINTF();
                double d1 = 0.0;
                double d2 = 0.0;
                double d3 = 0.0;
                double d4 = 0.0;
                GetPatternParam(ref pt, ref pf, ref d1, ref d2, ref d3, ref d4);
                return pt;
            }
        }

        public bool SaveParamToFile(string strFile)
        {
            // Returns false without creating or touching the file.
            if (m_toolId == QilDll.QIL_ID.Q_INVALID)
                return false;

            FileStream fs = null;
            try
            {
                SearchToolParamFileHead head = new SearchToolParamFileHead(1000);
                // Search limits are copied into the header fields through ref arguments,
                // overwriting the constructor defaults.
                QilDll.QIL_SearchToolGetParam(m_toolId,
                                              ref head.nMaxSearchCount,
                                              ref head.fMinAng, ref head.fMaxAng,
                                              ref head.fMinScale, ref head.fMaxScale,
                                              ref head.fMinScore, ref head.nSearchSpeed,
                                              ref head.nSearchAcuracy);

                QilDll.QIL_POINTF pf = new QilDll.QIL_POINTF();
                GetTrainOrigin(ref pf, ref head.fTrainPatternOriginAxisLenX, ref head.fTrainPatternOriginAxisLenY, ref head.fTrainPatternOriginAxisAng);
                head.fTrainPatternOriginX = pf.x;
                head.fTrainPatternOriginY = pf.y;

                QilDll.QIL_RECTF rc = GetTrainRect();
                head.fTrainRectX = rc.x;
                head.fTrainRectY = rc.y;
                head.fTrainRectW = rc.w;
                head.fTrainRectH = rc.h;

                rc = GetSearchRect();
                head.fSearchRegionRectX = rc.x;
                head.fSearchRegionRectY = rc.y;
                head.fSearchRegionRectW = rc.w;
                head.fSearchRegionRectH = rc.h;

                QilPatternType pt = QilPatternType.Circle;
                QilDll.QIL_POINTF pf1 = new QilDll.QIL_POINTF();
                double dParam1 = 10.0;
                double dParam2 = 10.0;
                double dParam3 = 10.0;
                double dParam4 = 10.0;
                GetPatternParam(ref pt, ref pf1, ref dParam1, ref dParam2, ref dParam3, ref dParam4);
                // Built with Circle and then overwritten field by field from the values fetched
                // above.
                SearchToolPatternParam ptp = new SearchToolPatternParam(QilPatternType.Circle);
                ptp.PatternType = pt;
                ptp.m_ptBase = pf1;
                ptp.m_dParam1 = dParam1;
                ptp.m_dParam2 = dParam2;
                ptp.m_dParam3 = dParam3;
                ptp.m_dParam4 = dParam4;
                
                // The pattern block follows the header directly, so its offset is the header size.
                // For example, a header of size H puts the pattern at H and the image at H plus
                // the pattern size.
                head.nOffsetPatternParam = Marshal.SizeOf(head);

                QilDll.QIL_ID idTemp = GetTrainImage();
                if (idTemp != QilDll.QIL_ID.Q_INVALID)
                    head.nOffsetTrainImage = Marshal.SizeOf(head) + Marshal.SizeOf(ptp);
                else
                    head.nOffsetTrainImage = 0;
                byte[] btWrite = QConvert.StructToBytes(head);
                // FileMode.Create replaces any existing file of that name.
                fs = File.Open(strFile, FileMode.Create);
                fs.Write(btWrite, 0, btWrite.Length);
                btWrite = QConvert.StructToBytes(ptp);
                fs.Write(btWrite, 0, btWrite.Length);
                if (idTemp != QilDll.QIL_ID.Q_INVALID)
                {
                    // Image bytes follow the pattern block directly, matching nOffsetTrainImage.
                    QilDll.QIL_SaveImageToFile(idTemp, fs);
                }

                if (GetTrainEdgeContour() != QilDll.QIL_ID.Q_INVALID)
                {
                    // The contour offset is known only after the image is written. So the header
                    // is rewritten at position 0 with it, and the stream returns to the end before
                    // the contour is appended.
                    long offset = fs.Position;
                    head.nOffsetTrainContour = (int)offset;
                    fs.Seek(0, SeekOrigin.Begin);
                    btWrite = QConvert.StructToBytes(head);
                    fs.Write(btWrite, 0, btWrite.Length);
                    fs.Seek(offset, SeekOrigin.Begin);
                    QilDll.QIL_SaveContourToFile(GetTrainEdgeContour(), fs);
                }

                fs.Close();
                return true;
            }
            catch(Exception ex)
            {
                // Any failure is shown to the user and reported as false.
                fs?.Close();
                MessageBox.Show(ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Order matters: the image is set first, then parameters, rects and pattern, and Train
        /// runs after them all; a stored contour is set only after Train.
        /// </summary>
        public bool LoadParamFromFile(string strFile)
        {
            if (m_toolId == QilDll.QIL_ID.Q_INVALID)
                return false;
            FileStream fs = null;
            try
            {
                SearchToolParamFileHead head = new SearchToolParamFileHead(1000);
                // Reads one header's marshalled size from the start; bytes a short file does not
                // supply stay zero.
                byte[] btRead = new byte[Marshal.SizeOf(head)];
                fs = File.Open(strFile, FileMode.Open);
                fs.Read(btRead, 0, btRead.Length);
                head = (SearchToolParamFileHead)(QConvert.BytesToStruct(btRead, typeof(SearchToolParamFileHead)));
                // Any other version is rejected before anything in the tool changes.
                if (head.nVersion != 1000)
                {
                    fs.Close();
                    return false;
                }
                if (head.nOffsetTrainImage > 0)
                {
                    fs.Seek(head.nOffsetTrainImage, SeekOrigin.Begin);
                    QilDll.QIL_ID idTemp = QilDll.QIL_ID.Q_INVALID;
                    QilDll.QIL_LoadImageFromFile(ref idTemp, fs);
                    SetTrainImage(idTemp);
                }
                else
                    SetTrainImage(QilDll.QIL_ID.Q_INVALID);
                QilDll.QIL_SearchToolSetParam(m_toolId, 
                                              head.nMaxSearchCount, 
                                              head.fMinAng, head.fMaxAng, 
                                              head.fMinScale, head.fMaxScale, 
                                              head.fMinScore, head.nSearchSpeed, 
                                              head.nSearchAcuracy);

                QilDll.QIL_POINTF pf = new QilDll.QIL_POINTF();
                pf.x = head.fTrainPatternOriginX;
                pf.y = head.fTrainPatternOriginY;
                SetTrainOrigin(pf, head.fTrainPatternOriginAxisLenX, head.fTrainPatternOriginAxisLenY, head.fTrainPatternOriginAxisAng);

                QilDll.QIL_RECTF rc = new QilDll.QIL_RECTF();
                rc.x = head.fTrainRectX;
                rc.y = head.fTrainRectY;
                rc.w = head.fTrainRectW;
                rc.h = head.fTrainRectH;
                SetTrainRect(rc);

                rc.x = head.fSearchRegionRectX;
                rc.y = head.fSearchRegionRectY;
                rc.w = head.fSearchRegionRectW;
                rc.h = head.fSearchRegionRectH;
                SetSearchRect(rc);

                SearchToolPatternParam ptp;
                // Files whose header has no pattern offset fall back to Edge with fixed default
                // values.
                if (head.nOffsetPatternParam > 0)
                {
                    ptp = new SearchToolPatternParam();
                    btRead = new byte[Marshal.SizeOf(ptp)];
                    fs.Seek(head.nOffsetPatternParam, SeekOrigin.Begin);
                    fs.Read(btRead, 0, btRead.Length);
                    ptp = (SearchToolPatternParam)(QConvert.BytesToStruct(btRead, typeof(SearchToolPatternParam)));
                    SetPatternParam(ptp.PatternType, ptp.m_ptBase, ptp.m_dParam1, ptp.m_dParam2, ptp.m_dParam3, ptp.m_dParam4);
                }
                else
                    SetPatternParam(QilPatternType.Edge, new QilDll.QIL_POINTF(), 50.0, 50.0, 10.0, 10.0);

                // Train runs before the stored contour is set, so the contour from the file is the
                // last one assigned.
                if (head.nOffsetTrainContour > 0)
                {
                    fs.Seek(head.nOffsetTrainContour, SeekOrigin.Begin);
                    QilDll.QIL_ID idc = QilDll.QIL_ID.Q_INVALID;
                    QilDll.QIL_ReadContourFromFile(ref idc, fs);
                    Train();
                    if (idc != QilDll.QIL_ID.Q_INVALID)
                        SetTrainEdgeContour(idc);
                }
                else
                    Train();
                fs.Close();
                return true;
            }
            catch(Exception ex)
            {
                fs?.Close();
                MessageBox.Show(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Tuple deconstruction copies the origin point, axis lengths and angle out of the native
        /// origin block; the setter below assigns all four together.
        /// </summary>
        public void GetTrainOrigin(ref QilDll.QIL_POINTF pt, ref double dLenX, ref double dLenY, ref double dAngle) { (pt, dLenX, dLenY, dAngle) = QilDll.QIL_SearchToolTrainOrigin(m_toolId); }
        public void SetTrainOrigin(QilDll.QIL_POINTF pt, double dLenX, double dLenY, double dAngle) { QilDll.QIL_SearchToolTrainOrigin(m_toolId) = (pt, dLenX, dLenY, dAngle); }
        public QilDll.QIL_RECTF GetTrainRect() { return QilDll.QIL_SearchToolTrainRect(m_toolId).rc; }
        public void SetTrainRect(QilDll.QIL_RECTF rc) { QilDll.QIL_SearchToolTrainRect(m_toolId).rc = rc; }
        /// <summary>
        /// Sets rect and angle together, whereas SetTrainRect writes only the rect part.
        /// </summary>
        public void SetTrainRectAffine(QilDll.QIL_RECTF rc, double dAngle) { QilDll.QIL_SearchToolTrainRect(m_toolId) = (rc, dAngle); }
        public QilDll.QIL_RECTF GetSearchRect() { return QilDll.QIL_SearchToolSearchRect(m_toolId); }
        public void SetSearchRect(QilDll.QIL_RECTF rc) { QilDll.QIL_SearchToolSearchRect(m_toolId) = rc; }
        public QilDll.QIL_ID GetTrainImage() { return QilDll.QIL_SearchToolTrainImage(m_toolId); }
        public void SetTrainImage(QilDll.QIL_ID idImage) { QilDll.QIL_SearchToolTrainImage(m_toolId) = idImage; }
        public QilDll.QIL_ID GetTrainEdgeContour() { return QilDll.QIL_SearchToolTrainEdgeContour(m_toolId); }
        public void SetTrainEdgeContour(QilDll.QIL_ID idContour) { QilDll.QIL_SearchToolTrainEdgeContour(m_toolId) = idContour; }
        public void SetPatternParam(QilPatternType pt, QilDll.QIL_POINTF ptBase, double d1, double d2, double d3, double d4) { QilDll.QIL_SearchToolPatternParam(m_toolId) = ((int)pt, ptBase, d1, d2, d3, d4); }
        public bool Train() { return QilDll.QIL_SearchToolTrain(m_toolId); }
        public int Search(QilDll.QIL_ID idImage) { return QilDll.QIL_SearchToolSearch(m_toolId, idImage); }
        public QilDll.CQilSearchResult GetResult(int nIndex) { return QilDll.QIL_SearchToolGetResult(m_toolId, nIndex); }

        /// <summary>
        /// The angle goes out through the ref argument; the rect returned is the same as
        /// GetTrainRect.
        /// </summary>
        public QilDll.QIL_RECTF GetTrainRectAffine(ref double dAngle)
        {
            dAngle = QilDll.QIL_SearchToolTrainRect(m_toolId).dAngle;
            return GetTrainRect();
        }

        public void GetPatternParam(ref QilPatternType pt, ref QilDll.QIL_POINTF ptBase, ref double d1, ref double d2, ref double d3, ref double d4)
        {
            int nType;
            (nType, ptBase, d1, d2, d3, d4) = QilDll.QIL_SearchToolPatternParam(m_toolId);
            pt = (QilPatternType)nType;
        }

        // The rect moved with the hit's origin; the hit's angle is added to dAngle.
        public QilDll.QIL_RECTF GetResultMapRect(int nIndex, QilDll.QIL_RECTF rc, ref double dAngle)
        {
            QilDll.CQilSearchResult rlt = GetResult(nIndex);
            QilDll.QIL_POINTF pt = QilDll.QIL_SearchToolTrainOrigin(m_toolId).pt;
            dAngle += rlt.fAngle;
            // Translation only, with size unchanged. For example, rect (100,50), train origin
            // (120,60) and hit origin (220,160) give (200,150).
            return new QilDll.QIL_RECTF { x = rc.x + rlt.fOriginX - pt.x, y = rc.y + rlt.fOriginY - pt.y, w = rc.w, h = rc.h };
        }
    };
}
