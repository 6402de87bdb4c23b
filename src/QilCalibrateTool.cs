using System;

namespace QImageLib
{
    // An engine calibrate tool: the image origin in pixels and the scale in real units per pixel.
    public class QilCalibrateTool : IDisposable
    {
        QilDll.QIL_ID m_toolId = QilDll.QIL_AllocCalibrateTool();

        public QilDll.QIL_ID ToolId { get { return m_toolId; } }
        public double OriginX { get { return GetParam()[0]; } set { SetParam(0, value); } }
        public double OriginY { get { return GetParam()[1]; } set { SetParam(1, value); } }
        public double ScaleX { get { return GetParam()[2]; } set { SetParam(2, value); } }
        public double ScaleY { get { return GetParam()[3]; } set { SetParam(3, value); } }

        public void Dispose()
        {
            QilDll.QIL_FreeCalibrateTool(m_toolId);
            m_toolId = QilDll.QIL_ID.Q_INVALID;
        }

        // Origin X, Y and scale X, Y.
        internal double[] GetParam()
        {
            double[] dParam = new double[4];
            QilDll.QIL_CalibrateToolGetParam(m_toolId, ref dParam[0], ref dParam[1], ref dParam[2], ref dParam[3]);
            return dParam;
        }

        internal void SetParam(int nIndex, double dValue)
        {
            double[] dParam = GetParam();
            dParam[nIndex] = dValue;
            QilDll.QIL_CalibrateToolSetParam(m_toolId, dParam[0], dParam[1], dParam[2], dParam[3]);
        }

        public void CopyFrom(QilCalibrateTool tool)
        {
            for (int i = 0; i < 4; i++)
                SetParam(i, tool.GetParam()[i]);
        }
    }
}
