/*
 * One country row, keyed by the string ID that cities and regions store.
 */
namespace Utilities.Locations
{
    public class Country
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string NativeName { get; set; }
        public bool? ShowRegions { get; set; }
    }
}
