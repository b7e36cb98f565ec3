/*
 * Downloads weather forecasts from one of three web services and maps each service's XML into a
 * list of ForecastData records. Each record holds a date, condition, icon and temperatures. Each
 * provider opens a WebClient, which uses proxySettings when set, reads the whole response and then
 * walks the XML for forecast entries. The coordinate-based YR_NO provider also fetches sunrise and
 * sunset times for the forecast span and appends "n" to some numeric icons whose times fall
 * outside daylight. Failures mostly end in an empty or partial list, but Wunderground's city
 * lookup returns null when the download fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using System.Text;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;
using System.Linq;

namespace Utilities.Weather
{
    /// <summary>
    /// One forecast entry. Providers that report a single temperature store it as both
    /// TemperatureLow and TemperatureHigh, and only YR_NO fills WindSpeed and WindDirection.
    /// </summary>
    public class ForecastData
    {
        public DateTime Datum { get; set; }
        public string Condition { get; set; }
        public string Icon { get; set; }
        public double TemperatureLow { get; set; }
        public double TemperatureHigh { get; set; }
        public double WindSpeed { get; set; }
        public double WindDirection { get; set; }
    }

    public class Wunderground : IWeatherProvider
    {
        public IEnumerable<ForecastData> GetForecast(float longitude, float latitude)
        {
            // Builds the query as "latitude,longitude" with the invariant culture, so the decimal
            // separator is a dot. For example, latitude 59.5 and longitude 18.25 give
            // "59.5,18.25".
            return GetForecast(string.Format("{0},{1}", latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Returns null if the download fails, but an empty list when the response has no
        /// simpleforecast element; XML parse errors are not caught and reach the caller.
        /// </summary>
        public IEnumerable<ForecastData> GetForecast(string city)
        {
            List<ForecastData> ret = new List<ForecastData>();
            WebClient client = new WebClient();
            if (proxySettings != null) client.Proxy = proxySettings;
            string url = @"http://api.wunderground.com/auto/wui/geo/ForecastXML/index.xml?query=" + city;
            string xml;
            try
            {
                using (StreamReader reader = new StreamReader(client.OpenRead(url)))
                {
                    xml = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception) { return null; }

            XmlDocument doc = new XmlDocument();
            // Clearing the resolver keeps the parser from fetching external DTDs or entities named
            // in the response.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            XmlElement root = doc.DocumentElement;
            if (root != null)
            {
                XmlNode forecast = root["simpleforecast"];
                if (forecast != null)
                {
                    // Only forecastday children become entries. Temperatures come from the celsius
                    // values, and a missing date, low or high element leaves that field at its
                    // default.
                    foreach (XmlNode node in forecast)
                    {
                        if (node.Name == "forecastday")
                        {
                            ForecastData f = new ForecastData();
                            XmlNode d = node["date"];
                            if (d != null)
                                f.Datum = new DateTime(d["year"].GetInnerTextInt(), d["month"].GetInnerTextInt(), d["day"].GetInnerTextInt());
                            XmlNode low = node["low"];
                            if (low != null) f.TemperatureLow = low["celsius"].GetInnerTextInt();
                            XmlNode high = node["high"];
                            if (high != null) f.TemperatureHigh = high["celsius"].GetInnerTextInt();
                            f.Condition = node["conditions"].GetInnerText();
                            f.Icon = node["icon"].GetInnerText();
                            ret.Add(f);
                        }
                    }
                }
            }

            return ret;
        }

        public System.Net.IWebProxy proxySettings { get; set; }
    }

    public class Google : IWeatherProvider
    {
        public IEnumerable<ForecastData> GetForecast(float longitude, float latitude)
        {
            List<ForecastData> ret = new List<ForecastData>();
            WebClient client = new WebClient();
            if (proxySettings != null) client.Proxy = proxySettings;
            // Requests Swedish-language responses through the Accept-Language header.
            client.Headers.Add("Accept-Language", "sv-SE");
            Uri googleApiUri = new Uri("http://www.google.com");
            // Coordinates are sent as integers in millionths of a degree, truncated toward zero,
            // with latitude first; latitude 12.5 becomes 12500000.
            Uri apiUri = new Uri(googleApiUri, string.Format("/ig/api?weather=,,,{0},{1}", (int)(latitude * 1000000), (int)(longitude * 1000000)));
            XDocument doc = null;
            try
            {
                using (StreamReader reader = new StreamReader(client.OpenRead(apiUri), Encoding.UTF8))
                {
                    doc = XDocument.Load(reader);
                    reader.Close();
                }

                // Only the first forecast_date is read. Each forecast_conditions entry is dated
                // one day after the previous one, so the n-th entry, counting from zero, gets the
                // start date plus n days.
                DateTime date = DateTime.Parse(doc.Descendants("forecast_date").First().Attribute("data").Value);
                var forecasts = doc.Descendants("forecast_conditions");
                foreach (var forecast in forecasts)
                {
                    ForecastData f = new ForecastData();
                    f.Datum = date;
                    date = date.AddDays(1);
                    f.TemperatureHigh = int.Parse(forecast.Element("high").Attribute("data").Value);
                    f.TemperatureLow = int.Parse(forecast.Element("low").Attribute("data").Value);
                    f.Condition = forecast.Element("condition").Attribute("data").Value;
                    // Relative icon paths from the response are resolved against the base URI to
                    // give an absolute address.
                    Uri imageUri = new Uri(googleApiUri, forecast.Element("icon").Attribute("data").Value);
                    f.Icon = imageUri.ToString();
                    ret.Add(f);
                }
            }
            catch (Exception)
            {
            }
            // Any download or parse failure stops the loop, and the entries built so far are
            // returned, possibly none.
            return ret;
        }

        public IEnumerable<ForecastData> GetForecast(string city)
        {
            throw new NotSupportedException();
        }

        public System.Net.IWebProxy proxySettings { get; set; }
    }

    public class YR_NO : IWeatherProvider
    {
        public IEnumerable<ForecastData> GetForecast(float longitude, float latitude)
        {
            List<ForecastData> ret = new List<ForecastData>();
            WebClient client = new WebClient();
            if (proxySettings != null) client.Proxy = proxySettings;
            var apiUri = new Uri("http://api.yr.no");
            // The invariant culture keeps dots in the coordinates, e.g. lat=59.5;lon=18.25, with
            // semicolons separating the query parameters.
            var forecastUri = new Uri(apiUri,string.Format(CultureInfo.InvariantCulture,"weatherapi/locationforecastlts/1.1/?lat={0};lon={1}",latitude,longitude));
            XDocument doc = null;
            try
            {
                using (StreamReader reader = new StreamReader(client.OpenRead(forecastUri), Encoding.UTF8))
                {
                    doc = XDocument.Load(reader);
                    reader.Close();
                }

                // Keeps only time elements whose from equals to, the single-instant forecasts that
                // temperature and wind are read from. A time element without datatype, from or to
                // throws here and ends the list at that point.
                var forecasts = from e in doc.Descendants("time")
                                where e.Attribute("datatype").Value == "forecast" && e.Attribute("from").Value == e.Attribute("to").Value
                                select e;
                foreach (var forecast in forecasts)
                {
                    ForecastData f = new ForecastData();
                    f.Datum = DateTime.Parse(forecast.Attribute("from").Value);
                    f.TemperatureHigh = float.Parse(forecast.Descendants("temperature").First().Attribute("value").Value, CultureInfo.InvariantCulture);
                    // Only one temperature is read per instant, so low and high get the same
                    // value.
                    f.TemperatureLow = f.TemperatureHigh;
                    f.WindSpeed = float.Parse(forecast.Descendants("windSpeed").First().Attribute("mps").Value, CultureInfo.InvariantCulture);
                    f.WindDirection = float.Parse(forecast.Descendants("windDirection").First().Attribute("deg").Value, CultureInfo.InvariantCulture);
                    // The symbol comes from the first later sibling element that has a
                    // location/symbol child. Its number attribute is stored as text for the
                    // night-suffix step, and a missing symbol throws into the catch.
                    var el = forecast.XPathSelectElement("following-sibling::*/location/symbol");
                    var image = (string)el.Attribute("number");
                    f.Icon = image;
                    ret.Add(f);
                }
                // Runs inside the try, so a failure while fetching sun times or parsing an icon
                // still returns the list as built, with only the icons processed so far suffixed.
                GetSunRiseSet(ret, longitude, latitude);
            }
            catch
            {
            }
            return ret;
        }

        public IEnumerable<ForecastData> GetForecast(string city)
        {
            throw new NotSupportedException();
        }

        public System.Net.IWebProxy proxySettings { get; set; }

        /// <summary>
        /// One day's sunrise and sunset, tagged with the coordinates they were requested for.
        /// </summary>
        public class SunRiseData
        {
            public DateTime Rise { get; set; }
            public DateTime Set { get; set; }
            public float Longitude { get; set; }
            public float Latitude { get; set; }
        }

        /// <summary>
        /// Requests one date's sun times and returns true only when a sun element is found and both
        /// times parse. On any failure, or when the element is missing, both outputs are
        /// DateTime.MinValue and the result is false.
        /// </summary>
        public bool GetSunRiseSet(float longitude, float latitude, DateTime forDate, out DateTime sunRise, out DateTime sunSet)
        {
            WebClient client = new WebClient();
            if (proxySettings != null) client.Proxy = proxySettings;
            var apiUri = new Uri("http://api.yr.no");
            var sunriseUri = new Uri(apiUri, string.Format(CultureInfo.InvariantCulture, "weatherapi/sunrise/1.0/?lat={0};lon={1};date={2}", latitude, longitude, forDate.ToString("yyyy-MM-dd")));
            XDocument doc = null;
            try
            {
                using (StreamReader reader = new StreamReader(client.OpenRead(sunriseUri), Encoding.UTF8))
                {
                    doc = XDocument.Load(reader);
                    reader.Close();
                }
                var sun = doc.XPathSelectElement("astrodata/time/location/sun");
                if (sun != null)
                {
                    sunRise = DateTime.Parse((string)sun.Attribute("rise")); ;
                    sunSet = DateTime.Parse((string)sun.Attribute("set")); ;
                    return true;
                }
            }
            catch { }
            sunSet = sunRise = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Requests a date range in one call and returns one SunRiseData per sun element, each
        /// stamped with the requested coordinates. A failure part-way returns the entries parsed so
        /// far, and a failed request returns an empty list.
        /// </summary>
        public IEnumerable<SunRiseData> GetSunRiseSet(float longitude, float latitude, DateTime from, DateTime to)
        {
            var ret = new List<SunRiseData>();
            WebClient client = new WebClient();
            if (proxySettings != null) client.Proxy = proxySettings;
            var apiUri = new Uri("http://api.yr.no");
            var sunriseUri = new Uri(apiUri, string.Format(CultureInfo.InvariantCulture, "weatherapi/sunrise/1.0/?lat={0};lon={1};from={2};to={3}", latitude, longitude, from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd")));
            XDocument doc = null;
            try
            {
                using (StreamReader reader = new StreamReader(client.OpenRead(sunriseUri), Encoding.UTF8))
                {
                    doc = XDocument.Load(reader);
                    reader.Close();
                }
                var suns = doc.XPathSelectElements("astrodata/time/location/sun");
                foreach (var sun in suns)
                {
                    var s = new SunRiseData();
                    s.Longitude = longitude;
                    s.Latitude = latitude;
                    s.Rise = DateTime.Parse((string)sun.Attribute("rise"));
                    s.Set = DateTime.Parse((string)sun.Attribute("set"));
                    ret.Add(s);
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Fetches sun times for the dates from the first to the last forecast and marks night
        /// icons. Empty data makes First throw, and the exception reaches the caller's catch.
        /// </summary>
        private void GetSunRiseSet(IEnumerable<ForecastData> data, float longitude, float latitude)
        {
            DateTime fd = data.Select(f => f.Datum).First();
            DateTime ld = data.Select(f => f.Datum).Last();
            var s = GetSunRiseSet(longitude, latitude, fd, ld);
            foreach(var forecast in data)
            {
                // Matches on the calendar date of sunrise; a forecast whose day has no matching
                // entry keeps its icon unchanged.
                var sun = s.FirstOrDefault(s2 => s2.Rise.Date == forecast.Datum.Date );
                // Icons must be numeric text here; a non-number throws out of this method.
                int image = int.Parse(forecast.Icon);
                if(sun!=null)
                {
                    if(forecast.Datum<sun.Rise || forecast.Datum>sun.Set)
                    {
                        // This parses as (image < 9 && image != 4) || image == 20 || image == 21.
                        // So before sunrise or after sunset, icon "3" becomes "3n", while "4", "9"
                        // and "22" stay as they are.
                        if (image < 9 && image!=4 || image==20 || image==21) forecast.Icon += "n";
                    }
                }
            }
        }
    }
}
