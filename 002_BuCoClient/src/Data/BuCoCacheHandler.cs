/*
 * Keeps a local SQLite copy of each controller's app log lines and sensor log lines, reached
 * through an entity context, and raises events when new lines are stored. Assigning Configuration
 * detaches handlers from the old monitor, derives a controller key and config hash, and starts a
 * background thread. After a 10 second delay that thread pulls the app log history and the sensor
 * log history in windows, saves them, then subscribes to live app log and sensor updates. Each
 * thread that touches the cache gets its own context and BuCo row through ThreadLocal, while
 * dbLock serializes queries and saves. downloadActive holds live app log lines back until the
 * download's sensor part has saved, and an abort event per download lets a newer configuration
 * stop the older thread at its checkpoints.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using I18n;
using Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace BuCoClient.Data
{
    public class BuCoCacheHandler : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Stored in each new BuCo row and compared by CheckDataBase with the first stored row; a
        /// cache written with another value fails the check and is deleted at construction.
        /// </summary>
        private const short SUPPORTED_DB_VERSION = 2;
        /// <summary>
        /// The most recently started download thread; StopDownloadCacheDataAsync looks only at this
        /// one.
        /// </summary>
        private Thread asyncDownloadThread;
        private bool isDownloadingCache = false;
        /// <summary>
        /// One entity context per thread, created on first use by cacheDB, so entities loaded on
        /// the download thread are tracked and saved by that thread's context only.
        /// </summary>
        private ThreadLocal<BuCoCacheEntities> _cacheDB = new ThreadLocal<BuCoCacheEntities>();
        /// <summary>
        /// Abort signal of the current download; DownloadCacheDataAsync replaces it with a fresh
        /// event each time.
        /// </summary>
        private ManualResetEvent abortThread = new ManualResetEvent(false);
        /// <summary>
        /// Starts signalled. AddNewLines and the sensor save wait on it, and DownloadCacheData
        /// resets it after the history lines so that live app log lines block until the sensor
        /// download has saved.
        /// </summary>
        private ManualResetEvent downloadActive = new ManualResetEvent(true);
        /// <summary>
        /// Shared lock that serializes context queries and SaveChanges calls across threads.
        /// </summary>
        public object dbLock = new Object();
        /// <summary>
        /// Per-thread cached BuCo row for the current bucoID, filled by the BuCo property.
        /// </summary>
        private ThreadLocal<BuCo> buco = new ThreadLocal<BuCo>();
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BuCoCacheHandler));
        /// <summary>
        /// Written onto every AppLog row; when the newest row carries another hash, LastAppLogRow
        /// starts a new AppLog.
        /// </summary>
        private int currentConfigurationHash;
        /// <summary>
        /// Key of the connected controller as built by GetBuCoID; queries filter on it and monitor
        /// events from any other controller are ignored.
        /// </summary>
        private string bucoID;
        private ZalnoTo.DomainModel.Configuration configuration;


        /// <summary>
        /// Raised by AddNewLines after the lines are saved, on the thread that delivered them.
        /// </summary>
        public event Action<BuCoCacheHandler, IEnumerable<AppLogLine>> NewAppLogLines;

        /// <summary>
        /// Raised by Monitor_SensorsUpdated after each update, with the minute rows finished in
        /// that update.
        /// </summary>
        public event Action<BuCoCacheHandler, IEnumerable<SensorLogLine>> NewSensorLogLines;


        public int CurrentConfigurationHash
        {
            get { return currentConfigurationHash; }
        }

        public ZalnoTo.DomainModel.Configuration Configuration
        {
            get { return configuration; }
            // The order matters: handlers are detached from the old monitor before the field
            // changes, and OnConfigurationChanged then reads the new value to start a download.
            set
            {
                OnConfigurationChanging();
                configuration = value;
                OnConfigurationChanged();
            }
        }

        public bool IsDownloadingCache
        {
            get
            {
                return isDownloadingCache;
            }
            // Raises PropertyChanged on whichever thread sets it, which is the download thread.
            private set
            {
                isDownloadingCache = value;
                Changed("IsDownloadingCache");
            }
        }

        /// <summary>
        /// Returns the context of the calling thread, creating it on that thread's first access.
        /// </summary>
        private BuCoCacheEntities cacheDB
        {
            get
            {
                if (!_cacheDB.IsValueCreated)
                    _cacheDB.Value = new BuCoCacheEntities();
                return _cacheDB.Value;
            }
        }

        /// <summary>
        /// Batches handed to Monitor_AppLogsReceived with queue set; they are stored ahead of the
        /// next unqueued batch. Guarded by locking the queue itself.
        /// </summary>
        private Queue<IEnumerable<LogLine>> queuedLines = new Queue<IEnumerable<LogLine>>();

        /// <summary>
        /// Runs on the constructing thread and so creates that thread's context. A cache that fails
        /// CheckDataBase is deleted and rebuilt empty; any exception is only logged, and the
        /// handler is still constructed.
        /// </summary>
        public BuCoCacheHandler()
        {
            try
            {
                if (!CheckDataBase())
                    DbUtils.Delete(cacheDB.Database);

                DbUtils.CreateIfNotExists(cacheDB.Database);
                cacheDB.SaveChanges();
            }
            catch { log.Error("Failed to create cache log/sensor database"); }
        }

        /// <summary>
        /// Returns true only if all of these hold: the file is SQLite 3, it matches the model, it
        /// is under 40 MB, and the first BuCo row has SUPPORTED_DB_VERSION. Any exception counts as
        /// false, which makes the constructor delete the whole cache file.
        /// </summary>
        private bool CheckDataBase()
        {
            if (cacheDB != null)
                try
                {
                    string path = DbUtils.ExpandDatabasePath(cacheDB.Database.Connection.ConnectionString);
                    if (DbUtils.DetermineVersion(path) == DbUtils.SQLCEVersion.SQLite3 && cacheDB.Database.CompatibleWithModel(false))
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(path);
                        if (file.Length < (40 << 20) /* 40 MB */)
                        {
                            BuCo buco = cacheDB.BuCoes.FirstOrDefault();
                            if (buco != null && buco.DBVersion == SUPPORTED_DB_VERSION)
                                return true;
                        }
                    }
                }
                catch { }
            return false;
        }

        public IEnumerable<SensorLogLine> GetSensorLogEntries(string sensorID)
        {
            // Deferred query: it runs against the context of the thread that enumerates it, using
            // bucoID as it is at that moment.
            var res = from sl in cacheDB.SensorLogLines
                      where sl.SensorLog.BuCoID == bucoID && sl.SensorLog.SensorID == sensorID
                      select sl;
            return res;
        }

        public SensorLog GetCurrentBuCoSensorLogRow(string sensorID)
        {
            // Uses the calling thread's BuCo row, which the BuCo property creates and adds,
            // unsaved, if none exists; returns null when the sensor has no log row yet.
            return BuCo.SensorLogs.FirstOrDefault(sl => sl.SensorID == sensorID);
        }

        public IEnumerable<AppLogLine> GetAppLogEntries()
        {
            return from sl in cacheDB.AppLogLines
                   where sl.AppLog.BuCoID == bucoID
                   select sl;
        }

        public IEnumerable<AppLogLine> GetAppLogEntries(DateTime from, DateTime to)
        {
            // The lock covers only building the query; the rows are read later, when the caller
            // enumerates it, newest first.
            lock (dbLock)
                return from al in cacheDB.AppLogLines
                       where al.AppLog.BuCoID == bucoID && al.Time >= @from && al.Time <= to
                       orderby al.Time descending
                       select al;
        }

        private void OnConfigurationChanged()
        {
            // With no configuration or no monitor, the running download is only signalled to stop,
            // and bucoID keeps its old value.
            if (Configuration != null && Configuration.Controller.Monitor != null)
            {
                bucoID = GetBuCoID(Configuration.Controller);
                // A null key, for a local controller or one disconnected on port 0, starts no
                // download.
                if (bucoID != null)
                {
                    currentConfigurationHash = ZalnoTo.DomainModel.Configuration.GetConfigurationHash(Configuration);
                    DownloadCacheDataAsync();
                }
            }
            else
                StopDownloadCacheDataAsync(false);
        }

        /// <summary>
        /// The handlers are detached from the old monitor before the configuration is replaced;
        /// the next download attaches them again.
        /// </summary>
        private void OnConfigurationChanging()
        {
            if (Configuration != null && Configuration.Controller != null && Configuration.Controller.Monitor != null)
            {
                Configuration.Controller.Monitor.SensorsUpdated -= Monitor_SensorsUpdated;
                Configuration.Controller.Monitor.AppLogsReceived -= Monitor_AppLogsReceived;
            }
        }

        private void DownloadCacheDataAsync()
        {
            // Signals the previous thread without waiting for it; that thread stops at its next
            // abort check.
            StopDownloadCacheDataAsync(false);
            // Each download has an abort event of its own: the old thread, still running, keeps
            // the one just set, and the new one starts unsignalled.
            var abort = abortThread = new ManualResetEvent(false);
            asyncDownloadThread = new Thread(() => DownloadCacheData(abort));
            asyncDownloadThread.Name = "CacheDataDownload";
            asyncDownloadThread.IsBackground = true;
            asyncDownloadThread.Start();
        }

        /// <summary>
        /// Signals only a thread that is still alive; with waitForTread2End it also blocks until
        /// that thread ends. Callers in this class pass false.
        /// </summary>
        private void StopDownloadCacheDataAsync(bool waitForTread2End)
        {
            if (asyncDownloadThread != null && asyncDownloadThread.IsAlive)
            {
                abortThread.Set();
                if (waitForTread2End)
                {
                    asyncDownloadThread.Join();
                }
            }
        }

        private void DownloadCacheData(ManualResetEvent abort)
        {
            try
            {
                // WaitOne returns true if abort is set within 10 seconds, so a configuration
                // change during that delay ends this thread before any work.
                if (abort.WaitOne(10000))
                    return;

                if (bucoID == null) // Configuration has been deselected while we were waiting
                    return;

                IsDownloadingCache = true;

                #region Download app log data (if any)
                AppLog lastLogRow = LastAppLogRow;
                // Resumes after the newest cached app log: its TimeTo and BuCoOffset become the
                // start time and cookie, with a fixed early fallback time and cookie 0 when that
                // row has neither.
                DateTime lastTime = (lastLogRow != null && lastLogRow.TimeTo.HasValue) ? lastLogRow.TimeTo.Value : new DateTime(1979, 3, 14);
                ulong cookie = (ulong)(lastLogRow != null ? lastLogRow.BuCoOffset : 0);

                if (configuration.Controller.Monitor != null)
                {   /* As some data may have been retrieved, try once first, then follow up 2 seconds later */
                    // cookie is passed by ref and comes back updated, so the stored lines and the
                    // later live log thread continue from the new value.
                    Log syncedLog = configuration.Controller.Monitor.GetSynchedLogHistory(lastTime, ref cookie);
                    if (syncedLog != null)
                    {
                        downloadActive.Set(); // Block "simultaneous" reception of new app log lines on another thread
                        Monitor_AppLogsReceived(Configuration.Controller.Monitor, Configuration.Controller, syncedLog.Lines, cookie);
                        // From here downloadActive stays unsignalled until the sensor data is
                        // saved or the thread exits, so live lines delivered after the
                        // subscription below wait in AddNewLines.
                        downloadActive.Reset();
                    }

                    if (abort.WaitOne(0))
                        return;

                    // Any new lines that are received will be handled by "Monitor_AppLogsReceived"

                    if (configuration.Controller.Monitor != null)
                    {
                        configuration.Controller.Monitor.AppLogsReceived += new BuCoStateMonitorLogEvent(Monitor_AppLogsReceived);
                        // The live log thread starts from the original lastTime but from the
                        // cookie returned by the history read.
                        configuration.Controller.Monitor.StartLogThreadFrom(lastTime, cookie);
                    }
                }
                #endregion

                /* Get sensor log data */
                IEnumerable<SensorLogStatus> sensorsStatus = Configuration.Controller.GetSensorLogInfo();

                if (sensorsStatus != null)
                    foreach (SensorLogStatus status in sensorsStatus)
                    {
                        List<SensorLogEntry> logRows = new List<SensorLogEntry>();

                        if (!status.Error && status.LogExists)
                        {
                            // Blocks while the static monitor pause event is unsignalled; the same
                            // wait runs before each window below.
                            BuCoStateMonitor.pause.WaitOne();

                            if (abort.WaitOne(0))
                                return;

                            Sensor sensor = Configuration.BuCo.Sensors.FirstOrDefault(st => st.ID == status.SensorID);
                            if (sensor != null && sensor.Use)
                            {
                                SensorLog sensorLogRow = GetSensorLog(sensor);
                                // A sensor with no cached data starts from the first value the
                                // controller reports.
                                if (sensorLogRow.LastTime == null)
                                    sensorLogRow.LastTime = status.FirstValue;

                                DateTime to = DateTime.MinValue;

                                do
                                { /* Don't ReadSensorLog 48000 sec. at a time! If log rows are missing in the middle they would not be readable */
                                    BuCoStateMonitor.pause.WaitOne();

                                    if (abort.WaitOne(0))
                                        return;

                                    // Each window spans at most 47999 seconds past LastTime and is
                                    // capped at LatestValue. Example: LastTime 00:00:00 gives to
                                    // 13:19:59, LastTime then moves to that time, and the next
                                    // window starts there.
                                    if (sensorLogRow.LastTime.HasValue)
                                        to = sensorLogRow.LastTime.Value.AddSeconds(47999);
                                    if (to > status.LatestValue)
                                        to = status.LatestValue;

                                    ZalnoTo.DomainModel.SensorLog log = configuration.Controller.ReadSensorLog(sensor, sensorLogRow.LastTime.Value, to);

                                    if (log == null) // Re-attempt luck later
                                    {
                                        Thread.Sleep(500);
                                        // continue jumps to the loop condition with LastTime
                                        // unchanged, so the same window is retried every 500 ms
                                        // for as long as LastTime is before LatestValue.
                                        continue;
                                    }

                                    foreach (SensorLogEntry entry in log.GetRange(sensorLogRow.LastTime.Value, to))
                                    {
                                        // An entry past the window end moves to forward, so
                                        // LastTime then skips to the latest entry read.
                                        if (entry.DateTime > to)
                                            to = entry.DateTime;

                                        logRows.Add(entry);
                                    }

                                    if (sensorLogRow.LastTime == null || to > sensorLogRow.LastTime.Value) // Something is wrong if the second expr. is false
                                        sensorLogRow.LastTime = to;
                                } while (sensorLogRow.LastTime < status.LatestValue);

                                // Consecutive windows meet at the same time, so one timestamp may
                                // be read twice. Distinct by timestamp and the Any check against
                                // stored lines keep one row per time, and rows lacking any of the
                                // three unit values are dropped.
                                foreach (SensorLogEntry e in logRows.Distinct(new SensorLogEntry.SensorLogEntryComparerByTimestamp()))
                                {
                                    if (!sensorLogRow.SensorLogLines.Any(sll => sll.SensorLog == sensorLogRow && sll.Time == e.DateTime))
                                    {
                                        SensorLogLine newlogRow = new SensorLogLine(e, sensorLogRow);

                                        if (newlogRow.AverageUnitValue != null && newlogRow.MaxUnitValue != null && newlogRow.MinUnitValue != null)
                                            sensorLogRow.SensorLogLines.Add(newlogRow);
                                    }
                                }
                            }
                        }
                    }

                // All sensor rows of this download are saved in one SaveChanges under the shared
                // lock.
                lock (dbLock)
                    cacheDB.SaveChanges();
                downloadActive.Set(); // Enable reception new app log lines (on yet another thread)

                if (abort.WaitOne(0))
                    return;

                /* Board 1.10 fix with strict daily log */
                if (Configuration.Controller.Monitor != null)
                    Configuration.Controller.Monitor.SensorsUpdated += new BuCoStateMonitorEvent(Monitor_SensorsUpdated);
                /* end fix */
            }
            catch (Exception e)
            {
                log.Error("Failed to cache log/sensor data", e);
                // Dispatcher.Invoke runs the warning box on the UI thread and waits for it, so
                // this thread stays here until the user closes the box.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(App.Current.MainWindow, Properties.Resources.strCacheDownloadFailed, Properties.Resources.strWarningTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
            finally
            {
                // This runs on every exit, including early returns and failures, which would
                // otherwise leave live app log lines waiting on downloadActive for good.
                // PropertyChanged is raised on the download thread.
                IsDownloadingCache = false;
                downloadActive.Set();
            }
        }

        /// <summary>
        /// Looks up the BuCo row for bucoID once per thread, or creates one with the supported
        /// version and adds it to that thread's context without saving.
        /// </summary>
        private BuCo BuCo
        {
            get
            {
                if (!buco.IsValueCreated || buco.Value == null)
                    lock (dbLock)
                    {
                        buco.Value = cacheDB.BuCoes.FirstOrDefault(b => b.BuCoID == bucoID);
                        if (buco.Value == null)
                        {
                            buco.Value = new BuCo { BuCoID = bucoID, FloorPlansVersion = 0, DBVersion = SUPPORTED_DB_VERSION };
                            cacheDB.BuCoes.Add(buco.Value);
                        }
                    }
                return buco.Value;
            }
        }

        private SensorLog GetSensorLog(Sensor sensor)
        {
            SensorLog sensorLogRow = null;
            // Only the lookup is locked; a missing row is created and attached to BuCo here and
            // saved by the caller's later SaveChanges.
            lock (dbLock)
                sensorLogRow = BuCo.SensorLogs.FirstOrDefault(sl => sl.SensorID == sensor.ID);
            if (sensorLogRow == null)
            {
                sensorLogRow = new SensorLog();
                sensorLogRow.BuCo = BuCo;
                sensorLogRow.SensorID = sensor.ID;
                sensorLogRow.SensorType = (int)sensor.Type;
                BuCo.SensorLogs.Add(sensorLogRow);
            }
            return sensorLogRow;
        }

        /*
         * Name is a bit misleading, BuCo serial/controller id
         */
        private string GetBuCoID(IBuCoController controller)
        {
            // Returns null for no controller, a local one, or one that is disconnected with port
            // 0; otherwise the running config's MAC address, a colon and the port.
            if (controller == null || controller.Local || (!controller.Connected && controller.Port == 0))
                return null;
            return string.Format("{0}:{1}", controller.RunningConfig.MACAddress, controller.Port);
        }

        private void AddSensorLogEntry(SensorLogEntry entry, SensorLog log)
        {
            // Entries with no average, minimum or maximum are skipped; a failure while building or
            // adding the line is ignored.
            if (entry.Average == null && entry.Min == null && entry.Max == null)
                return;

            lock (dbLock)
            {
                try
                {
                    SensorLogLine add = new SensorLogLine(entry, log);
                    log.SensorLogLines.Add(add);
                }
                catch { }
            }
        }

        /// <summary>
        /// Equality and hash use only Time, so lines of different sensors with the same time count
        /// as equal.
        /// </summary>
        class SensorLogLineEQComparerByDate : EqualityComparer<SensorLogLine>
        {
            public override bool Equals(SensorLogLine x, SensorLogLine y)
            {
                return x.Time.Equals(y.Time);
            }

            public override int GetHashCode(SensorLogLine obj)
            {
                return obj.Time.GetHashCode();
            }
        }

        private AppLog LastAppLogRow
        {
            get
            {
                if (bucoID == null)
                    return null;

                // Ordered by AppLogID descending, so the first element is the newest row; only
                // that read runs under dbLock.
                IEnumerable<AppLog> reverseList = BuCo.AppLogs.OrderByDescending(s => s.AppLogID);
                AppLog lastLog;
                lock (dbLock)
                    lastLog = reverseList.FirstOrDefault();

                if (lastLog == null)
                {   /* Create new log if none exist */
                    // With no log yet, a first AppLog at offset 0 with the current hash is created
                    // and saved at once.
                    AppLog log = new AppLog();
                    log.BuCo = BuCo;
                    log.BuCoOffset = 0;
                    log.BuCoConfigHash = currentConfigurationHash;
                    BuCo.AppLogs.Add(log);
                    lastLog = log;
                    cacheDB.SaveChanges();
                }
                else if (lastLog.BuCoConfigHash != currentConfigurationHash) // === Configuration re-flashed
                {   /* If configuration has changed, create a new log that continues with the buConfigTimestamp from the latest log in list */
                    // The new row starts where the previous one ended: same offset, and TimeFrom
                    // and TimeTo both set to its TimeTo.
                    AppLog log = new AppLog();
                    log.BuCo = BuCo;
                    log.BuCoOffset = lastLog.BuCoOffset;
                    log.BuCoConfigHash = currentConfigurationHash;
                    log.TimeTo = log.TimeFrom = lastLog.TimeTo;
                    BuCo.AppLogs.Add(log);
                    lastLog = log;
                    cacheDB.SaveChanges();
                }
                else
                {
                    if (lastLog.BuCoOffset <= 0 || lastLog.TimeTo == null) // Occasionally, BuCoOffset is not properly assigned to Mutexer log...
                    {
                        // The list includes lastLog itself, which cannot pass the test here, so
                        // the first older row with a positive offset and a TimeTo supplies both
                        // values.
                        foreach (AppLog log in reverseList)
                            if (log.BuCoOffset > 0 && log.TimeTo != null)
                            {   /* ...and if there is an earlier log with a valid offset value, use it... */
                                lastLog.BuCoOffset = log.BuCoOffset;
                                lastLog.TimeTo = log.TimeTo;
                                break;
                            }

                        if (lastLog.TimeTo == null)
                            try { lastLog.TimeTo = lastLog.AppLogLines.Max(r => r.Time); } /* ...and if that does not help use the max log line timestamp value. */
                            catch { }

                        // TimeFrom falls back to TimeTo, so the row gets a start time whenever an
                        // end time was found.
                        if (lastLog.TimeFrom == null)
                            if (lastLog.TimeTo != null)
                                lastLog.TimeFrom = lastLog.TimeTo;
                    }
                }
                return lastLog;
            }
        }

        private void Monitor_AppLogsReceived(ZalnoTo.IBuCoStateMonitor monitor, ZalnoTo.IBuCoController controller, IEnumerable<ZalnoTo.DomainModel.LogLine> lines, ulong appLogCookie, bool queue = false)
        {
            try
            {
                // Monitor events for a controller other than the cached one are ignored.
                if (bucoID != GetBuCoID(controller))
                    return;

                // With queue set the lines are only stored; otherwise queued batches are written
                // first in arrival order, then this one, all with the same cookie.
                lock (queuedLines)
                    if (queue)
                        queuedLines.Enqueue(lines);
                    else
                    {
                        while (queuedLines.Count > 0)
                            AddNewLines(queuedLines.Dequeue(), appLogCookie);

                        AddNewLines(lines, appLogCookie);
                    }
            }
            catch { log.Error("Failed to add new lines to ClientCache"); }
        }

        private void AddNewLines(IEnumerable<LogLine> lines, ulong cookie)
        {
            List<AppLogLine> raiseEventList = new List<AppLogLine>();
            // Blocks while DownloadCacheData has downloadActive reset, before taking dbLock.
            downloadActive.WaitOne(); // Wait for sensor log data to be downloaded first
            lock (dbLock)
            {
                AppLog lastLog = LastAppLogRow;
                int j = 0;

                // A non-zero cookie is recorded as the current log's offset, so the next download
                // resumes from it.
                if (cookie != 0)
                    lastLog.BuCoOffset = (long)cookie;

                foreach (LogLine line in lines)
                {
                    // A NEW_LOG line opens a new AppLog at the cookie offset and the line's time;
                    // that line and all later ones in the batch are attached to it.
                    if (line.ID == "NEW_LOG")
                    {   /* New BuCo log, create (and save) new AppLog entry */
                        AppLog newLog = new AppLog();
                        newLog.BuCoID = bucoID;
                        newLog.BuCoOffset = (long)cookie;
                        newLog.TimeFrom = line.Time;
                        newLog.TimeTo = line.Time;
                        newLog.BuCoConfigHash = currentConfigurationHash;
                        cacheDB.AppLogs.Add(newLog);
                        line.Log.LogID = newLog.AppLogID;

                        lastLog = newLog;
                    }

                    line.UpdateClientParameters();

                    AppLogLine entry = new AppLogLine();
                    // We need to keep both the navigation proerty and the primary key set during
                    // batch adding below. Since SaveChanges (which assigns properties on newLog)
                    // will not be called until the end.
                    entry.AppLog = lastLog;
                    entry.AppLogID = lastLog.AppLogID;
                    entry.ID = line.ID;
                    entry.Parameters = line.ParameterString;
                    entry.Time = line.Time;
                    entry.TrackID = (int)line.TrackID;
                    raiseEventList.Add(entry);

                    // TimeTo only moves forward, so lines older than the current end leave the
                    // range unchanged.
                    if (lastLog.TimeTo == null || entry.Time > lastLog.TimeTo)
                        lastLog.TimeTo = entry.Time;

                    // Every 1000th line saves the entries gathered so far; for example, 2500 lines
                    // are saved as 1000, 1000, then 500 after the loop.
                    if (++j % 1000 == 0)
                    {   /* Do batch add to avoid cache distortion */
                        cacheDB.AppLogLines.AddRange(raiseEventList);
                        cacheDB.SaveChanges();
                        raiseEventList.Clear();
                    }
                }

                cacheDB.AppLogLines.AddRange(raiseEventList);
                cacheDB.SaveChanges();
            }

            // Raised after dbLock is released.
            if (NewAppLogLines != null)
                NewAppLogLines(this, raiseEventList);
        }

        private void Monitor_SensorsUpdated(ZalnoTo.IBuCoStateMonitor monitor, ZalnoTo.IBuCoController controller)
        {
            if (bucoID != GetBuCoID(controller))
                return;

            /* Ensure a log line is added at most once per minute + create averages for all readings during that minute */
            DateTime now = DateTime.Now;
            // Truncated to the minute, so 10:42:37 becomes 10:42:00; each sensor's accumulator is
            // keyed on this value.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

            List<SensorLogLine> raiseEventList = new List<SensorLogLine>();

            // The per-minute accumulator is kept between updates in the Current fields of each
            // sensor's SensorLog row.
            foreach (Sensor sensor in Configuration.BuCo.Sensors)
            {
                if (sensor.Use)
                {
                    SensorLog sensorLogRow = GetSensorLog(sensor);

                    if (sensorLogRow.CurrentErrors == null)
                        sensorLogRow.CurrentErrors = 0;

                    // The first update of a minute sets CurrentStart whatever the reading; an
                    // error or missing value counts as one error with zero samples.
                    if (sensorLogRow.CurrentStart == null)
                    {   /* First sensor log entry for this minute */
                        sensorLogRow.CurrentStart = now;

                        if (!sensor.Status.HasError && sensor.Status.Value != null)
                        {
                            sensorLogRow.CurrentAverage = (double)sensor.Status.Value.Value;
                            sensorLogRow.CurrentMax = (double)sensor.Status.Value.Value;
                            sensorLogRow.CurrentMin = (double)sensor.Status.Value.Value;
                            sensorLogRow.CurrentSamples = 1;
                        }
                        else
                        {
                            sensorLogRow.CurrentErrors = sensorLogRow.CurrentErrors + 1;
                            sensorLogRow.CurrentSamples = 0;
                        }
                    }
                    else
                    {   /* Second or later sensor log entry for this minute */
                        if (!sensor.Status.HasError && sensor.Status.Value != null)
                        {
                            if (sensorLogRow.CurrentAverage == null)
                            {
                                sensorLogRow.CurrentAverage = (double)sensor.Status.Value.Value;
                                sensorLogRow.CurrentMin = (double)sensor.Status.Value.Value;
                                sensorLogRow.CurrentMax = (double)sensor.Status.Value.Value;
                                sensorLogRow.CurrentSamples = 1;
                            }
                            else
                            {
                                if (sensorLogRow.CurrentMax < sensor.Status.Value)
                                    sensorLogRow.CurrentMax = (double)sensor.Status.Value.Value;
                                if (sensorLogRow.CurrentMin > sensor.Status.Value)
                                    sensorLogRow.CurrentMin = (double)sensor.Status.Value.Value;
                                /* Update average: S_n = S_n-1 + (X_n - S_n-1)/n */
                                sensorLogRow.CurrentAverage = (sensor.Status.Value.Value - sensorLogRow.CurrentAverage) / (sensorLogRow.CurrentSamples + 1) + sensorLogRow.CurrentAverage;
                                // Counted after the average, so the division above uses the new
                                // sample count n. Example: an average of 10 over 1 sample and a
                                // reading of 16 give (16 - 10) / 2 + 10 = 13 with 2 samples; a
                                // further 7 gives (7 - 13) / 3 + 13 = 11.
                                sensorLogRow.CurrentSamples = sensorLogRow.CurrentSamples + 1;
                            }

                        }
                        else
                            sensorLogRow.CurrentErrors = sensorLogRow.CurrentErrors + 1;
                    }

                    /* Add the current minute average value to db (and finish up) if it is time */
                    if (sensorLogRow.CurrentStart.Value.AddMinutes(1) <= now)
                    {
                        // The minute closes on the first update in a later minute, after that
                        // update's reading was added. It is written only with fewer errors than
                        // samples and an average, so 3 samples with 1 error are written and 2 with
                        // 2 are not. The accumulator is reset either way.
                        if (sensorLogRow.CurrentErrors < sensorLogRow.CurrentSamples && sensorLogRow.CurrentAverage != null) // No/missing log data will yield [null|0] for 1 min, ok...
                            if (!cacheDB.SensorLogLines.Any(sl => sl.SensorLogID == sensorLogRow.SensorLogID && sl.Time == sensorLogRow.CurrentStart))
                            {
                                // A line already stored for this sensor and start time is not
                                // added again. Average is rounded and Max and Min are truncated to
                                // int, so 12.6, 14.9 and 9.2 give 13, 14 and 9.
                                SensorLogLine logRow = new SensorLogLine();
                                logRow.SensorLog = sensorLogRow;
                                logRow.Time = sensorLogRow.CurrentStart.Value;
                                logRow.Average = (int)Math.Round(sensorLogRow.CurrentAverage.Value);
                                logRow.Max = (int)sensorLogRow.CurrentMax.Value;
                                logRow.Min = (int)sensorLogRow.CurrentMin.Value;
                                cacheDB.SensorLogLines.Add(logRow);
                                // LastTime advances, so a later download starts its sensor reads
                                // from this minute.
                                sensorLogRow.LastTime = logRow.Time;

                                try
                                {
                                    raiseEventList.Add(logRow);
                                }
                                catch (Exception e) { log.Debug("Failed to add sensor log row", e); }
                            }

                        /* Reset */
                        sensorLogRow.CurrentSamples = 0;
                        sensorLogRow.CurrentErrors = 0;
                        sensorLogRow.CurrentAverage = null;
                        sensorLogRow.CurrentStart = null;
                    }
                }
            }

            lock (dbLock)
            {
                try
                {
                    // Accumulator changes and new rows are saved here, after waiting on
                    // downloadActive and under dbLock.
                    downloadActive.WaitOne();// Wait for initial sensor log data to have downloaded (likely redundant...)
                    cacheDB.SaveChanges();
                }
                catch (Exception e) { log.Error("Failed to store sensor data", e); }
            }


            // Raised even when no minute was finished, with an empty list.
            if (NewSensorLogLines != null)
                NewSensorLogLines(this, raiseEventList);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }
}
