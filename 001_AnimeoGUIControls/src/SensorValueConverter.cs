/*
 * Turns a Sensor's status value into a display value chosen by sensor type, for use in both single
 * and multi bindings. Both Convert overloads end in ConvertInternal. It passes the status value,
 * with the target type, parameter and culture, to the matching unit converter from UnitsConverter.
 * Sensor types without a matching converter get the raw status value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZalnoTo.DomainModel;
using Utilities;
using static Utilities.UnitsConverter;

namespace AnimeoGUIControls
{
    public class SensorValueConverter : DependencyObject, IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Sensor sensor = value as Sensor;
            return ConvertInternal(targetType, parameter, culture, sensor);
        }

        private static object ConvertInternal(Type targetType, object parameter, CultureInfo culture, Sensor sensor)
        {
            // An input that is not a Sensor, or a sensor with no status, converts to null.
            if (sensor != null && sensor.Status != null)
            {
                switch (sensor.Type)
                {
                    case SensorType.Sun:
                        return LightConverter.Convert(sensor.Status.Value, targetType, parameter, culture);
                    case SensorType.Temp:
                        return TempConverter.Convert(sensor.Status.Value, targetType, parameter, culture);
                    case SensorType.WindSpeed:
                        return SpeedConverter.Convert(sensor.Status.Value, targetType, parameter, culture);
                    case SensorType.WindDir:
                        return DirectionConverter.Convert(sensor.Status.Value, targetType, parameter, culture);
                    default:
                        return sensor.Status.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// This goes through Convert, so it yields null unless the value passed back is itself a
        /// Sensor with a status.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values gives null; only the first value is read, and it must be the
            // Sensor.
            if (values.Length < 2)
            {
                return null;
            }
            Sensor sensor = values[0] as Sensor;
            return ConvertInternal(targetType, parameter, culture, sensor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
