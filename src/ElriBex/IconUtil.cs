/*
 * Bridges WinForms, GDI and WPF for a tray icon: GetIconId and GetIconHandler pull a NotifyIcon's
 * id and owner window handle out of non-public fields by reflection, GetNotifyIconPosition puts
 * them in a NOTIFYICONIDENTIFIER for Shell_NotifyIconGetRect, and ConvertIconToImageSource turns a
 * GDI icon into a WPF ImageSource and frees the bitmap handle in between.
 */
using System;
using System.Linq;

using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;

namespace ElriBex
{
    public static class IconUtil
    {
        /// <summary>
        /// Frees the HBITMAP made by Bitmap.GetHbitmap; returns false when the handle could not be
        /// released.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);


        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int Shell_NotifyIconGetRect(ref NOTIFYICONIDENTIFIER identifier, ref RECT iconLocation);

        #region struct

        /// <summary>
        /// Sequential layout keeps field order for the shell call; the caller sets cbSize to
        /// Marshal.SizeOf of this struct first, as GetNotifyIconPosition does.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct NOTIFYICONIDENTIFIER
        {
            public uint cbSize;

            public IntPtr hWnd;

            public uint uID;

            public Guid guidItem;
        }

        /// <summary>
        /// Holds edges, not a size: left 100 and right 124 give a width of 24.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion

        public static int GetIconId(System.Windows.Forms.NotifyIcon notifyIcon)
        {
            // Reads the non-public instance field named "id" by reflection; the cast assumes that
            // field holds an int.
            FieldInfo fi = notifyIcon.GetType().GetField("id", BindingFlags.NonPublic | BindingFlags.Instance);
            return (int)fi.GetValue(notifyIcon);
        }

        public static IntPtr GetIconHandler(System.Windows.Forms.NotifyIcon notifyIcon)
        {
            // Same approach for the field "window", whose handle identifies the icon's owner
            // window to the shell.
            FieldInfo fi = notifyIcon.GetType().GetField("window", BindingFlags.NonPublic | BindingFlags.Instance);
            NativeWindow window = (NativeWindow)fi.GetValue(notifyIcon);
            return window.Handle;
        }

        /// <summary>
        /// Converts an icon to an image source
        /// Credit: http://stackoverflow.com/questions/916892/converting-from-system-drawing-icon-to-system-windows-media-imagesource
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static ImageSource ConvertIconToImageSource(System.Drawing.Icon icon)
        {
            System.Drawing.Bitmap bitmap = icon.ToBitmap();

            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                          hBitmap,
                          IntPtr.Zero,
                          Int32Rect.Empty,
                          System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // The handle is deleted only after the WPF bitmap has been built from it; a failed
            // delete is logged and the result is still returned.
            if (!DeleteObject(hBitmap))
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] [ICON] ERROR: Unable to delete pointer to icon bitmap. Slight memory leak.");
            }
            bitmap.Dispose();
            return wpfBitmap;
        }
    }
}
