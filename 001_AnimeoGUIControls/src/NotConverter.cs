using System;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    /// <summary>
    /// converts bool to !bool; all other values are returned as they are
    /// </summary>
    public class NotConverter : IValueConverter
    {

        // Implement the Convert method of the IValueConverter interface: 
        public object Convert(object value,
                                System.Type targetType,
                                object parameter,
                                System.Globalization.CultureInfo culture)
        {
            // Convert the value to a boolean type: 
            if (value is bool)
            {
                // Only bool values are negated. Null and other values pass through unchanged in
                // both directions, so a non-bool target receives the source value itself.
                bool BooleanValue = (bool)value;

                // Return the reverse of the value: 
                return !BooleanValue;
            }
            else
            { 
                // unknown convertion; return value as is
                return value;
            }

        }

        // Implement the ConvertBack method of the IValueConverter  
        // interface, providing the reverse conversion operation: 
        public object ConvertBack(object value,
                                  System.Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Call the Convert method, as the reverse of negation is negation: 
            return Convert(value, targetType, parameter, culture);
        }

    }
}
