using System;

namespace QImageLib
{
    // An engine calibrate tool: the image origin in pixels and the scale in real units per pixel.
    public class QilCalibrateTool : IDisposable
    {
        QilDll.QIL_ID m_toolId = QilDll.QIL_AllocCalibrateTool();

        public QilDll.QIL_ID ToolId { get { return m_toolId; } }
        internal double[] Param { get { return QilDll.QIL_CalibrateToolParam(m_toolId); } }
        public double OriginX { get { return Param[0]; } set { Param[0] = value; } }
        public double OriginY { get { return Param[1]; } set { Param[1] = value; } }
        public double ScaleX { get { return Param[2]; } set { Param[2] = value; } }
        public double ScaleY { get { return Param[3]; } set { Param[3] = value; } }
        public void CopyFrom(QilCalibrateTool tool) { tool.Param.CopyTo(Param, 0); }

        public void Dispose()
        {
            QilDll.QIL_FreeCalibrateTool(m_toolId);
            m_toolId = QilDll.QIL_ID.Q_INVALID;
        }
    }
}
