using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Shows a sensor ID as the name of the sensor of that ID in BuCo. An ID that matches no
    /// sensor, or any value while BuCo is unset, is shown as it is.
    /// </summary>
    public class IDToDomainConverter : IValueConverter
    {
        public BuCo BuCo { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string id = value as string;
            if (id == null || BuCo == null)
                return value;
            Sensor sensor = BuCo.Sensors.FirstOrDefault(s => s.ID == id);
            return sensor != null ? sensor.Name : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
