/*
 * Formats a bound value as text ending in a percent sign, so 50 shows as "50%", and converts back
 * by returning the value unchanged.
 */
using System;
using System.Windows.Data;

namespace ZalnoTo.DomainModel
{
    public class PositionConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString() + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
