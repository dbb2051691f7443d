using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ThreeDScanning;

namespace FirmwareUpdateUtilities.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// True when the whole text is a non-negative whole number; the number is given out.
        /// </summary>
        public static bool IsNumeric(string text, out int number)
        {
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// Centres the form on its owner, kept within the owner's screen; without an owner, on the
        /// screen.
        /// </summary>
        public static void LimitedCenterToOwner(this Form form, Form owner)
        {
            Rectangle area = owner != null ? owner.Bounds : Screen.FromControl(form).WorkingArea;
            Rectangle screen = Screen.FromRectangle(area).WorkingArea;
            int x = Math.Max(screen.Left, Math.Min(area.Left + (area.Width - form.Width) / 2, screen.Right - form.Width));
            int y = Math.Max(screen.Top, Math.Min(area.Top + (area.Height - form.Height) / 2, screen.Bottom - form.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x, y);
        }

        /// <summary>
        /// Runs the action on the control's UI thread, waiting for it when called from another thread.
        /// </summary>
        public static void InvokeAction(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The text colour of a log line of this kind.
        /// </summary>
        public static Color TranslateToColor(this EventsMsgType messageType)
        {
            switch (messageType)
            {
                case EventsMsgType.Fatal: return Color.Red;
                case EventsMsgType.Warning: return Color.DarkOrange;
                default: return Color.Black;
            }
        }

        /// <summary>
        /// The bytes in memory order, so an IPv4 address held in network byte order gives its
        /// address bytes in order.
        /// </summary>
        public static byte[] ToByteArray(this uint value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
