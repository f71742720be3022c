using System;
using System.Runtime.InteropServices;

namespace ElriBex
{
    /// <summary>
    /// user32 calls for reading and changing other programs' windows.
    /// </summary>
    internal static class Win32
    {
        internal const int GWL_STYLE = -16;
        internal const int GWL_EXSTYLE = -20;
        internal const int WS_MAXIMIZE = 0x01000000;
        internal const int WS_MINIMIZE = 0x20000000;
        internal const int WS_EX_TOPMOST = 0x00000008;
        internal const int SW_MAXIMIZE = 3;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        internal static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [Flags]
        internal enum SWP : uint
        {
            SHOWWINDOW = 0x0040
        }

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SWP uFlags);

        /// <summary>
        /// The hWndInsertAfter values of SetWindowPos.
        /// </summary>
        internal static class HWND
        {
            internal static readonly IntPtr TopMost = new IntPtr(-1);
            internal static readonly IntPtr NoTopMost = new IntPtr(-2);
        }

        [Flags]
        internal enum MOUSEEVENTF : uint
        {
            MOUSEEVENTF_MOVE = 0x0001
        }

        [DllImport("user32.dll")]
        internal static extern void mouse_event(MOUSEEVENTF dwFlags, int dx, int dy, uint dwData, UIntPtr dwExtraInfo);
    }
}
