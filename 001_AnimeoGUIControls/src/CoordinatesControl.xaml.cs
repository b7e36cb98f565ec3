/*
 * Chains three combo boxes: picking a country fills the region and city lists, and picking a
 * region narrows the cities to that region. Picking a city copies its coordinates and time zone
 * into the editable fields. The SelectedLocation setter drives the same chain by setting
 * SelectedItem level by level, relying on each SelectionChanged handler running before the next
 * level is looked up. Latitude and Longitude are kept as invariant-culture text and parsed on
 * every read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Utilities.Locations;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Picks a location by country, region and city from a loaded LocationManager. Picking a city
    /// fills in its latitude, longitude and time zone, which stay editable.
    /// SelectedLocation is the city ID as text.
    /// </summary>
    public partial class CoordinatesControl : UserControl
    {
        LocationManager locations;
        string selectedLocation;

        public CoordinatesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be loaded (LocationManager.Load) before it is set.
        /// </summary>
        public LocationManager Locations
        {
            get { return locations; }
            set
            {
                locations = value;
                CountryCombo.ItemsSource = locations != null ? locations.Countries.ToList() : null;
                TimeZoneCombo.ItemsSource = locations != null ? locations.GetTimeZones() : null;
            }
        }

        /// <summary>
        /// Setting it selects the city's country, region and city (a city ID or name is accepted).
        /// </summary>
        public string SelectedLocation
        {
            get { return selectedLocation; }
            set
            {
                // An unknown or empty value is kept as given. Only a found city replaces it with
                // the city's ID text, so a city name given here reads back as its ID.
                selectedLocation = value;
                City city = (locations != null && !string.IsNullOrEmpty(value)) ? locations.GetLocation(value) : null;
                if (city == null)
                    return;
                CountryCombo.SelectedItem = ((IEnumerable<Country>)CountryCombo.ItemsSource)
                    .FirstOrDefault(c => c.ID == city.CountryID);
                // Setting the country above has already filled RegionCombo and CityCombo through
                // CountryCombo_SelectionChanged, which is why these lists are read only now.
                if (RegionCombo.ItemsSource != null)
                    RegionCombo.SelectedItem = ((IEnumerable<Region>)RegionCombo.ItemsSource)
                        .FirstOrDefault(r => r.RegionID == city.RegionID);
                // If a region was matched, its handler has already narrowed CityCombo to that
                // region before the city is searched.
                if (CityCombo.ItemsSource != null)
                    CityCombo.SelectedItem = ((IEnumerable<City>)CityCombo.ItemsSource)
                        .FirstOrDefault(c => c.ID == city.ID);
                selectedLocation = city.ID.ToString(CultureInfo.InvariantCulture);
            }
        }

        public float Latitude
        {
            get { return ParseCoordinate(LatitudeBox.Text); }
            set { LatitudeBox.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float Longitude
        {
            get { return ParseCoordinate(LongitudeBox.Text); }
            set { LongitudeBox.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public string TimeZone
        {
            get { return TimeZoneCombo.Text; }
            set { TimeZoneCombo.Text = value; }
        }

        static float ParseCoordinate(string text)
        {
            float value;
            // A failed parse leaves value at 0, so text such as "47,5" or an empty box reads as 0,
            // while "47.5" reads as 47.5.
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private void CountryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Country country = CountryCombo.SelectedItem as Country;
            // A new country replaces both lists; the city list holds all of the country's cities
            // until a region is picked.
            RegionCombo.ItemsSource = country != null ? locations.GetRegions(country.ID).ToList() : null;
            CityCombo.ItemsSource = country != null ? locations.GetCities(country.ID).ToList() : null;
        }

        private void RegionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Region region = RegionCombo.SelectedItem as Region;
            // A cleared region selection leaves the current city list as it is.
            if (region != null)
                CityCombo.ItemsSource = locations.GetCities(region.CountryID, region.RegionID).ToList();
        }

        private void CityCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            City city = CityCombo.SelectedItem as City;
            if (city == null)
                return;
            selectedLocation = city.ID.ToString(CultureInfo.InvariantCulture);
            // A missing latitude, longitude or time zone leaves that field as it was, so values
            // from an earlier city or typed by the user remain.
            if (city.Latitude.HasValue)
                Latitude = (float)city.Latitude.Value;
            if (city.Longitude.HasValue)
                Longitude = (float)city.Longitude.Value;
            if (!string.IsNullOrEmpty(city.TZ))
                TimeZone = city.TZ;
        }
    }
}
