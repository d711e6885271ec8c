/*
 * Keeps a bound double length at 20 or more, so a side never shrinks below that. Non-double input
 * gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Updater.Controls
{
    class WidthToMaxSideLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                
                var maxSideLength = (double)value;
                // For example, 12.5 becomes 20, while 35 passes through unchanged.
                return maxSideLength <= 20 ? 20 : maxSideLength;
               
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
