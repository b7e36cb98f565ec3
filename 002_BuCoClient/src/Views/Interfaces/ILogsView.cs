/*
 * Contract for the logs window, which has two parts. Sensor logs are filtered by sensor, time
 * range and step. Application logs are filtered by category flags, time, and group or function. It
 * raises events when a log line is opened, and it can focus a sensor log entry or switch tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.Data;
using BuCo = ZalnoTo.DomainModel.BuCo;
using SensorLog = BuCoClient.Data.SensorLog;

namespace BuCoClient.Views.Interfaces {
    public interface ILogsView : IView, INotifyPropertyChanged {

        IEnumerable<Sensor> Sensors {get;set;}
        Sensor SelectedSensor {get;set;}
        DateTime SensorLogFrom {get;set;}
        DateTime SensorLogTo {get;set;}
        /// <summary>
        /// The step is a uint, so it can't be negative.
        /// </summary>
        uint SensorLogStep {get;set;}
        /// <summary>
        /// Marks that the log cache is being downloaded.
        /// </summary>
        bool IsDownloadingCache {get;set;}
        IEnumerable<SensorLogLine> SensorLog {get;set;}
        SensorLog SensorLogRow {get;set;}
        IEnumerable<AppLogLine> ApplicationLog {get;set;}

        bool ShowSystemLogs {get;set;}
        bool ShowErrorLogs {get;set;}
        bool ShowFunctionLogs {get;set;}
        bool ShowActuatorLogs {get;set;}
        /// <summary>
        /// Selects how FromTime and ToTime are applied to the application log.
        /// </summary>
        LogViewTimeFilterType TimeFilterType { get; set; }
        DateTime FromTime { get; set; }
        DateTime ToTime { get; set; }
        /// <summary>
        /// Sets whether filtering by SelectedGroup also takes in its nested groups.
        /// </summary>
        bool IsRecursiveGroupFilter { get; set; }
        BuCo BuCo {get;set;}
        Group SelectedGroup {get;set;}
        Function SelectedFunction {get;set;}
        /// <summary>
        /// The flag chooses whether the system tab is shown.
        /// </summary>
        void Show(IView owner, bool ShowSystemTab);
        void ShowDialog(IView owner);
        /// <summary>
        /// Returns the format string for a client log entry by ID and variant, and passes its
        /// parameters out through the list.
        /// </summary>
        string GetClientLogFormat(string id, string variant, out List<string> parameters);
        
        /// <summary>
        /// Raised when a log line is opened, with separate events for sensor lines and function
        /// lines.
        /// </summary>
        event EventHandler<LogLineEventArgs> ViewLogLineSensor;
        event EventHandler<LogLineEventArgs> ViewLogLineFunction;
        
        void FocusOnLine(SensorLogEntry log);
        void ShowSensorLogTab();
        void ShowSystemLogTab();
        event EventHandler Closed;
    }
}
