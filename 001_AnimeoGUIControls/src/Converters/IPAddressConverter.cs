/*
 * Two-way converter between an IPAddress and its text form.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Net;

namespace AnimeoGUIControls.Converters
{
    public class IPAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IPAddress ip = value as IPAddress;
            if (ip != null)
                return ip.ToString();
            // Anything that is not an IPAddress, null included, shows as empty text.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IPAddress ip;
            if (IPAddress.TryParse(value as string, out ip))
                return ip;
            // Text that cannot be parsed, or input that is not a string, converts back to null.
            return null;
        }
    }
}
