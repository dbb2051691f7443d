using System;
using System.Windows.Forms;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Host.exe upgrade | applyrpm | password | check &lt;controller&gt; | alignment
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(new MainForm(args));
        }
    }
}
