using System;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    /// <summary>
    /// converts bools to radiobuttons
    /// </summary>
    public class RadioButtonBoolConverter : IValueConverter
    {

        // Implement the Convert method of the IValueConverter interface: 
        public object Convert(object value,
                                System.Type targetType,
                                object parameter,
                                System.Globalization.CultureInfo culture)
        {
            // The parameter must parse as a bool, such as "True" or "False". Anything else throws
            // FormatException, and a null parameter throws.
            bool convertToBool = bool.Parse(parameter.ToString());
            if (value == null)
            {
                return false;
            }
            else
            {
                // Negated XOR: true only when value equals the parameter, so a button with "False"
                // is checked when the value is false.
                return !((bool)value ^ convertToBool); // value == parameter
            }
        }

        // Implement the ConvertBack method of the IValueConverter  
        // interface, providing the reverse conversion operation: 
        public object ConvertBack(
            object value,
                                  System.Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            bool convertToBool = bool.Parse(parameter.ToString());
            // A checked button with "False" writes back false. An unchecked button with "True"
            // also writes false.
            return !((bool)value ^ convertToBool);
        }
    }
}
