/*
 * Contract for a dialog that sets a location, its longitude and latitude, and its time zone;
 * ShowDialog returns a bool result.
 */
using Utilities.Locations;

namespace BuCoClient.Views.Interfaces {
    public interface ICoordinatesView : IView {
        LocationManager Locations { get; set; }
        string SelectedLocation { get; set; }
        float Longitude { get; set; }
        float Latitude { get; set; }
        string TimeZone { get; set; }

        bool ShowDialog(IView owner);
    }
}
