using System;
using System.Windows.Forms;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Host.exe upgrade | applyrpm | password | check &lt;controller&gt;
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // An exception of a screen's handler leaves its ShowDialog, where the firmware manager
            // reports it (the Apply RPM screen's validation failure is one).
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            Application.Run(new MainForm(args));
        }
    }
}
