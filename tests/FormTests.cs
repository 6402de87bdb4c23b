using System;
using System.Linq;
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
            Assert.Equal(new object[] { 10.0, 5.0, "mm", false }, new object[] { box1.GetValue(), box2.GetValue(), box2.UnitText, Field<Button>(form, "buttonCali").Visible });
            // Drag the red box from its centre (200, 150) by 20 window pixels.
            QilDisplay display = Field<QilDisplay>(form, "qilDisplay1");
            QilDll.QIL_POINTF pt = QilDll.QIL_DisplayWndToImage(display.DisplayID, 0, 0), pt1 = QilDll.QIL_DisplayWndToImage(display.DisplayID, 1, 1);
            int nX = (int)((200 - pt.x) / (pt1.x - pt.x)), nY = (int)((150 - pt.y) / (pt1.x - pt.x));
            DisplayTests.Mouse(display, "OnMouseDown", nX, nY);
            DisplayTests.Mouse(display, "OnMouseMove", nX + 20, nY);
            DisplayTests.Mouse(display, "OnMouseUp", nX + 20, nY);
            box1.SetValue(12);
            box2.SetValue(6);
            Field<Button>(form, "buttonOK").PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(new double[] { 0.06, 0.06, 100 + 20 * (pt1.x - pt.x) }, new double[] { camera.ScaleX, camera.ScaleY, form.m_dSelRectX }.Select(d => Math.Round(d, 9)));
        }

        [Fact]
        public void CameraCorrectionWithoutCameraPlacesItsButtonsAndShowsCalibration()
        {
            FormCameraCor form = new FormCameraCor { ToolCalibrate = new QilCalibrateTool() };
            form.Show();
            Assert.Equal(form.Width / 2 - Field<Button>(form, "buttonOK").Width - 30, Field<Button>(form, "buttonOK").Left);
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
                Assert.Equal(0.5, Field<CQLabelTextBox>(edit, "cqLabelTextBoxScaleX").GetValue());
                Assert.False(Field<CQLabelTextBox>(edit, "cqLabelTextBoxScaleX").Visible);
                Field<CQLabelTextBox>(edit, "cqLabelTextBoxOriginX").SetValue(7);
                Assert.Equal(7, tool.OriginX);
                form.DialogResult = result;
                form.Close();
            }
            Assert.Equal(7, tool.OriginX);
        }
    }
}
