/*
 * Holds a window's left, top, width and height so a layout can be saved and restored. Values come
 * from a live Window through GetWindowPosition or from delimited text through ParseFromString, and
 * each setter passes the property name to NotifyPropertyChanged. ApplyLocationToWindow writes them
 * back only when all four are known and the whole rectangle fits inside one screen's working area,
 * so a window is never placed on a monitor that is no longer there.
 */
using System;
using System.Linq;
using System.Windows;

namespace ElriBex
{
    public class WindowPosition : SquirrelsBaseClass
    {
        public double Height
        {
            get { return _Height; }
            set
            {   _Height = value;
                NotifyPropertyChanged("Height");
            }
        }

        public double Left
        {
            get { return _Left; }
            set
            {   _Left = value;
                NotifyPropertyChanged("Left");
            }
        }

        public double Top
        {
            get { return _Top; }
            set
            {   _Top = value;
                NotifyPropertyChanged("Top"); 
            }
        }

        public double Width
        {
            get { return _Width; }
            set
            {   _Width = value;
                NotifyPropertyChanged("Width");
            }
        }

        /// <summary>
        /// NaN marks an unset value; a default-constructed instance therefore does nothing when
        /// applied.
        /// </summary>
        private double _Height = double.NaN;
        private double _Left = double.NaN;
        private double _Top = double.NaN;
        private double _Width = double.NaN;

        public WindowPosition() { }

        public WindowPosition(double left, double top, double width, double height)
        {
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Example: with a working area of 0,0 to 1920,1040, a stored position of 100,100 sized
        /// 800x600 reaches 900 and 700 and is applied. If no screen contains the full rectangle,
        /// the window is left unchanged.
        /// </summary>
        public void ApplyLocationToWindow(Window window)
        {
            // Don't bother if we don't have all the data...
            // Or, don't do anything if the default values are still here...
            if (double.IsNaN(this.Left) || double.IsNaN(this.Top) || double.IsNaN(this.Width) || double.IsNaN(this.Height))
            {   return;
            }

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                System.Drawing.Rectangle wa = screen.WorkingArea;

                // Identify the screen we are on...
                //   If the stored left is >= wa.Left and <= the wa.Left + wa.Width AND
                //   If the stored top >= wa.Top and <= wa.Top + wa.Height
                if (wa.Left <= this.Left && wa.Right >= (this.Left + this.Width) &&
                        wa.Top <= this.Top && wa.Bottom >= (this.Top + this.Height))
                {
                    window.Left = this.Left;
                    window.Top = this.Top;
                    window.Width = this.Width;
                    window.Height = this.Height;

                    return;
                }
            }
        }

        public override String ToString()
        {
            String output = "WindowPosition";
            output += " Left: " + this.Left.ToString();
            output += " Top: " + this.Top.ToString();
            output += " Height: " + this.Height.ToString();
            output += " Width: " + this.Width.ToString();

            return output;
        }

        /// <summary>
        /// Captures the window's current bounds; a null window gives null.
        /// </summary>
        public static WindowPosition GetWindowPosition(Window window)
        {
            if (window == null)
            {   return null;
            }

            return new WindowPosition(window.Left, window.Top, window.Width, window.Height);
        }

        /// <summary>
        /// Text order is left, top, height, width, unlike the constructor's width-then-height
        /// order. Example: "10;20;300;400" with ';' gives height 300 and width 400. With fewer than
        /// four parts, height and width stay NaN, so ApplyLocationToWindow later ignores the
        /// result.
        /// </summary>
        public static WindowPosition ParseFromString(String str, Char delim)
        {
            if (String.IsNullOrEmpty(str) || !str.Contains(delim))
            {   return null;
            }

            double left = double.NaN;
            double top = double.NaN;
            double height = double.NaN;
            double width = double.NaN;

            string[] pos = str.Split(delim);
            if (pos.Count() >= 2)
            {   CalviRioExtendedFunctionality.TryParseDouble(pos[0], out left);
                CalviRioExtendedFunctionality.TryParseDouble(pos[1], out top);

                if (pos.Count() >= 4)
                {   CalviRioExtendedFunctionality.TryParseDouble(pos[2], out height);
                    CalviRioExtendedFunctionality.TryParseDouble(pos[3], out width);
                }
            }

            return new WindowPosition(left, top, width, height);
        }
    }
}
