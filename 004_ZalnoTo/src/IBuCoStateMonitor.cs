/*
 * Declares a monitor for one controller. It holds separate update intervals for actuators,
 * commands, hardware, sensors, configuration and logs. It offers lookups for command, sensor,
 * actuator, group, remote and function states, and it raises events typed by the shared
 * BuCoStateMonitor delegates. Its threads are driven through StartThreads, PauseThreads,
 * ResumeThreads and StopThreads, and IsMonitoring reports their state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalnoTo.DomainModel;

namespace ZalnoTo
{
    public interface IBuCoStateMonitor
    {
        /// <summary>
        /// Each interval is its own TimeSpan, so each kind of update can be given its own rate.
        /// </summary>
        TimeSpan ActuatorsInterval { get; set; }
        TimeSpan CommandInterval { get; set; }
        TimeSpan HardwareInterval { get; set; }
        TimeSpan SensorInterval { get; set; }
        TimeSpan ConfigInterval { get; set; }
        TimeSpan LogInterval { get; set; }

        void AddCommandState(CommandState obj);
        CommandState GetCommandState(string id);
        IEnumerable<CommandState> GetExecuteCommandState(FunctionExecute execute);
        IEnumerable<CommandState> GetActuatorCommandState(Actuator actuator);
        IEnumerable<CommandState> GetGroupCommandState(Group group);
        IEnumerable<CommandState> GetRemoteCommandState(Remote remote);
        IEnumerable<CommandState> GetCommandStates();

        SensorStatus GetSensorStatus(string sensorID);

        ActuatorState GetActuatorState(string actuatorID);
        ActuatorState GetActuatorState(Actuator actuator);

        GroupStatus GetGroupStatus(Group group);
        GroupStatus GetGroupStatus(string groupID);

        RemoteStatus GetRemoteStatus(Remote remote);
        RemoteStatus GetRemoteStatus(string remoteID);

        FunctionStatus GetFunctionStatus(Function function);
        FunctionStatus GetFunctionStatus(string groupID, string functionID);

        void StartThreads();
        void PauseThreads();
        void ResumeThreads();
        void StopThreads(bool wait = false);

        bool IsMonitoring { get; }


        Log GetSynchedLogHistory(DateTime from, Action<Log> doneAction);
        /// <summary>
        /// Both overloads return a Log and take a doneAction callback. This one also passes a
        /// cookie by ref so the caller's value can be updated, whereas StartLogThreadFrom takes the
        /// cookie by value.
        /// </summary>
        Log GetSynchedLogHistory(DateTime from, ref ulong cookie, Action<Log> doneAction = null);
        void StartLogThreadFrom(DateTime from, ulong cookie, Action<Log> doneAction = null);

        event BuCoStateMonitorEvent CommitNumberChanged;
        event BuCoStateMonitorEvent ConfigModeStringChanged;
        event BuCoStateMonitorEvent CommandStatesUpdated;
        event BuCoStateMonitorEvent ActuatorsUpdated;
        event BuCoStateMonitorEvent SensorsUpdated;
        /// <summary>
        /// Unlike the plain monitor events, AppLogsReceived and the IPIO events carry data, not
        /// only the monitor and controller.
        /// </summary>
        event BuCoStateMonitorLogEvent AppLogsReceived;
        event BuCoStateMonitorIPIOEvent ControllersRestarted;
        event BuCoStateMonitorConnectionEvent ControllerConnectionStatusChanged;

        event BuCoStateMonitorIPIOEvent IPIOStatesUpdated;

        event BuCoStateMonitorInputEvent MajorAlarmInputStateChanged;
        event BuCoStateMonitorInputEvent MajorErrorStateChanged;

        event BuCoStateMonitorMaintenanceModeEvent MaintenanceModeUpdated;

        bool IsMajorAlarmActive { get; }

        IEnumerable<SystemAnomaly> Anomalies { get; }
        void ClearAnomalies();
    }
}
