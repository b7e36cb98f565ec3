/*
 * One-way converter that turns any value into a bool according to whether its string form is
 * empty, optionally inverted.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace AnimeoGUIControls
{
    public class BoolStringConverter : IValueConverter
    {
        private object obj = "";
        private bool invert = false;
        public bool Invert { get { return invert; } set { invert = value; } }
        public object Object { get { return obj; } set { obj = value; } }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: null or "" give false, while 0 gives true because "0" is not empty; Invert
            // swaps both results.
            return StringToBool(value == null ? null : value.ToString(), invert);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so the converter only works in one-way bindings.
            throw new NotImplementedException();
        }

        private bool StringToBool(string s, bool invert)
        {
            if (string.IsNullOrEmpty(s))
                return invert ? true : false;
            else
                return invert ? false : true;
        }
    }
}
