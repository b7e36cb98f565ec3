/*
 * One city row; LocationManager finds it by ID or exact Name and matches its CountryID and
 * RegionID to other rows.
 */
namespace Utilities.Locations
{
    public class City
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string CountryID { get; set; }
        public string RegionID { get; set; }
        public int? Elevation { get; set; }
        public string TZ { get; set; }
    }
}
