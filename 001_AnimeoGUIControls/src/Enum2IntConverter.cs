using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Converts an enum to its value int, and vise versa.
    /// Does not convert the index, use EnumIndexConverter for this purpose.
    /// </summary>
    public class Enum2IntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType);            
        }

        /// <summary>
        /// A target of int unboxes the value, which works for a boxed int or an int-based enum. Any
        /// other target must be an enum type for Enum.ToObject.
        /// </summary>
        private static object Convert(object value, Type targetType)
        {

            if (targetType == typeof(int))
            {
                return (int)value;
            }
            else
            {
                return Enum.ToObject(targetType, value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType);            
        }
    }
}
