using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QImageLib;

// Example.exe image x y w h file: shows the image, loads the search tool from the file or trains it
// on the rect and saves it there, then draws and prints every hit; two buttons open the dialogs.
static class Program
{
    static void Main(string[] args)
    {
        QilDll.QIL_ID idImage = QilDll.QIL_AllocImageFromBitmap(new Bitmap(args[0]));
        QilDll.QIL_RECTF rc = new QilDll.QIL_RECTF { x = double.Parse(args[1]), y = double.Parse(args[2]), w = double.Parse(args[3]), h = double.Parse(args[4]) };
        QilSearchPatternTool tool = new QilSearchPatternTool();
        if (File.Exists(args[5]))
            Console.WriteLine("Loaded: " + tool.LoadParamFromFile(args[5]));
        else
        {
            tool.SetTrainImage(idImage);
            tool.SetTrainRect(rc);
            tool.SetTrainOrigin(new QilDll.QIL_POINTF { x = rc.x + rc.w / 2, y = rc.y + rc.h / 2 }, rc.w / 2, rc.h / 2, 0);
            tool.MaxSearchCount = 10;
            Console.WriteLine("Trained: " + tool.Train() + ", saved: " + tool.SaveParamToFile(args[5]));
        }
        QilDisplay display = new QilDisplay { Dock = DockStyle.Fill, Image = idImage };
        QilCalibrateTool toolCalibrate = new QilCalibrateTool();
        QilCamera camera = new QilCamera();
        camera.Connect(0);
        Button buttonCor = new Button { Text = "Camera correction", Dock = DockStyle.Bottom }, buttonCali = new Button { Text = "Calibrate tool", Dock = DockStyle.Bottom };
        buttonCor.Click += (s, e) =>
        {
            using (FormCameraCor dlg = new FormCameraCor { Camera = camera, ToolCalibrate = toolCalibrate, m_dSelRectX = rc.x, m_dSelRectY = rc.y, m_dSelRectWidth = rc.w, m_dSelRectHeight = rc.h })
                Console.WriteLine(dlg.ShowDialog() + " " + camera.ScaleX);
        };
        buttonCali.Click += (s, e) => Console.WriteLine(new FormCalibrateTool { Tool = toolCalibrate }.ShowDialog() + " " + toolCalibrate.ScaleX);
        Form form = new Form { ClientSize = new Size(640, 540), Controls = { display, buttonCor, buttonCali } };
        form.Shown += (s, e) =>
        {
            display.ZoomFit();
            for (int i = 0, nCount = tool.Search(idImage); i < nCount; i++)
            {
                display.StaticGraphicsSearchResult(tool, i);
                Console.WriteLine("Hit " + i + ": origin " + tool.GetResult(i).fOriginX + ", " + tool.GetResult(i).fOriginY + ", angle " + tool.GetResult(i).fAngle);
            }
        };
        Application.Run(form);
    }
}
