using System;
using System.ComponentModel;

namespace ElriBex
{
    /// <summary>
    /// Base of the library's classes: raises PropertyChanged for the property a setter names.
    /// </summary>
    public class SquirrelsBaseClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {   handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
