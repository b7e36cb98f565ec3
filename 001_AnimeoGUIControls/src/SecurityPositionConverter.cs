/*
 * Shows the secure position as a localized label and passes any other position through unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    public class SecurityPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int; anything else makes the unboxing throw.
            int s = (int)value;
            if (s == Actuator.PositionSecure)
                return Properties.Resources.strSecurityPosition;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
