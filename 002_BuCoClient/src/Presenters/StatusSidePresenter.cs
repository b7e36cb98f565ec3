/*
 * Two background threads feed a status side view. One thread builds current weather conditions
 * from the configured sensors about every ten seconds, or sooner when forced. The other fetches a
 * forecast for the configured coordinates about every hour, or sooner when forced. A configuration
 * change signals both auto-reset events so each loop runs a pass promptly, and it also pushes the
 * monitor's anomaly list to the view. The weather thread writes the forecast field and the status
 * thread reads it through the filtering property, and a manual-reset event set in the finalizer
 * ends both loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BuCoClient.Presenters;
using BuCoClient.ViewModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Utilities.Weather;

namespace BuCoClient.Presenters
{
    public class StatusSidePresenter : PresenterBase<IStatusSideView>
    {
        private IEnumerable<SystemAnomaly> anomalies;
        private Thread StatusUpdateThread;
        private Thread WeatherUpdateThread;

        /// <summary>
        /// Each Set wakes at most one wait and then resets, so several Sets made before the loop
        /// waits again collapse into a single extra pass.
        /// </summary>
        private AutoResetEvent forceUpdateWeather = new AutoResetEvent(false);
        private AutoResetEvent forceUpdateStatus = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset, so once set it stays signalled for both threads; each loop polls it with
        /// WaitOne(0) at the top of every pass.
        /// </summary>
        private ManualResetEvent closeThreads = new ManualResetEvent(false);

        private IEnumerable<ForecastData> weatherForecasts;
        public IEnumerable<ForecastData> WeatherForecasts
        {
            get
            {
                // The filter runs lazily on each enumeration, so the current time is re-read every
                // time; it keeps the first six entries dated now or later, in the provider's
                // order.
                if (weatherForecasts != null)
                    return weatherForecasts.Where(f => f.Datum >= DateTime.Now).Take(6);

                return null;
            }
            set
            {
                weatherForecasts = value;
                // This setter runs on the weather thread, so the notification is raised from that
                // thread.
                Changed("WeatherForecasts");
            }
        }

        public StatusSidePresenter(IStatusSideView view)
            : base(view)
        {
            StatusUpdateThread = new Thread(StatusUpdate);
            StatusUpdateThread.Name = "StatusUpdateThread";
            // Background threads do not keep the process alive when the application exits.
            StatusUpdateThread.IsBackground = true;

            WeatherUpdateThread = new Thread(WeatherUpdate);
            WeatherUpdateThread.Name = "WeatherUpdateThread";
            WeatherUpdateThread.IsBackground = true;

            // Both loops start before any configuration is set, which is why each of them checks
            // Configuration for null before using it.
            StatusUpdateThread.Start();
            WeatherUpdateThread.Start();
        }

        ~StatusSidePresenter()
        {
            closeThreads.Set();
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            // Wakes both loops so the new configuration shows at once rather than after the
            // ten-second or one-hour wait.
            forceUpdateStatus.Set();
            forceUpdateWeather.Set();
            // Every link in the chain is null-checked; if any link is missing, the view's anomaly
            // list is cleared.
            if (conf != null && conf.BuCo != null && conf.BuCo.Monitor != null)
            {
                anomalies = conf.BuCo.Monitor.Anomalies;
                View.SystemAnomalies = this.anomalies;
            }
            else
            {
                anomalies = null;
                View.SystemAnomalies = null;
            }
        }
        private SensorStatus MaxTemp(bool isOutside)
        {
            // Only used temperature sensors that have a status are kept, and isOutside picks the
            // outside or inside sensor box; when none match the method returns null.
            IEnumerable<Sensor> sensors = Configuration.Controller.RunningConfig.Sensors
                .Where(s => s.Status != null && s.Use && s.Type == SensorType.Temp && s.Hardware.IsOutsideSensorBox == isOutside)
                .ToList();
            if (sensors.Count() > 0)
                return sensors.Max(s => s.Status);
            else return null;
        }

        private SensorStatus MaxWindSpeed()
        {
            IEnumerable<Sensor> sensors = Configuration.Controller.RunningConfig.Sensors
                .Where(s => s.Status != null && s.Use && s.Type == SensorType.WindSpeed)
                .ToList();

            if (sensors.Count() > 0)
                return sensors.Max(s => s.Status);
            else return null;
        }

        private int? WindDir()
        {
            // Not materialised into a list, so the filter is re-run by Count and again by the
            // Where below.
            IEnumerable<Sensor> sensors = Configuration.Controller.RunningConfig.Sensors
                .Where(s => s.Status != null && s.Use && s.Type == SensorType.WindDir);

            if (sensors.Count() > 0)
            {
                // Sensors without a value are dropped and the largest direction wins; for example,
                // readings 90 and 270 give 270.
                var statuses = sensors.Where(s => s.Status.Value.HasValue).ToList();
                if (statuses != null && statuses.Count() > 0)
                    return statuses.Max(s => s.Status.Value.Value);
            }
            return null;
        }

        private bool? Percipitation()
        {
            IEnumerable<Sensor> sensors = Configuration.Controller.RunningConfig.Sensors
                .Where(s => s.Status != null && s.Use && s.Type == SensorType.Rain);
            if (sensors.Count() > 0)
            {
                // Any rain sensor reading 1 gives true; for example, readings 0 and 1 give true,
                // and all 0 gives false; with no rain sensors at all the method returns null.
                return sensors.Any(s => s.Status.Value == 1);
            }
            return null;
        }

        private SensorStatus SolarRadiation()
        {
            IEnumerable<Sensor> sensors = Configuration.Controller.RunningConfig.Sensors
                .Where(s => s.Status != null && s.Use && s.Type == SensorType.Sun)
                .ToList();

            if (sensors.Count() > 0)
                return sensors.Max(s => s.Status);
            else return null;
        }

        private void StatusUpdate(object obj)
        {
            while (!closeThreads.WaitOne(0))
            {
                // The result is ignored, so both a timeout and a forced signal lead to a refresh.
                forceUpdateStatus.WaitOne(10000);
                if (Configuration != null && Configuration.IsLoaded && !Configuration.IsLocal)
                {
                    Conditions conditions = new Conditions();
                    conditions.OutsideTemp = MaxTemp(true);
                    conditions.InsideTemp= MaxTemp(false);
                    conditions.WindSpeed= MaxWindSpeed();
                    conditions.WindDirection= WindDir();
                    conditions.Percipitation= Percipitation();
                    conditions.SolarRadiation = SolarRadiation();
                    View.WeatherConditions = conditions;

                    // Reads the filtering property, so past forecasts drop out on each ten-second
                    // pass even without a new fetch.
                    View.WeatherForecasts = WeatherForecasts;
                }
                else
                {
                    View.WeatherConditions = null;
                    View.WeatherForecasts = null;
                }
            }
        }

        private void WeatherUpdate(object obj)
        {
            while (!closeThreads.WaitOne(0))
            {
                if (Configuration != null && Configuration.IsLoaded && !Configuration.IsLocal)
                {
                    // Get weather from YR.NO
                    IWeatherProvider yr = new YR_NO();
                    // A new provider is made on each pass, and the fetch blocks only this thread.
                    WeatherForecasts = yr.GetForecast(Configuration.Longitude, Configuration.Latitude);
                    
                }
                // Waits up to 3,600,000 ms (one hour); including closeThreads lets shutdown end
                // the wait without waiting out the hour.
                WaitHandle.WaitAny(new WaitHandle[] { forceUpdateWeather, closeThreads }, 60 * 60 * 1000);
            }
        }

    }
}
