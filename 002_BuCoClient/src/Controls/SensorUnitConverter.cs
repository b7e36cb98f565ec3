/*
 * Converts a numeric sensor reading into display text for a WPF binding, with the sensor type
 * named in the ConverterParameter. The reading is cut to an integer and then formatted by a rule
 * for each type. A sentinel value produces "-".
 */
using System;
using System.Windows.Data;
using ZalnoTo.DomainModel;

namespace BuCoClient.Controls
{
    public class SensorUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing ignores case. A parameter that names no SensorType makes Enum.Parse throw,
            // and a null parameter throws on ToString.
            SensorType sensorType = (SensorType) Enum.Parse(typeof (SensorType), parameter.ToString(), true);

            // -65535 marks a missing reading. It is kept when value is neither Double nor Int32,
            // so such inputs also show "-".
            Int32 val = -65535;

            if (value is Double)
            {
                // The cast truncates toward zero, so 21.7 becomes 21.
                val = (Int32) ((Double) value);
            }
            else if (value is Int32)
            {
                val = (Int32) value;
            }

            if (val <= -65535)
            {
                return "-";
            }

            switch (sensorType)
            {
                case SensorType.Sun:
                    // Integer division, so 12500 gives "12 klux".
                    return (val / 1000) + " klux";
                case SensorType.Temp:
                    return val + " °C";
                case SensorType.Switch:
                    // Zero or any negative value shows Off.
                    return val <= 0 ? "Off" : "On";
                case SensorType.WindSpeed:
                    return val + " m/s";
                case SensorType.WindDir:
                    return val + " °";
                case SensorType.Rain:
                    // Only exactly 1 counts as rain.
                    return val == 1 ? "Rain" : "No rain";
                case SensorType.Humidity:
                    return val.ToString();
                case SensorType.PIR:
                    return val.ToString();
                default:
                    return val.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
