using System;
using System.Runtime.InteropServices;

namespace Lanviza.Common.Utils
{
    public class WindowsUtils
    {
        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName,
                                               string lpWindowName);

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Активировать окно с заданным заголовком
        /// </summary>
        /// <param name="title">Заголовок окна</param>
        /// <returns>True - окно с указанным заголовком найдено</returns>
        public static bool BringToFront(string title)
        {
            // Find the window by its caption.
            IntPtr find_window = FindWindow(null, title);
            if (find_window == IntPtr.Zero)
            {
                // We did not find the window.
                return false;
            }

            // Activate the window.
            return SetForegroundWindow(find_window);
        }
    }
}
