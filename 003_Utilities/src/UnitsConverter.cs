/*
 * Converts bound values between two units for data binding and formats the result as text, with or
 * without a unit suffix. Convert maps FromUnit to ToUnit and ConvertBack maps ToUnit back to
 * FromUnit, and both first turn the input into a double. A converter parameter of "true" or
 * "false" overwrites AddSuffix on the instance before the value is formatted.
 */
using System;
using System.Windows.Data;

namespace Utilities
{
    public class UnitsConverter:IValueConverter
    {
        public Unit FromUnit
        {
            get;
            set;
        }
        public Unit ToUnit
        {
            get;
            set;
        }
        public bool AddSuffix
        {
            get;
            set;
        }
        public UnitsConverter()
        {
            AddSuffix = true;
        }

        /// <summary>
        /// Strings are parsed with FromUnit and ints are widened to double. Null becomes 0, except
        /// when the target is text, where it shows as "-". For example, an int 5 becomes 5.0, is
        /// converted to ToUnit and is returned as ToUnit's string. On any exception the method
        /// returns the value as normalised so far, not a converted one.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool s;
                if (bool.TryParse(parameter as string, out s)) AddSuffix = s;
                if (value as string != null)
                {
                    value = FromUnit.GetUnitValueFromString(value as string);
                }
                else
                {
                    if (value == null)
                    {
                        if (targetType == typeof(string)) return "-";
                        value = 0d;
                    }
                    else if (value is int) value = (double)(int)value;
                }
                double ret = FromUnit.ConvertValueTo(ToUnit, (double)value);
                return ToUnit.GetUnitValueString(ret, AddSuffix);
            }
            catch (Exception) { }
            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool s;
                if (bool.TryParse(parameter as string, out s)) AddSuffix = s;
                if (value as string != null)
                {
                    value = FromUnit.GetUnitValueFromString(value as string);
                }
                else
                {
                    if (value == null) value = 0d;
                    else if (value is int) value = (double)(int)value;
                }
                double ret = ToUnit.ConvertValueTo(FromUnit, (double)value);
                // Text targets get the number formatted in FromUnit without a suffix; other
                // targets get the raw double.
                if (targetType == typeof(string)) return FromUnit.GetUnitValueString(ret, false);
                return ret;
            }
            catch (Exception) { }
            return value;
        }

        public static UnitsConverter LengthConverter = new UnitsConverter();
        public static UnitsConverter LightConverter = new UnitsConverter();
        public static UnitsConverter SpeedConverter = new UnitsConverter();
        public static UnitsConverter TempConverter = new UnitsConverter();
        public static UnitsConverter DirectionConverter = new UnitsConverter();
    }
}
