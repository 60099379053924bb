using System;
using System.Runtime.InteropServices;

namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// Converts WPF device-independent units (1/96 inch) to screen pixels.
    /// </summary>
    public static class GUIHelper
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// The DPI of the screen.
        /// </summary>
        public static DpiStruct GetCurrentDPI()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            DpiStruct dpi = new DpiStruct
            {
                DpiX = GetDeviceCaps(hdc, LOGPIXELSX),
                DpiY = GetDeviceCaps(hdc, LOGPIXELSY)
            };
            ReleaseDC(IntPtr.Zero, hdc);
            return dpi;
        }

        /// <summary>
        /// Converts a horizontal length in device-independent units to pixels.
        /// </summary>
        public static double ScaleAlongX(double value, DpiStruct dpi)
        {
            return value * dpi.DpiX / 96.0;
        }

        /// <summary>
        /// Converts a vertical length in device-independent units to pixels.
        /// </summary>
        public static double ScaleAlongY(double value, DpiStruct dpi)
        {
            return value * dpi.DpiY / 96.0;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
    }
}
