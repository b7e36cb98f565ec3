/*
 * Declares the enumerations and delegate signatures that the controller, socket and state-monitor
 * interfaces share. Discovery reports through BuCoControllerDiscoverEvent with a DiscoverProgress
 * stage and two counters. Configuration calls pick a database with ConfigDatabase and a table with
 * ConfigDatabaseList. The monitor's events are typed by the BuCoStateMonitor delegates, and each
 * of them passes the monitor and the controller it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ZalnoTo.DomainModel;

namespace ZalnoTo
{
    /// <summary>
    /// Progress enums used in BuCoController.Discover()
    /// </summary>
    public enum DiscoverProgress
    {
        DiscoverNotStarted,
        DiscoverIPIO,
        DiscoverHardware,
        DiscoverActuators,
        DiscoverSensors,
        DiscoverRemotes,
        DiscoverOptimizing,
        DiscoverCommit,
        DiscoverSuccess,
        DiscoverFailed,
        DiscoverAborted,
        DiscoverAborting
    };

    /// <summary>
    /// IBuCoController.Discover takes this as its progress callback, which receives the stage plus
    /// the step and ofstep counters.
    /// </summary>
    public delegate void BuCoControllerDiscoverEvent(IBuCoController sender, DiscoverProgress progress, int step, int ofstep);

    public enum BuCoSystemFunction { None, LocalControl }

    public enum DeviceType { Unknown, IO, SDN, BC4A, XP }

    public enum ConfigDatabase { Running, Commissioning, Temporary, Balance, Blocks }

    public enum ConfigDatabaseList
    {
        parameter,
        ipio,
        hardware,
        group,
        user,
        actuator,
        remote,
        sensor,
        user_remote,
        act_hardware,
        act_group
    }

    public delegate IBuCoSocket BuCoSocketConstructor(string host, int port);

    /// <summary>
    /// The explicit values tie meaning to sign: Found is 1, AlreadyExisted 0, NotFound -1 and Error
    /// -2, so a test of value &lt; 0 covers both failure cases.
    /// </summary>
    public enum DetectHardwareResult { Found = 1, AlreadyExisted = 0, NotFound = -1, Error = -2 }

    public enum ClientBlockType { Unknown, SecurityBlock, WizardBlock, ManualCommand }

    public delegate void BuCoStateMonitorEvent(IBuCoStateMonitor monitor, IBuCoController controller);
    /// <summary>
    /// queue defaults to false when a handler is invoked without it.
    /// </summary>
    public delegate void BuCoStateMonitorLogEvent(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<LogLine> lines, ulong offset, bool queue = false);
    public delegate void BuCoStateMonitorIPIOEvent(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios);
    public delegate void BuCoStateMonitorConnectionEvent(IBuCoStateMonitor monitor, IBuCoController controller, bool isConnected);
    public delegate void BuCoStateMonitorInputEvent(IBuCoStateMonitor monitor, IBuCoController controller, bool isActive);

    /// <summary>
    /// Must be kept synchronized with the BuCo
    /// </summary>
    public enum ClearDataType { sensor_logs, client_files, packages, logs, coredumps }

    public enum BuCoMaintenanceExitAction { None, Reboot, Restart, Reboot_BackupRestore, OpUnlocked }

    public delegate void BuCoStateMonitorMaintenanceModeEvent(IBuCoStateMonitor monitor, IBuCoController controller,
        bool mode, BuCoMaintenanceExitAction exitAction, string Message);
}
