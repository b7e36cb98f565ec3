/*
 * Answers city, country, region and time zone lookups through one database context made by Load.
 * Load must run before any other member, since every query uses that context; IsLoaded tells
 * whether it has run. Most list members return ordered queries that run when enumerated, while
 * GetTimeZones reads its names at once. GetRegionName builds on GetLocation to give display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities.Locations
{
    public class LocationManager
    {
        private CitiesEntities citiesDb;

        public bool IsLoaded { get; private set; }

        public void Load(String connectionString)
        {
            citiesDb = new CitiesEntities(connectionString);
            IsLoaded = true;
        }


        /// <summary>
        /// Returns a location by "name" that can be a city ID or a city name.
        /// e.g. use GetLocation("1234") to find a city with an id of 1234, or
        /// GetLocation("Baltimore") to find Baltimore.  Returns null if the city
        /// is not found.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public City GetLocation(string name)
        {
            City city = null;
            long id;
               // see if it's an id
            if (Int64.TryParse(name,out id))
            {
                // Text that parses as a 64-bit integer is only tried as an ID, so a city named
                // only with digits, e.g. "1234", can't be found by name.
                city = citiesDb.Cities.FirstOrDefault(c => c.ID == id);
            }
            else
            {
                // search for it by name
                city = citiesDb.Cities.FirstOrDefault(c => c.Name == name);
            }
            // Null when nothing matches; if several cities share a name, FirstOrDefault returns
            // one of them with no order set.
            return city;
        }

        public IEnumerable<Country> Countries
        {
            get
            {
               return citiesDb.Countries.OrderBy(c => c.Name);
            }
        }

        public IEnumerable<Region> GetRegions(string countryID)
        {
                // Keeps only this country's regions that at least one city points to, so regions
                // without cities are left out.
                return citiesDb.Regions.Where(r => r.CountryID == countryID && 
                    citiesDb.Cities.Any(c => c.CountryID == r.CountryID && c.RegionID == r.RegionID)).OrderBy(r => r.Name);
        }

        public IEnumerable<City> GetCities(string countryId)
        {
                return citiesDb.Cities.Where(c => c.CountryID == countryId).OrderBy(c => c.Name);
        }

        public IEnumerable<City> GetCities(string countryId, string regionId)
        {
                return citiesDb.Cities.Where(c => 
                    c.CountryID == countryId && 
                    c.RegionID == regionId).OrderBy(c => c.Name);
        }

        public string [] GetTimeZones()
        {
            return citiesDb.TimeZones.Select(tz => tz.Name).ToArray();
        }

        public bool GetRegionName(string id, out string name, out string countryName, out string regionName)
        {
            var city = GetLocation(id);
            if (city != null)
            {
                name = city.Name;
                var country = citiesDb.Countries.FirstOrDefault(c => c.ID == city.CountryID);
                // A missing country or region row gives an empty name, yet the method still
                // returns true because the city was found.
                countryName = country != null ? country.Name : "";
                var region = citiesDb.Regions.FirstOrDefault(r => r.CountryID == city.CountryID && r.RegionID == city.RegionID);
                regionName = region != null ? region.Name : "";
                return true;
            }
            // Out parameters must be set on every path, so all three become empty when id matches
            // no city.
            name = countryName = regionName = "";
            return false;
        }
    }
}
