/*
 * Shows the application log and a per-sensor log in one window, and turns raw log lines into
 * readable text. Application lines come from the main cache and pass four filters (group, type,
 * time window, function) whose settings live on the view. Any filter change re-runs ApplyFilter,
 * which rebuilds the whole list. New lines pushed by the cache are filtered the same way and
 * inserted on the UI thread. Show must be called to fill the sensor list and do the first load.
 * Dispose, run when the view closes, removes every handler the constructor and Show attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using ZalnoTo.DomainModel;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using BuCoClient.Catalogs;
using BuCoClient.Data;
using I18n;
using AnimeoGUIControls;
using System.Windows;
using Unity;


namespace BuCoClient.Presenters
{
    public class LogsPresenter : PresenterBase<ILogsView>
    {
        /// <summary>
        /// Builds the display text for one line. Debug lines are never looked up in the catalog.
        /// Other lines use the catalog format and fill each named parameter in the order the
        /// catalog lists them. If no catalog entry exists, the result falls back to "ID
        /// Parameters".
        /// </summary>
        public static string GetClientMessage(AppLogLine line)
        {
            if (line.Type != LogLineType.Debug)
            {
                List<string> parameters;
                // parameters is only assigned when a format is found; on a miss it is null and is
                // not read.
                string format = GetClientLogFormat(line.ID, line.Variant, out parameters);
                if (format != null)
                {
                    Object[] pars = new Object[parameters.Count()];
                    for (int i = 0; i < pars.Length; i++) pars[i] = GetLogLineParameter(line, parameters[i]);
                    return String.Format(format, pars);
                }
                else return String.Format("{0} {1}", line.ID, line.Parameters);
            }
            else return String.Format("DEBUG \"{0}\" Params: {1}", line.ID, line.Parameters);
        }

        private static LogsCatalog logCatalog = new LogsCatalog();
        /// <summary>
        /// Looks the key up twice. The first try uses the upper-cased ID alone; only if that misses
        /// is "_" plus the upper-cased variant appended. For example, id "motor_stop" with variant
        /// "up" tries "MOTOR_STOP" first, then "MOTOR_STOP_UP". An empty or null variant makes the
        /// second lookup repeat the first.
        /// </summary>
        private static string GetClientLogFormat(string id, string variant, out List<string> parameters)
        {
            I18n.TextProperty textProperty;

            id = id.ToUpper();
            textProperty = logCatalog.Properties.FirstOrDefault(pr => pr.Key == id);
            if (textProperty != null)
            {
                parameters = textProperty.FormatParameters;
                return textProperty.Text;
            }

            if (!String.IsNullOrEmpty(variant))
                id += "_" + variant.ToUpper();

            textProperty = logCatalog.Properties.FirstOrDefault(pr => pr.Key == id);
            if (textProperty != null)
            {
                parameters = textProperty.FormatParameters;
                return textProperty.Text;
            }

            // The caller treats a null return as "no catalog entry" and does not touch parameters.
            parameters = null;
            return null;
        }

        /// <summary>
        /// Maps one catalog parameter name to text taken from the line. Missing names become
        /// "Unknown", missing numbers become "?", and unrecognised parameter names give an empty
        /// string.
        /// </summary>
        private static string GetLogLineParameter(AppLogLine line, string parameter)
        {
            string s = "";
            switch (parameter)
            {
                case "function_name":
                    s = line.FunctionFullName;
                    if (s == null) s = "Unknown";
                    break;
                case "actuator_name":
                    s = line.ActuatorName;
                    if (s == null) s = "Unknown";
                    break;
                case "group_name":
                    s = line.GroupName;
                    if (s == null) return "Unknown";
                    break;
                case "ipio_name":
                    s = line.IPIOName;
                    if (s == null) return "Unknown";
                    break;
                case "position":
                    // Int32.MinValue is the default passed to GetParam, so getting it back means
                    // "pos" was absent and the text becomes "?".
                    int pos = line.GetParam("pos", Int32.MinValue);
                    if (pos != Int32.MinValue) s = pos.ToString();
                    else s = "?";
                    break;
                case "angle":
                    int angle = line.GetParam("angle", Int32.MinValue);
                    if (angle != Int32.MinValue) s = angle.ToString();
                    else s = "?";
                    break;
                case "retry":
                    int retry = line.GetParam("retry", Int32.MinValue);
                    if (retry != Int32.MinValue) s = retry.ToString();
                    else s = "?";
                    break;
                case "sensor_name":
                    s = line.SensorName;
                    if (s == null) s = "Unknown";
                    break;
                case "sensorbox_name":
                    {
                        // Finds the sensorbox whose ID equals the line's "hardware_id" parameter.
                        // If that parameter is missing, the "[Unknown]" default is compared as an
                        // ID, which normally matches nothing and so yields "Unknown".
                        var hardware = line.Configuration.BuCo.Sensorboxes.FirstOrDefault(sb => sb.ID == line.GetParam("hardware_id", "[Unknown]"));
                        s = hardware != null ? hardware.Name : "Unknown";
                    }
                    break;
                case "remote_name":
                    s = line.RemoteName;
                    if (s == null) s = "Unknown";
                    break;
                case "sensor_status_from":
                    int from = line.GetParam("from_status", Int32.MinValue);
                    // The stored integer is cast to SensorErrorStatus, and its enum name is shown.
                    if (from != Int32.MinValue) s = ((SensorErrorStatus)from).ToString();
                    else s = "Unknown";
                    break;
                case "sensor_status_to":
                    int to = line.GetParam("to_status", Int32.MinValue);
                    if (to != Int32.MinValue) s = ((SensorErrorStatus)to).ToString();
                    else s = "Unknown";
                    break;

                default:
                    break;
            }

            return s;
        }

        /// <summary>
        /// Backs View.ApplicationLog. It stays null until the first ApplyFilter, and ApplyFilter
        /// replaces it rather than editing it.
        /// </summary>
        private ObservableCollection<AppLogLine> appLogLines;
        private ObservableCollection<SensorLogLine> sensorLogLines;
        /// <summary>
        /// Initialised here but not otherwise used in the code shown.
        /// </summary>
        private DateTime logsLoadedFrom = DateTime.MinValue;
        private DateTime logsLoadedTo = DateTime.MinValue;
        /// <summary>
        /// IDs of groups allowed by the group filter. An empty list means every group is allowed.
        /// </summary>
        private List<Group> filterAllowGroups = new List<Group>();
        private Configuration lastConfiguration;

        /// <summary>
        /// Default filters are today with every category shown. The constructor subscribes to both
        /// view and cache events; Dispose must remove each of them, or the cache would keep this
        /// presenter alive.
        /// </summary>
        public LogsPresenter(ILogsView view)
            : base(view)
        {
            View.FromTime = DateTime.Today;
            View.ToTime = DateTime.Today;
            View.TimeFilterType = LogViewTimeFilterType.Today;
            View.ShowSystemLogs = true;
            View.ShowErrorLogs = true;
            View.ShowFunctionLogs = true;
            View.ShowActuatorLogs = true;

            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
            View.ViewLogLineFunction += new EventHandler<LogLineEventArgs>(View_ViewLogLineFunction);
            View.ViewLogLineSensor += new EventHandler<LogLineEventArgs>(View_ViewLogLineSensor);
            App.MainPresenter.Cache.PropertyChanged += new PropertyChangedEventHandler(Cache_PropertyChanged);
            App.MainPresenter.Cache.NewSensorLogLines += new Action<BuCoCacheHandler, IEnumerable<SensorLogLine>>(Cache_NewSensorLogLines);
            App.MainPresenter.Cache.NewAppLogLines += new Action<BuCoCacheHandler, IEnumerable<AppLogLine>>(Cache_NewAppLogLines);

            View.IsDownloadingCache = App.MainPresenter.Cache.IsDownloadingCache;
        }

        /// <summary>
        /// Runs on the UI thread because the observable collection is bound to the view. Each line
        /// that passes the filters is inserted at index 0, matching the newest-first order
        /// ApplyFilter produces. Before the first load, a full rebuild is done instead.
        /// </summary>
        private void Cache_NewAppLogLines(BuCoCacheHandler cache, IEnumerable<AppLogLine> rows)
        {
            ((WindowBase)View).BeginDispatch(() =>
                {
                    if (appLogLines != null)
                    {
                        foreach (AppLogLine line in rows.Where(l => FilterByGroup(l) && FilterByType(l) && FilterByTime(l) && FilterByFunction(l)))
                            appLogLines.Insert(0, line);
                    }
                    else SetupAppLog();
                });
        }

        /// <summary>
        /// Only lines for the currently selected sensor are appended, at the end of the list. With
        /// no sensor selected, incoming lines are dropped.
        /// </summary>
        private void Cache_NewSensorLogLines(BuCoCacheHandler cache, IEnumerable<SensorLogLine> lines)
        {
            ((WindowBase)View).BeginDispatch(() =>
            {
                if (View.SelectedSensor == null) return;
                if (sensorLogLines == null) SetupSensorLog();

                foreach (SensorLogLine line in lines.Where(l => l.SensorLog.SensorID == View.SelectedSensor.ID))
                    sensorLogLines.Add(line);


            });
        }

        /// <summary>
        /// A new configuration invalidates both lists, so both are rebuilt. The download flag is
        /// simply mirrored to the view.
        /// </summary>
        private void Cache_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ((WindowBase)View).BeginDispatch(() =>
            {
                if (e.PropertyName == "Configuration")
                {
                    SetupAppLog();
                    SetupSensorLog();
                }
                else if (e.PropertyName == "IsDownloadingCache") View.IsDownloadingCache = App.MainPresenter.Cache.IsDownloadingCache;
            });
        }

        /// <summary>
        /// Reloads the full sensor log and current row from the cache for the selected sensor. With
        /// no selection, the view's sensor log is cleared.
        /// </summary>
        private void SetupSensorLog()
        {
            if (View.SelectedSensor != null)
            {
                sensorLogLines = new ObservableCollection<SensorLogLine>(App.MainPresenter.Cache.GetSensorLogEntries(View.SelectedSensor.ID));
                View.SensorLogRow = App.MainPresenter.Cache.GetCurrentBuCoSensorLogRow(View.SelectedSensor.ID);
            }
            else
            {
                sensorLogLines = null;
                View.SensorLog = null;
            }

            View.SensorLog = sensorLogLines;
        }

        /// <summary>
        /// Wraps the rebuild in the progress indicator because loading and filtering every cached
        /// entry can take time.
        /// </summary>
        private void SetupAppLog()
        {
            ProgressIndicator.ShowDuring((Window)View, delegate
            {
                ApplyFilter();
            });
        }

        /// <summary>
        /// Filters all cached entries, sorts them newest first, then removes duplicates using
        /// ApplogLineComparer. Distinct keeps the first copy in sequence order, so the newest
        /// duplicate survives. If anything throws, the exception is swallowed and the view keeps
        /// its previous list.
        /// </summary>
        private void ApplyFilter()
        {
            IEnumerable<BuCoClient.Data.AppLogLine> entries;

            try
            {
                entries = App.MainPresenter.Cache.GetAppLogEntries();
                appLogLines = new ObservableCollection<AppLogLine>(entries.Where(l => FilterByGroup(l) && FilterByType(l) && FilterByTime(l) && FilterByFunction(l)).OrderByDescending<BuCoClient.Data.AppLogLine, DateTime>((e) => { return e.Time; }).Distinct(new BuCoClient.Data.AppLogLine.ApplogLineComparer()));
                View.ApplicationLog = appLogLines;
            }
            catch { }
        }

        /// <summary>
        /// ErrorReset shares the error checkbox with Error. Debug lines are always hidden. Any type
        /// not listed is always shown.
        /// </summary>
        private bool FilterByType(AppLogLine line)
        {
            switch (line.Type)
            {
                case LogLineType.System: return View.ShowSystemLogs;
                case LogLineType.ErrorReset: return View.ShowErrorLogs;
                case LogLineType.Error: return View.ShowErrorLogs;
                case LogLineType.Function: return View.ShowFunctionLogs;
                case LogLineType.Actuator: return View.ShowActuatorLogs;
                case LogLineType.Debug: return false;

                default: return true;
            }
        }

        /// <summary>
        /// The time window is recomputed for each line, so relative windows move with DateTime.Now
        /// while the filter runs.
        /// </summary>
        private bool FilterByTime(AppLogLine line)
        {
            DateTime from;
            DateTime to;
            GetFromAndToTime(out from, out to);

            if (line.Time >= from && line.Time <= to) return true;

            return false;
        }

        /// <summary>
        /// When a group filter is active, lines with no group are excluded.
        /// </summary>
        private bool FilterByGroup(AppLogLine line)
        {
            if (filterAllowGroups.Count <= 0) return true;
            
            Group g = line.Group;
            if (g != null)
                return filterAllowGroups.Any(g2 => g2.ID == g.ID);
            
            return false;
        }

        /// <summary>
        /// When a function is selected, lines with no function are excluded. Matching compares the
        /// function objects themselves, not their IDs.
        /// </summary>
        private bool FilterByFunction(AppLogLine line)
        {
            if (View.SelectedFunction == null) return true;

            Function f = line.Function;
            if (f != null)
                return f == View.SelectedFunction;

            return false;
        }

        /// <summary>
        /// Adds the root and then every descendant, depth first. Selecting a parent group therefore
        /// also allows lines from all its subgroups.
        /// </summary>
        private void UpdateFilterAllowGroups(Group root)
        {
            if (root == null) return;
            
            filterAllowGroups.Add(root);
            foreach (Group g in root.ChildGroups)
                UpdateFilterAllowGroups(g);
        }

        /// <summary>
        /// Relative windows have no upper bound (DateTime.MaxValue), so lines arriving later still
        /// pass. For example, LastWeek at 10:00 on a Friday allows anything from 10:00 the previous
        /// Friday onward. Only SpecifyDates uses the view's From and To.
        /// </summary>
        private void GetFromAndToTime(out DateTime from, out DateTime to)
        {
            switch (View.TimeFilterType)
            {
                case LogViewTimeFilterType.LastHour:
                    from = DateTime.Now.AddHours(-1);
                    to = DateTime.MaxValue;
                    break;
                case LogViewTimeFilterType.Today:
                    from = DateTime.Today;
                    to = DateTime.MaxValue;
                    break;
                case LogViewTimeFilterType.Last24Hours:
                    from = DateTime.Now.AddDays(-1);
                    to = DateTime.MaxValue;
                    break;
                case LogViewTimeFilterType.LastWeek:
                    from = DateTime.Now.AddDays(-7);
                    to = DateTime.MaxValue;
                    break;
                case LogViewTimeFilterType.SpecifyDates:
                    from = View.FromTime;
                    to = View.ToTime;
                    break;
                default:
                    from = DateTime.Now.AddHours(-1);
                    to = DateTime.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// Shows the sensor log for a window of two hours either side of the clicked line. From is
        /// first moved to MinValue, so at no moment does From lie after the new To while the two
        /// values are being changed.
        /// </summary>
        private void View_ViewLogLineSensor(object sender, LogLineEventArgs e)
        {
            View.SensorLogFrom = DateTime.MinValue;
            View.SensorLogTo = e.Line.Time.AddHours(2);
            View.SensorLogFrom = e.Line.Time.AddHours(-2); ;
            View.SensorLogStep = 60;
            View.SelectedSensor = e.Sensor;
            View.ShowSensorLogTab();

            IEnumerable<SensorLogLine> lines = View.SensorLog;

        }

        /// <summary>
        /// Opens the function editor for the line's function inside its owner group. The dialog is
        /// owned by the main window, using this presenter's current configuration.
        /// </summary>
        private void View_ViewLogLineFunction(object sender, LogLineEventArgs e)
        {
            FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
            p.Configuration = Configuration;
            Group g = e.Function.OwnerGroup;
            p.ShowEditFunctionDialog(App.MainPresenter.View, g, e.Function); 
        }

        private void SetClientMessages(IEnumerable<LogLine> lines)
        {
        }

        /// <summary>
        /// Any change to a filter property clears and rebuilds the allowed-group list from the
        /// selected group, then refilters everything.
        /// </summary>
        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedSensor":
                    App.MainPresenter.ShowProgress(View, delegate
                    {
                        SetupSensorLog();
                    });
                    break;

                case "SelectedFunction":
                case "SelectedGroup":
                case "TimeFilterType":
                case "FromTime":
                case "ToTime":
                case "IsRecursiveGroupFilter":
                case "ShowSystemLogs":
                case "ShowErrorLogs":
                case "ShowFunctionLogs":
                case "ShowActuatorLogs":
                    ProgressIndicator.ShowDuring((Window)View, delegate
                    {
                        DateTime from;
                        DateTime to;
                        GetFromAndToTime(out from, out to);

                        filterAllowGroups.Clear();
                        UpdateFilterAllowGroups(View.SelectedGroup);

                        ApplyFilter();
                    });
                    break;
            }
        }

        /// <summary>
        /// Only sensors marked for use are listed, and the first one is preselected. The Closed
        /// handler attached here is removed again in Dispose.
        /// </summary>
        public void Show(IView owner, bool ShowSystemTab)
        {
            List<Sensor> sensors = Configuration.BuCo.Sensors.Where(s => s.Use).ToList();
            View.Sensors = sensors;
            View.SelectedSensor = sensors.FirstOrDefault();

            View.Closed += View_Closed;
            View.Show(owner, ShowSystemTab);

            SetupAppLog();
        }

        private void View_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// The configuration is kept in a field and read when the UI-thread action runs. If several
        /// changes queue up, each action applies the latest one.
        /// </summary>
        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);

            lastConfiguration = conf;
            ((WindowBase)View).BeginDispatch(() =>
                {
                    View.BuCo = lastConfiguration.BuCo;
                });
            
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            View.Closed -= new EventHandler(View_Closed);
            View.PropertyChanged -= new PropertyChangedEventHandler(View_PropertyChanged);
            View.ViewLogLineFunction -= new EventHandler<LogLineEventArgs>(View_ViewLogLineFunction);
            View.ViewLogLineSensor -= new EventHandler<LogLineEventArgs>(View_ViewLogLineSensor);
            App.MainPresenter.Cache.PropertyChanged -= new PropertyChangedEventHandler(Cache_PropertyChanged);
            App.MainPresenter.Cache.NewAppLogLines -= new Action<BuCoCacheHandler, IEnumerable<AppLogLine>>(Cache_NewAppLogLines);
            App.MainPresenter.Cache.NewSensorLogLines -= new Action<BuCoCacheHandler, IEnumerable<SensorLogLine>>(Cache_NewSensorLogLines);
        }
    }
}
