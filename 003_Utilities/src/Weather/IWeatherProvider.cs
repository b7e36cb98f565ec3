/*
 * Forecast source looked up by city name or by coordinates, with a settable web proxy.
 */
using System.Collections.Generic;
using System.Net;

namespace Utilities.Weather
{
    public interface IWeatherProvider
    {
        IEnumerable<ForecastData> GetForecast(string city);
        IEnumerable<ForecastData> GetForecast(float longitude, float latitude);

        IWebProxy proxySettings { get; set; }
    }
}
