using System;
using System.Runtime.InteropServices;

namespace Xbp2NetService
{
    /// <summary>
    /// Desktop Window Manager settings for a host window.
    /// </summary>
    public static class Dwm
    {
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        public static void UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            int value = enabled ? 1 : 0;
            Marshal.ThrowExceptionForHR(DwmSetWindowAttribute(handle, DWMWA_USE_IMMERSIVE_DARK_MODE, ref value, sizeof(int)));
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);
    }
}
