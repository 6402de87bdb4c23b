using System.Reflection;
using System.Windows.Forms;
using JczTools.QControl;
using Xunit;

namespace QImageLib.Tests
{
    public class FormTests
    {
        static T Field<T>(object obj, string strName)
        {
            return (T)obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        [Fact]
        public void CameraCorrectionShowsTheBoxInUnitsAndCorrectsTheScale()
        {
            QilCamera camera = new QilCamera { ScaleX = 0.05, ScaleY = 0.05 };
            camera.Connect(0);
            FormCameraCor form = new FormCameraCor { Camera = camera, StrUnit = "mm", m_dSelRectX = 100, m_dSelRectY = 100, m_dSelRectWidth = 200, m_dSelRectHeight = 100 };
            form.Show();
            CQLabelTextBox box1 = Field<CQLabelTextBox>(form, "cqLabelTextBox1"), box2 = Field<CQLabelTextBox>(form, "cqLabelTextBox2");
            Assert.Equal("10 5 mm False", box1.GetValue() + " " + box2.GetValue() + " " + box2.UnitText + " " + Field<Button>(form, "buttonCali").Visible);
            // Drag the red box from its centre by (20, 0) in the image.
            QilDisplay display = Field<QilDisplay>(form, "qilDisplay1");
            QilDll.QIL_POINTF pt = QilDll.QIL_DisplayWndToImage(display.DisplayID, 0, 0), pt1 = QilDll.QIL_DisplayWndToImage(display.DisplayID, 1, 1);
            DisplayTests.Mouse(display, "OnMouseDown", (int)((200 - pt.x) / (pt1.x - pt.x)), (int)((150 - pt.y) / (pt1.y - pt.y)));
            DisplayTests.Mouse(display, "OnMouseMove", (int)((220 - pt.x) / (pt1.x - pt.x)), (int)((150 - pt.y) / (pt1.y - pt.y)));
            DisplayTests.Mouse(display, "OnMouseUp", 0, 0);
            box1.SetValue(12);
            box2.SetValue(6);
            Field<Button>(form, "buttonOK").PerformClick();
            Assert.Equal("OK 0.06 0.06 120", form.DialogResult + " " + camera.ScaleX + " " + camera.ScaleY + " " + form.m_dSelRectX);
        }

        [Fact]
        public void CameraCorrectionWithoutCameraPlacesItsButtonsAndShowsCalibration()
        {
            FormCameraCor form = new FormCameraCor { ToolCalibrate = new QilCalibrateTool() };
            form.Show();
            Assert.Equal(form.Width / 2 + 30, Field<Button>(form, "buttonOK").Right + 60);
            Assert.Equal(form.Width / 2 + 30, Field<Button>(form, "buttonCancel").Left);
            Assert.True(Field<Button>(form, "buttonCali").Visible);
        }

        [Fact]
        public void CalibrateToolRestoresTheToolOnCancelAndKeepsEditsOnOk()
        {
            QilCalibrateTool tool = new QilCalibrateTool { ScaleX = 0.5 };
            foreach (DialogResult result in new DialogResult[] { DialogResult.Cancel, DialogResult.OK })
            {
                Assert.Equal(0, tool.OriginX);
                FormCalibrateTool form = new FormCalibrateTool { Tool = tool, ShowRealParam = false };
                form.Show();
                QilCalibrateToolEdit edit = Field<QilCalibrateToolEdit>(form, "qilCalibrateToolEdit1");
                Assert.Equal("0.5 False", Field<CQLabelTextBox>(edit, "cqLabelTextBoxScaleX").GetValue() + " " + Field<CQLabelTextBox>(edit, "cqLabelTextBoxScaleX").Visible);
                Field<CQLabelTextBox>(edit, "cqLabelTextBoxOriginX").SetValue(7);
                Assert.Equal(7, tool.OriginX);
                form.DialogResult = result;
                form.Close();
            }
            Assert.Equal(7, tool.OriginX);
        }
    }
}
