using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QImageLib;

// Example: Example.exe image.png x y w h param.qsp
// Shows the image, loads the search tool from the parameter file, or trains it on the rect and
// saves the file, then draws and prints every hit. Two buttons open the camera dialogs.
static class Program
{
    static void Main(string[] args)
    {
        QilDll.QIL_ID idImage = QilDll.QIL_ID.Q_INVALID;
        idImage = QilDll.QIL_AllocImageFromBitmap(new Bitmap(args[0]));
        QilDll.QIL_RECTF rc = new QilDll.QIL_RECTF { x = double.Parse(args[1]), y = double.Parse(args[2]), w = double.Parse(args[3]), h = double.Parse(args[4]) };
        QilSearchPatternTool tool = new QilSearchPatternTool();
        if (File.Exists(args[5]))
            Console.WriteLine("Loaded " + args[5] + ": " + tool.LoadParamFromFile(args[5]));
        else
        {
            tool.SetTrainImage(idImage);
            tool.SetTrainRect(rc);
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = rc.x + rc.w / 2, y = rc.y + rc.h / 2 }, rc.w / 2, rc.h / 2, 0);
            tool.MaxSearchCount = 10;
            Console.WriteLine("Trained: " + tool.Train() + ", saved " + args[5] + ": " + tool.SaveParamToFile(args[5]));
        }
        int nCount = tool.Search(idImage);
        for (int i = 0; i < nCount; i++)
            Console.WriteLine("Hit " + i + ": origin " + tool.GetResult(i).fOriginX + ", " + tool.GetResult(i).fOriginY + ", angle " + tool.GetResult(i).fAngle);

        Form form = new Form { Text = "QImageLib example", ClientSize = new Size(640, 520) };
        QilDisplay display = new QilDisplay { Dock = DockStyle.Fill };
        FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
        Button buttonCor = new Button { Text = "Camera correction", AutoSize = true };
        Button buttonCali = new Button { Text = "Calibrate tool", AutoSize = true };
        panel.Controls.AddRange(new Control[] { buttonCor, buttonCali });
        form.Controls.AddRange(new Control[] { display, panel });
        QilCalibrateTool toolCalibrate = new QilCalibrateTool();
        buttonCor.Click += (s, e) =>
        {
            QilCamera camera = new QilCamera();
            camera.Connect(0);
            FormCameraCor dlg = new FormCameraCor { Camera = camera, ToolCalibrate = toolCalibrate, StrUnit = "mm" };
            dlg.m_dSelRectX = rc.x;
            dlg.m_dSelRectY = rc.y;
            dlg.m_dSelRectWidth = rc.w;
            dlg.m_dSelRectHeight = rc.h;
            Console.WriteLine("Camera correction: " + dlg.ShowDialog(form) + ", scale " + camera.ScaleX + ", " + camera.ScaleY);
            camera.Disconnect();
        };
        buttonCali.Click += (s, e) => Console.WriteLine("Calibrate tool: " + new FormCalibrateTool { Tool = toolCalibrate }.ShowDialog(form) + ", scale " + toolCalibrate.ScaleX);
        form.Shown += (s, e) =>
        {
            display.Image = idImage;
            display.ZoomFit();
            for (int i = 0; i < nCount; i++)
                display.StaticGraphicsSearchResult(tool, i);
        };
        Application.Run(form);
    }
}
