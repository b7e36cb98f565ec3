/*
 * A side panel that shows weather conditions, a forecast and the current system anomalies. A
 * presenter sets WeatherConditions, SystemAnomalies and WeatherForecasts. Those setters also raise
 * change notifications for the derived properties CurrentHighestSererity, ShowNoAnomaliesText and
 * WeatherForecast, which have no fields of their own and are recomputed on each read. A click on
 * the weather area opens a weather site.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Interfaces;
using BuCoClient.ViewModel;
using ZalnoTo.DomainModel;
using System.Diagnostics;
using Utilities.Weather;
using Utilities;
using System.Windows.Input;


namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for StatusSideView.xaml
    /// </summary>

    public partial class StatusSideView : ViewBase, IStatusSideView
    {
        private Conditions weatherConditions;
        private IEnumerable<SystemAnomaly> systemAnomalies;
        private IEnumerable<ForecastData> weatherForecasts;
        
        public StatusSideView()
        {
            InitializeComponent();

            // The icon legend starts collapsed.
            this.IconLegendExpander.IsExpanded = false;
        }
        
        /// <summary>
        /// Reports the most severe kind present, ranked Error, then Warning, then Information,
        /// then None. Null anomalies and an empty list both give None.
        /// </summary>
        public AnomalySeverity CurrentHighestSererity
        {
            get
            {
                if (this.SystemAnomalies == null)
                    return AnomalySeverity.None;
                
                // Duplicates are removed and the checks run in rank order. For example, Warning,
                // Information, Warning gives {Warning, Information}, so Warning is returned.
                IEnumerable<AnomalySeverity> severities = this.SystemAnomalies.Select(a => a.Severity).Distinct();
                
                if (severities.Any(a => a == AnomalySeverity.Error)) 
                    return AnomalySeverity.Error;

                if (severities.Any(a => a == AnomalySeverity.Warning)) 
                    return AnomalySeverity.Warning;

                if (severities.Any(a => a == AnomalySeverity.Information)) 
                    return AnomalySeverity.Information;

                return AnomalySeverity.None;
            }
        }


        public bool ShowNoAnomaliesText
        {
            // True when the anomalies are null or the list is empty, so the panel can show its
            // no-anomalies text.
            get { return this.SystemAnomalies == null || !this.SystemAnomalies.Any(); }
        }

        #region Events:
        public event StatusSideViewInfoAction WeatherInfoClicked;
        #endregion


        #region Implementation of IStatusSideView:

        public Conditions WeatherConditions
        {
            get
            {
                return weatherConditions;
            }
            set
            {
                weatherConditions = value;
                Changed("WeatherConditions");
            }
        }

        public IEnumerable<SystemAnomaly> SystemAnomalies
        {
            get
            {
                return systemAnomalies;
                
            }
            set
            {
                systemAnomalies = value;
                Changed("SystemAnomalies");
                // Both derived properties are computed from SystemAnomalies, so they are notified
                // here or their bindings would keep stale values.
                Changed("CurrentHighestSererity");
                Changed("ShowNoAnomaliesText");
            }
        }

        public ForecastData WeatherForecast
        {
            get
            {
                // The first forecast in the sequence is shown as the current one. The result is
                // null when the sequence is missing or empty.
                return weatherForecasts != null ? weatherForecasts.FirstOrDefault() : null;
            }
        }

        public IEnumerable<ForecastData> WeatherForecasts
        {
            get
            {
                return weatherForecasts;
            }
            set
            {
                weatherForecasts = value;
                Changed("WeatherForecasts");
                // WeatherForecast is computed from this sequence, so it is notified too.
                Changed("WeatherForecast");
            }
        }

        #endregion

        #region UI Actions Handlers:
        private void Weather_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The site address is handed to the shell through Process.Start.
            Process.Start("www.yr.no");
        }

        #endregion Actions
    }
}
