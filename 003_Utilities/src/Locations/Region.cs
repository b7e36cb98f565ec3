/*
 * One region row, identified by CountryID and RegionID together, not RegionID alone.
 */
namespace Utilities.Locations
{
    public class Region
    {
        public string CountryID { get; set; }
        public string RegionID { get; set; }
        public string Name { get; set; }
    }
}
