using ZalnoTo.DomainModel;

namespace BuCoClient.ViewModel
{
    /// <summary>
    /// The weather the sensors read now, as the status side panel shows it. A new object is handed to the view on
    /// every update.
    /// </summary>
    public class Conditions
    {
        public SensorStatus OutsideTemp { get; set; }
        public SensorStatus InsideTemp { get; set; }
        public SensorStatus WindSpeed { get; set; }
        public int? WindDirection { get; set; }
        public bool? Percipitation { get; set; }
        public SensorStatus SolarRadiation { get; set; }
    }
}
