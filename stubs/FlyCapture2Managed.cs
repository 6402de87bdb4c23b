// Stand-in for the FlyCapture2Managed camera SDK (a device, which can't be had here): a camera
// that draws its own frames, and the camera control dialog as a plain form.
using System.Drawing;
using System.Windows.Forms;

namespace FlyCapture2Managed
{
    public class ManagedCamera
    {
        public uint Index { get; private set; }
        public int FrameCount { get; private set; }

        public void Connect(uint nIndex) { Index = nIndex; }
        public void StartCapture() { }
        public void StopCapture() { }
        public void Disconnect() { }

        // The next 640 x 480 frame: a gray gradient and a white disc that moves a little each frame.
        public Bitmap RetrieveBuffer()
        {
            Bitmap bmp = new Bitmap(640, 480);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(640, 0), Color.DimGray, Color.Silver), 0, 0, 640, 480);
                g.FillEllipse(Brushes.White, 40 + FrameCount++ * 8 % 520, 200, 80, 80);
            }
            return bmp;
        }
    }

    public class CameraControlDialog : Form
    {
        public CameraControlDialog(ManagedCamera camera)
        {
            Text = "Camera control";
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = "Camera " + camera.Index + ": 640 x 480, frame " + camera.FrameCount });
        }
    }
}
