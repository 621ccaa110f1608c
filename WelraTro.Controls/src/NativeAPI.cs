// user32 calls for the command-link button; where user32 is absent (Mono) the message is dropped.
using System;
using System.Runtime.InteropServices;

namespace WelraTro.Controls
{
    internal static class NativeAPI
    {
        public const int BS_COMMANDLINK = 0x0000000E;
        public const int BCM_SETSHIELD = 0x160C;
        public const int IMAGE_ICON = 1;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// If user32 cannot be loaded, the call returns IntPtr.Zero instead of throwing, so callers
        /// cannot tell that from a real zero result. Other exceptions still propagate.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                return SendMessageNative(hWnd, msg, wParam, lParam);
            }
            catch (DllNotFoundException)
            {
                return IntPtr.Zero;
            }
        }
    }

    internal static class DrawingUtils
    {
        /// <summary>
        /// ContentAlignment uses one bit per cell: 0x1/0x2/0x4 for the top row, 0x10 to 0x40 for
        /// the middle row, 0x100 to 0x400 for the bottom row.
        /// </summary>
        public static System.Drawing.StringFormat GetStringFormat(System.Drawing.ContentAlignment alignment)
        {
            int a = (int)alignment;
            var near = System.Drawing.StringAlignment.Near; var center = System.Drawing.StringAlignment.Center; var far = System.Drawing.StringAlignment.Far;
            // The masks 0x111 and 0x222 pick out the left and centre columns; anything else counts
            // as right. The thresholds pick the row. For example, MiddleRight (0x40) gives Far
            // horizontally and Center vertically.
            return new System.Drawing.StringFormat
            {
                Alignment = (a & 0x111) != 0 ? near : (a & 0x222) != 0 ? center : far,
                LineAlignment = a < 0x10 ? near : a < 0x100 ? center : far
            };
        }
    }
}
