// Stand-in for the JczTools library, which can't be had here: the members that QImageLib calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JczTools
{
    public static class QLangFile
    {
        static Dictionary<string, string> m_dictText;

        // The text for the key in Language.txt (lines of KEY=text) beside the program, else the default.
        public static string Str(string strKey, string strDefault)
        {
            string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.txt");
            if (null == m_dictText)
                m_dictText = (File.Exists(strFile) ? File.ReadAllLines(strFile) : new string[0]).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
            return m_dictText.ContainsKey(strKey) ? m_dictText[strKey] : strDefault;
        }
    }

    public static class QConvert
    {
        public static byte[] StructToBytes(object obj)
        {
            byte[] bytes = new byte[Marshal.SizeOf(obj)];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), false);
            handle.Free();
            return bytes;
        }

        public static object BytesToStruct(byte[] bytes, Type type)
        {
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            object obj = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            handle.Free();
            return obj;
        }
    }
}

namespace JczTools.QControl
{
    public class CQLabelTextBox : UserControl
    {
        Label m_labelTitle = new Label { Dock = DockStyle.Left, Width = 80 };
        TextBox m_textBox = new TextBox { Dock = DockStyle.Fill };
        Label m_labelUnit = new Label { Dock = DockStyle.Right, Width = 40 };

        public CQLabelTextBox()
        {
            Controls.AddRange(new Control[] { m_textBox, m_labelTitle, m_labelUnit });
            Height = m_textBox.Height;
        }

        public string TitleText { get { return m_labelTitle.Text; } set { m_labelTitle.Text = value; } }
        public string UnitText { get { return m_labelUnit.Text; } set { m_labelUnit.Text = value; } }
        public event EventHandler ValueChanged { add { m_textBox.TextChanged += value; } remove { m_textBox.TextChanged -= value; } }
        public void SetValue(double dValue) { m_textBox.Text = dValue.ToString(); }

        public double GetValue() { return double.Parse(m_textBox.Text); }
    }
}
