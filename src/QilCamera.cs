using System.Drawing;
using FlyCapture2Managed;

namespace QImageLib
{
    // A camera of the camera SDK, with its scale in real units per pixel.
    public class QilCamera
    {
        ManagedCamera m_camera = null;

        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        public ManagedCamera Camera { get { return m_camera; } }

        public void Connect(int nIndex)
        {
            m_camera = new ManagedCamera();
            m_camera.Connect((uint)nIndex);
            m_camera.StartCapture();
        }

        // The next frame, as a new engine image that the caller frees.
        public QilDll.QIL_ID Grab()
        {
            using (Bitmap bmp = m_camera.RetrieveBuffer())
                return QilDll.QIL_AllocImageFromBitmap(bmp);
        }

        public void Disconnect()
        {
            m_camera.StopCapture();
            m_camera.Disconnect();
        }
    }
}
