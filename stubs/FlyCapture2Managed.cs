// Stand-in for the FlyCapture2Managed camera SDK (a device, which can't be had here): a camera
// that draws its own frames, and the camera control dialog as a plain form.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FlyCapture2Managed
{
    public class ManagedCamera
    {
        uint m_nIndex;
        bool m_bConnected;
        bool m_bCapturing;
        int m_nFrameCount;

        public uint Index { get { return m_nIndex; } }
        public int FrameCount { get { return m_nFrameCount; } }

        public void Connect(uint nIndex)
        {
            m_nIndex = nIndex;
            m_bConnected = true;
        }

        public void StartCapture()
        {
            if (!m_bConnected)
                throw new InvalidOperationException("Camera not connected");
            m_bCapturing = true;
        }

        /// <summary>
        /// The next 640 x 480 frame: a gray gradient with a white disc that moves a little each frame.
        /// </summary>
        public Bitmap RetrieveBuffer()
        {
            if (!m_bCapturing)
                throw new InvalidOperationException("Capture not started");
            Bitmap bmp = new Bitmap(640, 480);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(640, 0), Color.FromArgb(40, 40, 40), Color.FromArgb(140, 140, 140)))
            {
                g.FillRectangle(brush, 0, 0, 640, 480);
                g.FillEllipse(Brushes.White, 40 + (m_nFrameCount * 8) % 520, 200, 80, 80);
            }
            m_nFrameCount++;
            return bmp;
        }

        public void StopCapture()
        {
            m_bCapturing = false;
        }

        public void Disconnect()
        {
            m_bCapturing = false;
            m_bConnected = false;
        }
    }

    public class CameraControlDialog : Form
    {
        public CameraControlDialog(ManagedCamera camera)
        {
            Text = "Camera control";
            ClientSize = new Size(260, 60);
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Text = "Camera " + camera.Index + ": 640 x 480, " + camera.FrameCount + " frames";
            Controls.Add(label);
        }
    }
}
