/*
 * Contract for the status side panel. It shows the current weather, the forecasts and the system
 * anomalies, and raises WeatherInfoClicked when the weather info is clicked.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using BuCoClient.ViewModel;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Utilities.Weather;

namespace BuCoClient.Views.Interfaces {
    public interface IStatusSideView : IView {

        Conditions WeatherConditions { get; set; }
        IEnumerable<ForecastData> WeatherForecasts { get; set; }
        IEnumerable<SystemAnomaly> SystemAnomalies { get; set; }

        event StatusSideViewInfoAction WeatherInfoClicked;
    }
}
