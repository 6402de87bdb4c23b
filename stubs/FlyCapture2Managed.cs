// Stand-in for the FlyCapture2Managed camera SDK (a device, which can't be had here): a camera
// that draws its own frames, and the camera control dialog as a plain form.
using System.Drawing;
using System.Windows.Forms;

namespace FlyCapture2Managed
{
    public class ManagedCamera
    {
        public int FrameCount { get; private set; }
        public void Connect(uint nIndex) { }
        public void StartCapture() { }
        public void StopCapture() { }
        public void Disconnect() { }

        // A white disc that moves on gray.
        public Bitmap RetrieveBuffer()
        {
            Bitmap bmp = new Bitmap(640, 480);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.DimGray);
            g.FillEllipse(Brushes.White, 40 + FrameCount++ * 8 % 520, 200, 80, 80);
            return bmp;
        }
    }

    public class CameraControlDialog : Form
    {
        public CameraControlDialog(ManagedCamera camera)
        {
            Text = "Camera control: frame " + camera.FrameCount;
        }
    }
}
