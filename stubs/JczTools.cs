// Stand-in for the JczTools library, which can't be had here: the language file lookup, the
// struct/byte copy and the label-textbox control, with only the members that QImageLib calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JczTools
{
    public static class QLangFile
    {
        static Dictionary<string, string> m_dictText;

        /// <summary>
        /// The text for the key from Language.txt (lines of KEY=text) beside the program, else the default.
        /// </summary>
        public static string Str(string strKey, string strDefault)
        {
            if (null == m_dictText)
            {
                m_dictText = new Dictionary<string, string>();
                string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.txt");
                if (File.Exists(strFile))
                {
                    foreach (string strLine in File.ReadAllLines(strFile))
                    {
                        int nPos = strLine.IndexOf('=');
                        if (nPos > 0)
                            m_dictText[strLine.Substring(0, nPos).Trim()] = strLine.Substring(nPos + 1);
                    }
                }
            }
            string strText;
            return m_dictText.TryGetValue(strKey, out strText) ? strText : strDefault;
        }
    }

    public static class QConvert
    {
        public static byte[] StructToBytes(object obj)
        {
            byte[] bytes = new byte[Marshal.SizeOf(obj)];
            IntPtr pBuf = Marshal.AllocHGlobal(bytes.Length);
            Marshal.StructureToPtr(obj, pBuf, false);
            Marshal.Copy(pBuf, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(pBuf);
            return bytes;
        }

        public static object BytesToStruct(byte[] bytes, Type type)
        {
            IntPtr pBuf = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, pBuf, bytes.Length);
            object obj = Marshal.PtrToStructure(pBuf, type);
            Marshal.FreeHGlobal(pBuf);
            return obj;
        }
    }
}

namespace JczTools.QControl
{
    public class CQLabelTextBox : UserControl
    {
        Label m_labelTitle = new Label();
        TextBox m_textBox = new TextBox();
        Label m_labelUnit = new Label();

        public CQLabelTextBox()
        {
            m_labelTitle.Dock = DockStyle.Left;
            m_labelTitle.Width = 80;
            m_labelUnit.Dock = DockStyle.Right;
            m_labelUnit.Width = 40;
            m_textBox.Dock = DockStyle.Fill;
            Controls.Add(m_textBox);
            Controls.Add(m_labelTitle);
            Controls.Add(m_labelUnit);
            Height = m_textBox.Height;
        }

        public string TitleText { get { return m_labelTitle.Text; } set { m_labelTitle.Text = value; } }
        public string UnitText { get { return m_labelUnit.Text; } set { m_labelUnit.Text = value; } }
        public event EventHandler ValueChanged { add { m_textBox.TextChanged += value; } remove { m_textBox.TextChanged -= value; } }

        public void SetValue(double dValue)
        {
            m_textBox.Text = dValue.ToString();
        }

        /// <summary>
        /// The typed number; throws a FormatException when the text is not one.
        /// </summary>
        public double GetValue()
        {
            return double.Parse(m_textBox.Text);
        }
    }
}
