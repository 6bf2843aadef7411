using System;
using System.Windows;

namespace PeldaRa
{
    /// <summary>
    /// Debug output window, opened at the start when Ctrl is held (debug mode); DebugWrite and
    /// DebugWriteLine of the main window write into it.
    /// </summary>
    public partial class WindowDebug : PeldaRa.Controls.General.Windows.Window
    {
        public WindowDebug()
        {
            InitializeComponent();
        }

        public void Write(string message, bool timeStamp = true)
        {
            if (timeStamp)
                message = DateTime.Now.ToString("HH:mm:ss.fff") + " " + message;
            textBox.AppendText(message);
            textBox.ScrollToEnd();
        }

        public void WriteLine(string message, bool timeStamp = true)
        {
            Write(message + Environment.NewLine, timeStamp);
        }
    }
}
