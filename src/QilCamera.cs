using System.Drawing;
using FlyCapture2Managed;

namespace QImageLib
{
    // A camera of the camera SDK, with its scale in real units per pixel.
    public class QilCamera
    {
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        public ManagedCamera Camera { get; private set; }

        public void Connect(int nIndex)
        {
            Camera = new ManagedCamera();
            Camera.Connect((uint)nIndex);
            Camera.StartCapture();
        }

        // The next frame, as an engine image for the caller to free.
        public QilDll.QIL_ID Grab()
        {
            using (Bitmap bmp = Camera.RetrieveBuffer())
                return QilDll.QIL_AllocImageFromBitmap(bmp);
        }

        public void Disconnect()
        {
            Camera.StopCapture();
            Camera.Disconnect();
        }
    }
}
