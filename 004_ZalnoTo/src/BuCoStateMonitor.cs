/*
 * Keeps a live picture of one BuCoController by running background poll threads for hardware,
 * actuators, sensors, commands and configuration, plus a separate log thread. Each loop waits its
 * interval on the shared abort event, then blocks on the static pause event. It then asks the
 * controller to refresh, raises change events and re-checks one family of anomalies. Status
 * objects for actuators, sensors, groups, remotes and functions are created lazily per ID and
 * reused, while command states are indexed by ID, actuator, group, remote and execute line.
 * Anomalies live in an observable collection changed only through the WPF dispatcher, and stale
 * ones age out after anomalyTimeout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using ZalnoTo.DomainModel;
using Utilities;
using log4net;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo
{
    /// <summary>
    /// Call StartThreads to begin polling and StopThreads or Dispose to end it. StartLogThreadFrom
    /// starts the log loop on its own. The collection handler hooked up in the constructor keeps
    /// each actuator's ErrorCause in step with the anomaly list.
    /// </summary>
    public class BuCoStateMonitor : IDisposable, IBuCoStateMonitor
    {
        /// <summary>
        /// Raised from the config poll thread when the controller reports a non-null commit number
        /// that differs from the last one seen; lastCommitNumber starts at int.MinValue, so the
        /// first real value normally counts as a change.
        /// </summary>
        public event BuCoStateMonitorEvent CommitNumberChanged;
        /// <summary>
        /// Raised from the config poll thread whenever ConfigModeString differs from the previous
        /// pass; because lastConfigModeString starts null, the first pass raises it for any
        /// non-null string.
        /// </summary>
        public event BuCoStateMonitorEvent ConfigModeStringChanged;
        /// <summary>
        /// Raised from the command poll thread after each successful pass, once expired states are
        /// dropped and the status objects hold fresh command lists.
        /// </summary>
        public event BuCoStateMonitorEvent CommandStatesUpdated;
        /// <summary>
        /// Raised from the actuator poll thread after each successful UpdateActuatorsState, before
        /// actuator anomalies are checked.
        /// </summary>
        public event BuCoStateMonitorEvent ActuatorsUpdated;
        public event BuCoStateMonitorEvent SensorsUpdated;
        /// <summary>
        /// Raised on every config pass in which the controller reports maintenance mode on, not
        /// only when the mode changes.
        /// </summary>
        public event BuCoStateMonitorMaintenanceModeEvent MaintenanceModeUpdated;
        /// <summary>
        /// Carries real log lines from PollLogs with a final flag of false, and synthetic connect
        /// or disconnect lines from OnConnectionChanged with a flag of true.
        /// </summary>
        public event BuCoStateMonitorLogEvent AppLogsReceived;
        /// <summary>
        /// Receives the IPIO entries whose reboot or restart count rose since the previous config
        /// pass.
        /// </summary>
        public event BuCoStateMonitorIPIOEvent ControllersRestarted;
        public event BuCoStateMonitorIPIOEvent IPIOStatesUpdated;
        /// <summary>
        /// Raised by CheckConnection on the command poll thread, before the first wait and after
        /// each pass, when Connected differs from the last recorded value.
        /// </summary>
        public event BuCoStateMonitorConnectionEvent ControllerConnectionStatusChanged;
        /// <summary>
        /// These two events fire from the private setters of IsMajorAlarmActive and
        /// IsMajorErrorActive, on the command poll thread, only when the value flips.
        /// </summary>
        public event BuCoStateMonitorInputEvent MajorAlarmInputStateChanged;
        public event BuCoStateMonitorInputEvent MajorErrorStateChanged;

        /// <summary>
        /// Each interval is read through the lock on every loop iteration, so a new value takes
        /// effect at the next wait; StartThreads and AbortThreads hold the same lock on this.
        /// </summary>
        public TimeSpan HardwareInterval { get { lock( this ) { return hardwareInterval; } } set { lock( this ) { hardwareInterval = value; } } }
        public TimeSpan SensorInterval { get { lock( this ) { return sensorInterval; } } set { lock( this ) { sensorInterval = value; } } }
        public TimeSpan LogInterval { get { lock( this ) { return logInterval; } } set { lock( this ) { logInterval = value; } } }
        public TimeSpan ActuatorsInterval { get { lock( this ) { return actuatorsInterval; } } set { lock( this ) { actuatorsInterval = value; } } }
        public TimeSpan CommandInterval { get { lock( this ) { return commandInterval; } } set { lock( this ) { commandInterval = value; } } }
        public TimeSpan ConfigInterval { get { lock( this ) { return configInterval; } } set { lock( this ) { configInterval = value; } } }
        /// <summary>
        /// True only while all five regular poll threads exist and no abort has been requested. The
        /// log thread is not part of the test, and AbortThreads nulls the fields so that
        /// StartThreads can create fresh threads.
        /// </summary>
        public bool IsMonitoring { get { return hardwarePollThread != null && actuatorPollThread != null && sensorPollThread != null && commandPollThread != null && configPollThread != null && !abortThreads; } }
        /// <summary>
        /// Exposes the live collection, whose Add and Remove calls are queued onto the dispatcher
        /// thread by the anomaly helpers below.
        /// </summary>
        public IEnumerable<SystemAnomaly> Anomalies { get { return this.anomalies; } }
        /// <summary>
        /// The private setter is assigned once per command pass and raises
        /// MajorAlarmInputStateChanged only when the value differs, so an alarm that stays on does
        /// not re-fire the event.
        /// </summary>
        public bool IsMajorAlarmActive { get { return this.isMajorAlarmActive; } private set { if(this.isMajorAlarmActive != value) { this.isMajorAlarmActive = value; if( this.MajorAlarmInputStateChanged != null ) this.MajorAlarmInputStateChanged( this, this.controller, this.isMajorAlarmActive ); } } }
        public bool IsMajorErrorActive { get { return this.isMajorErrorActive; } private set { if( this.isMajorErrorActive != value ) { this.isMajorErrorActive = value; if( this.MajorErrorStateChanged != null ) this.MajorErrorStateChanged( this, this.controller, this.isMajorErrorActive ); } } }
        /// <summary>
        /// Set by PollCommands when any current command state belongs to a function named "Key
        /// Building Lock", and read by CheckCommandAnomalies to create the KeyLock anomaly.
        /// </summary>
        private bool IsKeyLockActive { get; set; }

        /// <summary>
        /// Grace period used by UpdateInactiveAnomalies. An anomaly that is not re-detected is
        /// first only flagged as no longer active. It is removed once its last detection is more
        /// than this span older than the check.
        /// </summary>
        private TimeSpan anomalyTimeout = TimeSpan.FromSeconds( 20 );

        /// <summary>
        /// Lazily filled caches keyed by component ID. The Get methods create an entry on first
        /// request and return the same object afterwards, each dictionary guarded by a lock on
        /// itself.
        /// </summary>
        private Dictionary<string, ActuatorState> actuatorStates = new Dictionary<string, ActuatorState>();
        private Dictionary<string, GroupStatus> groupStatuses = new Dictionary<string, GroupStatus>();
        private Dictionary<string, RemoteStatus> remoteStatuses = new Dictionary<string, RemoteStatus>();
        private Dictionary<string, SensorStatus> sensorStatuses = new Dictionary<string, SensorStatus>();
        /// <summary>
        /// Keyed by function ID and holding one entry per owning group, because the same function
        /// ID can appear under several owners and GetFunctionStatus selects by group.
        /// </summary>
        private Dictionary<string, List<FunctionStatus>> functionStatuses = new Dictionary<string, List<FunctionStatus>>();

        /// <summary>
        /// commandStates is the primary store keyed by command ID. The dictionaries below index the
        /// same CommandState objects by execute line number, actuator, group and remote, so
        /// AddCommandState and RemoveCommandState must keep them in step.
        /// </summary>
        private Dictionary<string, CommandState> commandStates = new Dictionary<string, CommandState>();
        private Dictionary<int, List<CommandState>> commandFuncExecStates = new Dictionary<int, List<CommandState>>();
        private Dictionary<string, List<CommandState>> commandActuatorStates = new Dictionary<string, List<CommandState>>();
        private Dictionary<string, List<CommandState>> commandGroupStates = new Dictionary<string, List<CommandState>>();
        private Dictionary<string, List<CommandState>> commandRemoteStates = new Dictionary<string, List<CommandState>>();

        /// <summary>
        /// Set by AbortThreads and reset by StartThreads. Every loop waits on it with its interval,
        /// so setting it ends the wait at once; WaitOne then returns true, which exits the loop.
        /// </summary>
        private ManualResetEvent abort = new ManualResetEvent( false );
        /// <summary>
        /// Default poll periods: 5 s for hardware and sensors, 10 s for logs and config, 2 s for
        /// actuators and commands.
        /// </summary>
        private TimeSpan hardwareInterval = new TimeSpan( 0, 0, 5 );
        private TimeSpan sensorInterval = new TimeSpan( 0, 0, 5 );
        private TimeSpan logInterval = new TimeSpan( 0, 0, 10 );
        private TimeSpan actuatorsInterval = new TimeSpan( 0, 0, 2 );
        private TimeSpan commandInterval = new TimeSpan( 0, 0, 2 );
        private TimeSpan configInterval = new TimeSpan( 0, 0, 10 );
        private Thread hardwarePollThread;
        private Thread actuatorPollThread;
        private Thread sensorPollThread;
        private Thread commandPollThread;
        private Thread configPollThread;
        private Thread logPollThread;
        /// <summary>
        /// Read by IsMonitoring; set by AbortThreads and cleared by StartThreads, both under the
        /// lock on this.
        /// </summary>
        private bool abortThreads = false;
        /// <summary>
        /// Passed by reference to GetApplicationLog so the controller can update it, and forwarded
        /// with every AppLogsReceived call.
        /// </summary>
        private ulong appLogCookie = 0;
        /// <summary>
        /// Start timestamp for the next live log fetch, in the units produced by ToUnixTimestamp;
        /// zero means no start point yet, which PollLogs replaces with a fixed early date.
        /// </summary>
        private uint lastLogEntryTimestamp = 0;
        /// <summary>
        /// Starts at int.MinValue so that the first commit number read counts as a change and
        /// triggers a config anomaly check.
        /// </summary>
        private int lastCommitNumber = int.MinValue;
        /// <summary>
        /// Starts false, so the first successful CheckConnection that sees a connected controller
        /// raises the connection event.
        /// </summary>
        private bool lastConnected;
        private BuCoController controller;
        private string lastConfigModeString;
        private static readonly ILog log = LogManager.GetLogger( typeof( BuCoStateMonitor ) );
        /// <summary>
        /// Holds the lines from the newest seconds of the live log stream. It also serves as the
        /// lock shared by StartLogThreadFrom, PollLogs and GetSynchedLogHistory.
        /// </summary>
        private Log lastSecondLogs = new Log( (BuCo)null );
        /// <summary>
        /// One less than the newest log line's timestamp. It stays zero until PollLogs has seen a
        /// line, and in that case GetSynchedLogHistory reads up to the current time instead.
        /// </summary>
        private uint lastCompleteSecond = 0;

        /// <summary>
        /// Guards lookups in the anomaly collection; the actual Add and Remove calls run later on
        /// the dispatcher thread, after this lock is released.
        /// </summary>
        private object anomaliesMutex = new object();
        private ObservableCollection<SystemAnomaly> anomalies = new ObservableCollection<SystemAnomaly>();
        private bool isMajorAlarmActive;
        private bool isMajorErrorActive;
        /// <summary>
        /// Written through the out parameter of IsBlocked in PollConfig and compared there with the
        /// value from the previous pass.
        /// </summary>
        private bool isLocalControlBlocked = false;

        /// <summary>
        /// Hooking CollectionChanged here means every add or remove, including those queued by
        /// ClearAnomalies, updates actuator error causes.
        /// </summary>
        internal BuCoStateMonitor( BuCoController controller )
        {
            this.controller = controller;
            anomalies.CollectionChanged += new NotifyCollectionChangedEventHandler( Anomalies_CollectionChanged );
        }

        /// <summary>
        /// The finalizer path only marks the object disposed; it does not stop the poll threads.
        /// </summary>
        ~BuCoStateMonitor()
        {
            this.Dispose( false );
        }

        /// <summary>
        /// Runs on the thread that changes the collection, which for the helpers below is the
        /// dispatcher thread. An added error anomaly on an actuator overwrites its ErrorCause. An
        /// error on a security zone fills ErrorCause only for member actuators that have none, so
        /// an actuator's own error wins. When the removed anomaly was the current cause, it is
        /// replaced by another error for the same actuator ID, then by one for the actuator's
        /// security zone, and otherwise by null.
        /// </summary>
        private void Anomalies_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            foreach( var anomaly in e.GetAdded<SystemAnomaly>() )
            {
                Actuator a = anomaly.Component as Actuator;
                if( a != null )
                {
                    // Only Error severity becomes an ErrorCause; warnings and information
                    // anomalies on an actuator leave it unchanged.
                    if( anomaly.Severity == AnomalySeverity.Error )
                    {
                        var actuatorState = this.GetActuatorState( a );
                        actuatorState.ErrorCause = anomaly;
                    }
                }
                else
                {
                    Group securityZone = anomaly.Component as Group;
                    if( securityZone?.Type == GroupType.Security && anomaly.Severity == AnomalySeverity.Error )
                    {
                        // Writes through actuator.State rather than GetActuatorState, and skips
                        // actuators whose cause is already set.
                        foreach( var actuator in securityZone.Actuators )
                            if( actuator.State.ErrorCause == null )
                                actuator.State.ErrorCause = anomaly;
                    }
                }
            }
            foreach( var anomaly in e.GetRemoved<SystemAnomaly>() )
            {
                Actuator a = anomaly.Component as Actuator;
                if( a != null )
                {
                    var actuatorState = this.GetActuatorState( a );
                    if( actuatorState.ErrorCause == anomaly )
                    {
                        // Example: actuator A has errors E1 and E2, and E1 was its cause, so
                        // removing E1 makes E2 the cause. If A had no other error but its zone Z
                        // has error Z1, then Z1 becomes the cause.
                        actuatorState.ErrorCause = anomalies.FirstOrDefault( ( aa ) => aa.Severity == AnomalySeverity.Error && aa.Component != null && aa != anomaly && aa.Component.ID == a.ID && aa.Component is Actuator );
                        if( actuatorState.ErrorCause == null && a.SecurityZone != null )
                        {
                            var sz = a.SecurityZone;
                            actuatorState.ErrorCause = anomalies.FirstOrDefault( ( aa ) => aa.Severity == AnomalySeverity.Error && aa.Component != null && aa != anomaly && aa.Component.ID == sz.ID && aa.Component is Group );
                        }
                    }
                }
                else
                {
                    Group securityZone = anomaly.Component as Group;
                    // Unlike the add branch, removing a zone anomaly is handled for any severity,
                    // but it only changes actuators whose current cause is that exact anomaly.
                    if( securityZone?.Type == GroupType.Security )
                    {
                        foreach( var actuator in securityZone.Actuators )
                        {
                            var actuatorState = this.GetActuatorState( actuator );
                            if( actuatorState.ErrorCause == anomaly )
                            {
                                actuatorState.ErrorCause = anomalies.FirstOrDefault( ( aa ) => aa.Severity == AnomalySeverity.Error && aa.Component != null && aa != anomaly && aa.Component.ID == actuator.ID && aa.Component is Actuator );
                                if( actuatorState.ErrorCause == null && actuator.SecurityZone != null )
                                {
                                    var sz = actuator.SecurityZone;
                                    actuatorState.ErrorCause = anomalies.FirstOrDefault( ( aa ) => aa.Severity == AnomalySeverity.Error && aa.Component != null && aa != anomaly && aa.Component.ID == sz.ID && aa.Component is Group );
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored state. For an unknown ID it returns a fresh CommandState with Time
        /// set to DateTime.MinValue that is not added to the store, so repeated calls for an
        /// unknown ID give different objects.
        /// </summary>
        public CommandState GetCommandState( string id )
        {
            CommandState result;
            lock( commandStates )
            {
                if( !commandStates.TryGetValue( id, out result ) )
                {
                    result = new CommandState { ID = id, Time = DateTime.MinValue, Buco = this.controller.RunningConfig, Controller = controller };
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the indexed list itself rather than a copy, or null when no command was ever
        /// indexed for that actuator; RemoveCommandState leaves emptied lists in place, so an empty
        /// sequence is also possible.
        /// </summary>
        public IEnumerable<CommandState> GetActuatorCommandState( Actuator actuator )
        {
            List<CommandState> result;
            lock( commandActuatorStates )
                commandActuatorStates.TryGetValue( actuator.ID, out result );

            return result;
        }

        /// <summary>
        /// Walks up the parent chain recursively, with the same thread re-entering the lock at each
        /// level. Example: group G with no list of its own under parent P with [c1] returns [c1];
        /// if G has [c2], the result is c2 followed by c1. The Concat is lazy and is only
        /// enumerated when the caller iterates, after the lock is released.
        /// </summary>
        public IEnumerable<CommandState> GetGroupCommandState( Group group )
        {
            lock( commandGroupStates )
            {
                List<CommandState> result;
                commandGroupStates.TryGetValue( group.ID, out result );

                if( group.Parent != null )
                {
                    var parentResult = GetGroupCommandState( group.Parent );
                    if( parentResult != null )
                        return result != null ? result.Concat( parentResult ) : parentResult;
                }

                return result;
            }
        }

        public IEnumerable<CommandState> GetRemoteCommandState( Remote remote )
        {
            List<CommandState> result;
            lock( commandRemoteStates )
                commandRemoteStates.TryGetValue( remote.ID, out result );

            return result;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while polling adds or
        /// removes states.
        /// </summary>
        public IEnumerable<CommandState> GetCommandStates()
        {
            lock( commandStates )
                return commandStates.Values.ToList();
        }

        /// <summary>
        /// Execute states are indexed by the CommandState's LineNo and looked up with the execute's
        /// InternalID, so the two numbers must agree.
        /// </summary>
        public IEnumerable<CommandState> GetExecuteCommandState( FunctionExecute execute )
        {
            List<CommandState> result;
            lock( commandFuncExecStates )
                commandFuncExecStates.TryGetValue( execute.InternalID, out result );

            return result;
        }

        /// <summary>
        /// A state whose ID is already stored is ignored entirely: the first object for an ID
        /// stays, and its indexes are untouched. Otherwise the state gets a Function if it lacks
        /// one and is added to the actuator index. It joins a group index when a group can be
        /// resolved. It then goes to the execute-line index if it is a function state, or to the
        /// remote index if not. Each index has its own lock, so readers may briefly see a state in
        /// commandStates before it reaches every index.
        /// </summary>
        public void AddCommandState( CommandState state )
        {
            lock( commandStates )
            {
                if( commandStates.ContainsKey( state.ID ) ) return;
                commandStates.Add( state.ID, state );
            }

            // Resolved before the group step because the function's owner can supply the group ID
            // when GroupID is empty.
            if( state.Function == null )
                state.Function = controller.RunningConfig.GetFunctionForCommandState( state );

            lock( commandActuatorStates )
            {
                List<CommandState> actuatorStates;
                if( commandActuatorStates.TryGetValue( state.ActuatorID, out actuatorStates ) )
                    actuatorStates.Add( state );
                else
                {
                    actuatorStates = new List<CommandState>();
                    actuatorStates.Add( state );
                    commandActuatorStates[state.ActuatorID] = actuatorStates;
                }
            }

            // Example: an empty GroupID plus a function owned by group "g1" that is not local puts
            // the state under "g1"; a local function or no function leaves the state out of the
            // group index.
            var theGroupID = !String.IsNullOrEmpty( state.GroupID ) ? state.GroupID : null;
            theGroupID = theGroupID ?? ( state.Function != null && !String.IsNullOrEmpty( state.Function.Owner ) && !state.Function.IsLocal ? state.Function.Owner : null );

            if( theGroupID != null )
                lock( commandGroupStates )
                {
                    List<CommandState> groupStates;
                    if( commandGroupStates.TryGetValue( theGroupID, out groupStates ) )
                        groupStates.Add( state );
                    else
                    {
                        groupStates = new List<CommandState>();
                        groupStates.Add( state );
                        commandGroupStates[theGroupID] = groupStates;
                    }
                }

            // A state goes into exactly one of these two indexes, chosen by IsFunctionState.
            if( state.IsFunctionState )
            {
                lock( commandFuncExecStates )
                {
                    List<CommandState> functionExecuteStates;
                    if( commandFuncExecStates.TryGetValue( state.LineNo, out functionExecuteStates ) )
                        functionExecuteStates.Add( state );
                    else
                    {
                        functionExecuteStates = new List<CommandState>();
                        functionExecuteStates.Add( state );
                        commandFuncExecStates[state.LineNo] = functionExecuteStates;
                    }
                }
            }
            else
            {
                lock( commandRemoteStates )
                {
                    List<CommandState> remoteStates;
                    if( commandRemoteStates.TryGetValue( state.RemoteID, out remoteStates ) )
                        remoteStates.Add( state );
                    else
                    {
                        remoteStates = new List<CommandState>();
                        remoteStates.Add( state );
                        commandRemoteStates[state.RemoteID] = remoteStates;
                    }
                }
            }
        }

        public ActuatorState GetActuatorState( Actuator actuator )
        {
            return GetActuatorState( actuator.ID );
        }

        /// <summary>
        /// Returns null for a null or empty ID. Otherwise it creates and stores a new ActuatorState
        /// on the first request for that ID, so callers of this overload must handle null.
        /// </summary>
        public ActuatorState GetActuatorState( string actuatorID )
        {
            if( string.IsNullOrEmpty( actuatorID ) )
                return null;

            ActuatorState result;
            lock( actuatorStates )
            {
                if( !( actuatorStates.TryGetValue( actuatorID, out result ) ) )
                {
                    result = new ActuatorState( actuatorID );
                    actuatorStates[actuatorID] = result;
                }
            }
            return result;
        }

        /// <summary>
        /// Same lazy pattern as GetActuatorState, but without the empty-ID check.
        /// </summary>
        public SensorStatus GetSensorStatus( string sensorID )
        {
            SensorStatus result;
            lock( sensorStatuses )
            {
                if( !( sensorStatuses.TryGetValue( sensorID, out result ) ) )
                {
                    result = new SensorStatus( sensorID );
                    sensorStatuses[sensorID] = result;
                }
            }
            return result;
        }

        public GroupStatus GetGroupStatus( Group group )
        {
            return GetGroupStatus( group.ID );
        }

        /// <summary>
        /// New group statuses receive the controller, unlike the other status types created here.
        /// </summary>
        public GroupStatus GetGroupStatus( string groupID )
        {
            GroupStatus result = null;
            lock( groupStatuses )
            {
                if( !( groupStatuses.TryGetValue( groupID, out result ) ) )
                {
                    result = new GroupStatus( groupID, controller );
                    groupStatuses.Add( groupID, result );
                }
            }
            return result;
        }

        public RemoteStatus GetRemoteStatus( Remote remote )
        {
            return GetRemoteStatus( remote.ID );
        }

        public RemoteStatus GetRemoteStatus( string remoteID )
        {
            RemoteStatus result = null;
            lock( remoteStatuses )
            {
                if( !( remoteStatuses.TryGetValue( remoteID, out result ) ) )
                {
                    result = new RemoteStatus( remoteID );
                    remoteStatuses.Add( remoteID, result );
                }
            }
            return result;
        }

        public FunctionStatus GetFunctionStatus( Function function )
        {
            return GetFunctionStatus( function.Owner, function.ID );
        }

        /// <summary>
        /// Finds the per-ID list, then the entry for groupID. A new FunctionStatus is seeded with
        /// the command states of the running-config function matching both IDs. If none matches,
        /// GetCommandStatesForFunction receives null and the seed is an empty list. The
        /// commandStates lock is taken while functionStatuses is held, which sets the nesting order
        /// for these two locks.
        /// </summary>
        public FunctionStatus GetFunctionStatus( string groupID, string functionID )
        {
            FunctionStatus result = null;
            lock( functionStatuses )
            {
                List<FunctionStatus> functions = null;
                if( !( functionStatuses.TryGetValue( functionID, out functions ) ) )
                {
                    functions = new List<FunctionStatus>();
                    functionStatuses.Add( functionID, functions );
                }

                result = functions.FirstOrDefault( ( f ) => f.GroupID == groupID );
                if( result == null )
                {
                    result = new FunctionStatus( groupID, functionID );
                    var f = controller.RunningConfig.Functions.FirstOrDefault( ( fu ) => fu.ID == functionID && fu.Owner == groupID );
                    result.CommandStates = GetCommandStatesForFunction( f );
                    functions.Add( result );
                }
            }
            return result;
        }

        /// <summary>
        /// If monitoring is already running, it only signals the pause event when that is reset and
        /// returns, so a second call acts as a resume. Otherwise it clears the abort state and
        /// starts the five regular loops as background threads, which do not keep the process
        /// alive. The log loop is started separately by StartLogThreadFrom.
        /// </summary>
        public void StartThreads()
        {
            lock( this )
            {
                if( this.IsMonitoring )
                {
                    // WaitOne(0) tests whether pause is signaled without blocking.
                    if( !pause.WaitOne( 0 ) )
                        pause.Set();

                    return;
                }
                this.abortThreads = false;
                this.abort.Reset();

                this.hardwarePollThread = new Thread( new ThreadStart( this.PollHardware ) );
                this.actuatorPollThread = new Thread( new ThreadStart( this.PollActuators ) );
                this.sensorPollThread = new Thread( new ThreadStart( this.PollSensors ) );
                this.commandPollThread = new Thread( new ThreadStart( this.PollCommands ) );
                this.configPollThread = new Thread( new ThreadStart( this.PollConfig ) );

                this.hardwarePollThread.Name = "hardwarePollThread";
                this.actuatorPollThread.Name = "actuatorPollThread";
                this.sensorPollThread.Name = "sensorPollThread";
                this.commandPollThread.Name = "commandPollThread";
                this.configPollThread.Name = "configPollThread";

                this.hardwarePollThread.IsBackground = true;
                this.actuatorPollThread.IsBackground = true;
                this.sensorPollThread.IsBackground = true;
                this.commandPollThread.IsBackground = true;
                this.configPollThread.IsBackground = true;

                this.hardwarePollThread.Start();
                this.actuatorPollThread.Start();
                this.sensorPollThread.Start();
                this.commandPollThread.Start();
                this.configPollThread.Start();
            }
        }

        public void StopThreads( bool wait )
        {
            this.AbortThreads( wait );
        }

        /// <summary>
        /// Starts PollLogs only when no log thread exists; later calls change nothing, not even the
        /// cookie or start time. The starting values are set under the lastSecondLogs lock before
        /// the thread starts, so the new loop sees them on its first fetch.
        /// </summary>
        public void StartLogThreadFrom( DateTime from, ulong cookie, Action<Log> doneAction )
        {
            lock( lastSecondLogs )
            {
                if( this.logPollThread == null )
                {
                    // if unix timestamps are signed ints, they are valid until jan. 19 2038 03:14:07 UTC
                    this.appLogCookie = cookie;
                    this.lastLogEntryTimestamp = from.ToUnixTimestamp( true );

                    this.logPollThread = new Thread( new ThreadStart( this.PollLogs ) );
                    this.logPollThread.Name = "logPollThread";
                    this.logPollThread.IsBackground = true;
                    this.logPollThread.Start();
                }
            }
        }

        public Log GetSynchedLogHistory( DateTime from, Action<Log> doneAction )
        {
            ulong cookie = 0;
            return GetSynchedLogHistory( from, ref cookie, doneAction );
        }

        /// <summary>
        /// Fetches the log page by page from the given time up to the live stream's last complete
        /// second, then appends the recent lines buffered in lastSecondLogs so the history meets
        /// the live stream. Holding the lastSecondLogs lock for the whole call keeps PollLogs from
        /// moving lastCompleteSecond or the buffer meanwhile, and doneAction runs inside the same
        /// lock. Returns null only if abort is signaled while paging.
        /// </summary>
        public Log GetSynchedLogHistory( DateTime from, ref ulong cookie, Action<Log> doneAction )
        {
            Log result = null;
            var start = from.ToUnixTimestamp( true );
            result = new Log( controller.RunningConfig );
            Log todaysResult;
            ulong prevCookie = cookie;
            DateTime lastEndTime = DateTime.MinValue;
            uint log_to;

            lock( lastSecondLogs )
            {
                log_to = this.lastCompleteSecond != 0 ? this.lastCompleteSecond : DateTime.Now.ToUnixTimestamp( true );

                do
                {
                    // The controller advances cookie for the next page. Paging stops when the
                    // cookie does not change, when a page starts before the previous page ended,
                    // or when a page is null or has no lines.
                    todaysResult = this.controller.GetApplicationLog( start, log_to, ref cookie );
                    if( this.abort.WaitOne( 0 ) )
                        return null;

                    if( prevCookie == cookie )
                        break;

                    prevCookie = cookie;
                    if( todaysResult != null )
                    {
                        // A page that starts before the previous page's end ends paging without
                        // being appended.
                        if( lastEndTime > todaysResult.From )
                            break;

                        lastEndTime = todaysResult.To;
                        // The next request starts at this page's end timestamp.
                        start = todaysResult.ToTimestamp;
                        result.Append( todaysResult );
                    }
                }
                while( todaysResult != null && todaysResult.Lines.Any() );

                if( result != null )
                {
                    result.Append( this.lastSecondLogs );
                }

                if( doneAction != null )
                    doneAction( result );
            }


            return result;
        }

        /// <summary>
        /// Removes every anomaly asynchronously on the dispatcher thread. The ToList copy is needed
        /// because removing items while enumerating the collection itself would throw. Each removal
        /// passes through the CollectionChanged handler, so actuator error causes are recalculated.
        /// </summary>
        public void ClearAnomalies()
        {
            lock( anomaliesMutex )
            {
                Action action = () =>
                {
                    foreach( var a in anomalies.ToList() )
                        anomalies.Remove( a );
                };
                BeginDispatch( action );
            }
        }

        /// <summary>
        /// Searches every function's execute list for the entry whose InternalID equals lineNo,
        /// returning null when none matches.
        /// </summary>
        private FunctionExecute GetExecuteFromLineNo( int lineNo )
        {
            return
                this.controller.RunningConfig.Functions
                    .SelectMany( ( f ) => f.ExecuteList )
                    .Where( ( e ) => e.InternalID == lineNo )
                    .FirstOrDefault();
        }

        /// <summary>
        /// Matches stored states to f by function name, alias and owner rather than by object
        /// identity; a null f yields an empty list. The result is a new list built under the
        /// commandStates lock.
        /// </summary>
        private IEnumerable<CommandState> GetCommandStatesForFunction( Function f )
        {
            List<CommandState> result = new List<CommandState>();
            if( f != null )
            {
                lock( this.commandStates )
                foreach( CommandState state in this.commandStates.Values )
                {
                    var function = state.Function;
                    if( function != null && function.Name == f.Name && function.Alias == f.Alias && function.Owner == f.Owner )
                    {
                        result.Add( state );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing when the given object is not among the stored values, so a second removal
        /// is harmless. Otherwise it removes the state from the primary store and from each index
        /// it may be in; lists that become empty stay in their index.
        /// </summary>
        private void RemoveCommandState( CommandState state )
        {
            lock( commandStates )
            {
                if( !commandStates.Values.Contains( state ) )
                    return;

                commandStates.Remove( state.ID );
            }

            lock( commandFuncExecStates )
            {
                List<CommandState> executeStates;
                if( commandFuncExecStates.TryGetValue( state.LineNo, out executeStates ) )
                    executeStates.Remove( state );
            }

            lock( commandActuatorStates )
            {
                List<CommandState> actuatorStates;
                if( commandActuatorStates.TryGetValue( state.ActuatorID, out actuatorStates ) )
                    actuatorStates.Remove( state );
            }

            lock( commandGroupStates )
            {
                List<CommandState> groupStates;
                var groupID = !String.IsNullOrEmpty( state.GroupID ) ? state.GroupID : null;
                groupID = groupID ?? ( state.Function != null && !String.IsNullOrEmpty( state.Function.Owner ) ? state.Function.Owner : null );
                if( groupID != null && commandGroupStates.TryGetValue( groupID, out groupStates ) )
                    groupStates.Remove( state );
            }
            lock( commandRemoteStates )
            {
                List<CommandState> remoteStates;
                if( !String.IsNullOrEmpty( state.RemoteID ) && commandRemoteStates.TryGetValue( state.RemoteID, out remoteStates ) )
                    remoteStates.Remove( state );
            }
        }

        /// <summary>
        /// Resets the static pause event. Each loop checks pause only after its interval wait, so a
        /// poll already in progress finishes first. Because pause is static, this affects the loops
        /// of every BuCoStateMonitor instance.
        /// </summary>
        public void PauseThreads()
        {
            pause.Reset();
        }

        /// <summary>
        /// Signals pause so that blocked loops continue with their next poll.
        /// </summary>
        public void ResumeThreads()
        {
            pause.Set();
        }

        /// <summary>
        /// Sets the flag and the abort event so every interval wait returns at once. When wait is
        /// true, it then joins each regular thread for at most 4000 ms. The thread fields are
        /// nulled either way, which makes IsMonitoring false. The log thread is aborted, and the
        /// finally block clears its field even if Abort or Join throws, so StartLogThreadFrom can
        /// start a new one.
        /// </summary>
        private void AbortThreads( bool wait )
        {
            lock( this )
            {
                this.abortThreads = true;
                this.abort.Set();

                if( this.hardwarePollThread != null )
                {
                    if( wait ) this.hardwarePollThread.Join( 4000 );
                    this.hardwarePollThread = null;
                }
                if( this.actuatorPollThread != null )
                {
                    if( wait ) this.actuatorPollThread.Join( 4000 );
                    this.actuatorPollThread = null;
                }
                if( this.sensorPollThread != null )
                {
                    if( wait ) this.sensorPollThread.Join( 4000 );
                    this.sensorPollThread = null;
                }
                if( this.commandPollThread != null )
                {
                    if( wait ) this.commandPollThread.Join( 4000 );
                    this.commandPollThread = null;
                }
                if( this.configPollThread != null )
                {
                    if( wait ) this.configPollThread.Join( 4000 );
                    this.configPollThread = null;
                }
                if( this.logPollThread != null )
                {
                    try
                    {
                        this.logPollThread.Abort();
                        if( wait && this.logPollThread.IsAlive )
                            this.logPollThread.Join( 4000 );
                    }
                    finally
                    {
                        this.logPollThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// WaitOne with the interval returns false on timeout, which runs a poll, and true once
        /// abort is set, which ends the loop. Exceptions are logged at debug level and the loop
        /// keeps going; the other loops follow the same pattern.
        /// </summary>
        private void PollHardware()
        {
            while( !this.abort.WaitOne( this.HardwareInterval ) )
            {
                pause.WaitOne();

                try
                {
                    this.controller.UpdateHardwareState( this.controller.RunningConfig );
                    this.CheckHardwareAnomalies();
                }
                catch( Exception e )
                {
                    log.Debug( "PollHardware failed with exception", e );
                }
            }
        }

        /// <summary>
        /// Makes one GetActuatorStateInfo request for "all" before the loop starts. When
        /// UseUncachedActuatorState is set, each wait is twice ActuatorsInterval, so 2 s becomes 4
        /// s; the flag is read again on every iteration.
        /// </summary>
        private void PollActuators()
        {
            System.IO.Stream stream;
            controller.GetActuatorStateInfo( "all", out stream, false, true );

            while( !this.abort.WaitOne( UseUncachedActuatorState ? ActuatorsInterval.Add(ActuatorsInterval) : ActuatorsInterval ) )
            {
                pause.WaitOne();

                try
                {
                    // Order matters here: the controller updates state first, subscribers see it
                    // through ActuatorsUpdated, and then CheckActuatorAnomalies reads the
                    // refreshed statuses.
                    this.controller.UpdateActuatorsState( this );

                    if( this.ActuatorsUpdated != null )
                        this.ActuatorsUpdated( this, this.controller );

                    this.CheckActuatorAnomalies();
                }
                catch( Exception e )
                {
                    log.Debug( "PollActuators failed with exception", e );
                }
            }
        }

        /// <summary>
        /// Refreshes sensor state from the running config, raises SensorsUpdated, then checks
        /// sensor anomalies, in that order.
        /// </summary>
        private void PollSensors()
        {
            while( !this.abort.WaitOne( this.SensorInterval ) )
            {
                pause.WaitOne();

                try
                {
                    this.controller.UpdateSensorState( this.controller.RunningConfig );
                    if( this.SensorsUpdated != null )
                        this.SensorsUpdated( this, this.controller );

                    this.CheckSensorAnomalies();
                }
                catch( Exception e )
                {
                    log.Debug( "PollSensors failed with exception", e );
                }
            }
        }

        /// <summary>
        /// CheckConnection runs once before the first wait and again after every pass, outside the
        /// try, so connection changes are reported even when the update throws.
        /// </summary>
        private void PollCommands()
        {
            CheckConnection();
            while( !this.abort.WaitOne( this.CommandInterval ) )
            {
                pause.WaitOne();

                try
                {
                    DateTime now = DateTime.Now;
                    IEnumerable<CommandState> currentCommandStates;
                    bool isMajorAlarmActive = false;
                    bool isKeyLockActive = false;
                    bool isMajorErrorActive = false;

                    // Lets the controller add or refresh command states through this monitor. The
                    // snapshot is taken afterwards, so the loop below can remove expired states
                    // without changing the dictionary it enumerates.
                    this.controller.UpdateCommandState( this );

                    lock( commandStates )
                        currentCommandStates = commandStates.Values.ToList();

                    foreach( CommandState state in currentCommandStates )
                    {
                        // Time acts as an expiry: a state whose Time is earlier than the start of
                        // this pass is dropped from the store and from all indexes.
                        if( state.Time < now )
                        {
                            RemoveCommandState( state );
                            continue;
                        }

                        // Function states that still lack a function are resolved again on each
                        // pass against the running config.
                        if( state.IsFunctionState && state.Function == null )
                            state.Function = this.controller.RunningConfig.GetFunctionForCommandState( state );

                        var function = state.Function;
                        if( function != null )
                        {
                            // Function names decide the three flags: a match on any remaining
                            // state sets its flag for this pass, and a pass without a match clears
                            // it.
                            if( function.Name == "Fire" ) isMajorAlarmActive = true;
                            else if( function.Name == "Key Building Lock" ) isKeyLockActive = true;
                            else if( function.Name == "Major Error" ) isMajorErrorActive = true;
                        }

                        // GetActuatorState returns null for an empty ActuatorID, so states without
                        // an actuator skip the position copy.
                        var actuatorstate = GetActuatorState( state.ActuatorID );
                        if( actuatorstate != null )
                        {
                            state.CurrentPosition = actuatorstate.CurrentPosition;
                            state.CurrentAngle = actuatorstate.CurrentAngle;
                        }
                    }

                    // Every status object of the running config gets its command list replaced
                    // each pass, so expired states disappear from them too.
                    foreach( Actuator actuator in this.controller.RunningConfig.Actuators )
                    {
                        var astate = GetActuatorState( actuator );
                        astate.CommandStates = GetActuatorCommandState( actuator );
                    }

                    foreach( Function function in this.controller.RunningConfig.Functions )
                    {
                        var fstate = GetFunctionStatus( function );
                        fstate.CommandStates = GetCommandStatesForFunction( function );
                    }

                    foreach( Group group in this.controller.RunningConfig.Groups )
                    {
                        var state = GetGroupStatus( group );
                        state.CommandStates = GetGroupCommandState( group );
                    }

                    foreach( Remote remote in this.controller.RunningConfig.Remotes )
                    {
                        var state = GetRemoteStatus( remote );
                        state.CommandStates = GetRemoteCommandState( remote );
                    }

                    // The flags are assigned after the loops, so each setter raises its change
                    // event at most once per pass. They are also assigned before
                    // CheckCommandAnomalies, which reads them.
                    this.IsMajorAlarmActive = isMajorAlarmActive;
                    this.IsKeyLockActive = isKeyLockActive;
                    this.IsMajorErrorActive = isMajorErrorActive;

                    if( this.CommandStatesUpdated != null )
                        this.CommandStatesUpdated( this, this.controller );

                    this.CheckCommandAnomalies();
                }
                catch( Exception e )
                {
                    log.Debug( "PollCommands failed with exception", e );
                }

                this.CheckConnection();
            }

        }
        /// <summary>
        /// Each pass checks maintenance mode, the config mode string, the commit number and the
        /// running IPIO list. When IsBlocked succeeds, it also checks the global local-control
        /// block. lastIPIOs holds the previous pass's IPIOs by ID, and the working lists are reused
        /// and cleared between passes.
        /// </summary>
        private void PollConfig()
        {
            bool wasLocalControlBlocked = false;
            bool isFirst = true;

            string sensorboxConfigText;
            Dictionary<string, IPIO> lastIPIOs = null;
            List<IPIO> ipios = new List<IPIO>();
            List<IPIO> restartedIPIOs = new List<IPIO>();
            BuCoListTokenizer listTokenizer = new BuCoListTokenizer();
            Formats.IPIOFormat ipioFormat = new Formats.IPIOFormat( false, true );

            DateTime nextTimeCheck = DateTime.Now;

            while( !this.abort.WaitOne( this.ConfigInterval ) )
            {
                pause.WaitOne();

                try
                {
                    this.CheckMaintenanceMode();
                    var modeString = this.controller.ConfigModeString;
                    if( modeString != lastConfigModeString )
                    {
                        if( this.ConfigModeStringChanged != null )
                            this.ConfigModeStringChanged( this, this.controller );
                        lastConfigModeString = modeString;
                    }

                    var commitNumber = this.controller.CommitNumber;
                    // Config anomalies are re-evaluated only when the commit number changes, not
                    // on every pass.
                    if( commitNumber != null && commitNumber != lastCommitNumber )
                    {
                        if( this.CommitNumberChanged != null )
                            this.CommitNumberChanged( this, this.controller );
                        this.lastCommitNumber = commitNumber.Value;

                        this.CheckConfigAnomalies();
                    }

                    // Only when the running IPIO config can be read are the entries parsed,
                    // compared, checked and published; time anomalies are also checked only inside
                    // this branch.
                    if( controller.ReadConfig( ConfigDatabaseList.ipio, ConfigDatabase.Running, out sensorboxConfigText ) )
                    {
                        ipioFormat.BuCo = this.controller.RunningConfig;

                        foreach( String token in listTokenizer.Tokenize( sensorboxConfigText ) )
                        {
                            try
                            {
                                // A token that throws while parsing is skipped silently, and a
                                // null result is skipped as well.
                                var ipio = ipioFormat.Parse( token, null );
                                if( ipio != null )
                                {
                                    ipios.Add( ipio );
                                }
                            }
                            catch { }
                        }

                        // The first successful read only builds the baseline, so no restart is
                        // reported then. Example: an IPIO with RebootCount 3 on the last pass and
                        // 4 now is reported as restarted, while an ID absent on the last pass is
                        // not.
                        if( lastIPIOs != null )
                        {
                            foreach( IPIO ipio in ipios )
                            {
                                IPIO lastIPIO;
                                if(
                                        lastIPIOs.TryGetValue( ipio.ID, out lastIPIO ) &&
                                        ( ipio.RebootCount > lastIPIO.RebootCount || ipio.RestartCount > lastIPIO.RestartCount ) )
                                {
                                    restartedIPIOs.Add( ipio );
                                    // Later passes do not refresh this anomaly unless the counts
                                    // rise again, so its removal is left to the timeout in
                                    // UpdateInactiveAnomalies.
                                    CreateOrUpdateAnomaly( AnomalyType.IPIOError, "Restarted", ipio, AnomalySeverity.Error );
                                }
                            }
                        }
                        else
                            lastIPIOs = new Dictionary<string, IPIO>();

                        if( restartedIPIOs.Count > 0 )
                        {
                            if( this.ControllersRestarted != null )
                                this.ControllersRestarted( this, this.controller, restartedIPIOs );
                            restartedIPIOs.Clear();
                        }

                        // The baseline is rebuilt from this pass's parse, so an IPIO missing now
                        // drops out of it.
                        lastIPIOs.Clear();

                        foreach( IPIO ipio in ipios )
                        {
                            lastIPIOs[ipio.ID] = ipio;
                        }

                        ipios.Clear();

                        CheckIPIOAnomalies( lastIPIOs.Values );

                        // Time is checked at most once every five minutes; nextTimeCheck starts at
                        // the thread's start time, so the first successful pass checks it.
                        if( nextTimeCheck < DateTime.Now )
                        {
                            CheckTimeAnomalies();
                            nextTimeCheck = DateTime.Now.AddMinutes( 5 );
                        }

                        if( this.IPIOStatesUpdated != null )
                            this.IPIOStatesUpdated( this, this.controller, lastIPIOs.Values );
                    }

                    // IsBlocked returns whether the state could be read and writes it into the
                    // field. Actuator states are updated on the first pass or when the value
                    // changes.
                    if( this.controller.IsBlocked( BuCoSystemFunction.LocalControl, out isLocalControlBlocked ) )
                    {
                        if( isFirst || wasLocalControlBlocked != this.isLocalControlBlocked )
                        {
                            // Only actuator states already created through GetActuatorState
                            // receive the flag here.
                            foreach( ActuatorState state in this.actuatorStates.Values )
                                state.IsLocalControlDisabledGlobally = this.isLocalControlBlocked;

                            wasLocalControlBlocked = this.isLocalControlBlocked;
                        }
                    }
                }
                catch( Exception e )
                {
                    log.Debug( "PollConfig failed with exception", e );
                }

                // isFirst clears after the first pass even when IsBlocked failed or the pass
                // threw.
                isFirst = false;
            }
        }

        /// <summary>
        /// Queries the controller through ref arguments. When the call succeeds and reports
        /// maintenance mode on, MaintenanceModeUpdated fires with the exit action and requester;
        /// nothing fires while the mode is off.
        /// </summary>
        private void CheckMaintenanceMode()
        {
            bool isInMaintenanceMode = false;
            BuCoMaintenanceExitAction action = BuCoMaintenanceExitAction.None;
            string requestedBy = null;

            if( this.controller.GetMaintenanceMode( ref isInMaintenanceMode, ref action, ref requestedBy ) )
            {
                if( isInMaintenanceMode && this.MaintenanceModeUpdated != null )
                    this.MaintenanceModeUpdated( this, this.controller, isInMaintenanceMode, action, requestedBy );
            }
        }

        #region log parsing

        /// <summary>
        /// Any exception from Connected is swallowed and lastConnected stays as it was, so the
        /// comparison is retried on the next pass.
        /// </summary>
        private void CheckConnection()
        {
            try
            {
                bool connected = controller.Connected;
                if( connected != this.lastConnected )
                    OnConnectionChanged( connected );
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the connection event and records the new value. It then sends a one-line
        /// synthetic log entry, CLIENT_CONNECTED or CLIENT_DISCONNECTED, stamped with local time,
        /// along with the current cookie and a flag of true.
        /// </summary>
        private void OnConnectionChanged( bool isConneted )
        {
            if( this.ControllerConnectionStatusChanged != null )
                this.ControllerConnectionStatusChanged( this, this.controller, isConneted );
            this.lastConnected = isConneted;

            if( this.AppLogsReceived != null )
            {
                if( isConneted )
                    this.AppLogsReceived( this, this.controller, new List<LogLine> { new LogLine { Time = DateTime.Now, ID = "CLIENT_CONNECTED" } }, appLogCookie, true );
                else
                    this.AppLogsReceived( this, this.controller, new List<LogLine> { new LogLine { Time = DateTime.Now, ID = "CLIENT_DISCONNECTED" } }, appLogCookie, true );
            }
        }

        /// <summary>
        /// Each pass fetches the log from lastLogEntryTimestamp with an end of 0. It moves the
        /// start point to the newest line's timestamp and lastCompleteSecond to one less, trims the
        /// buffer, reports sensorbox read errors and forwards the new lines. Any exception is
        /// swallowed silently and the next pass tries again.
        /// </summary>
        private void PollLogs()
        {
            // if unix timestamps are signed ints, they are valid until jan. 19 2038 03:14:07 UTC
            List<Group> changedSecurityZones = new List<Group>( );
            while( !this.abort.WaitOne( this.LogInterval ) )
            {
                pause.WaitOne();
                changedSecurityZones.Clear();

                try
                {
                    if( this.lastLogEntryTimestamp == 0 )
                        this.lastLogEntryTimestamp = new DateTime( 1979, 3, 14 ).ToUnixTimestamp( true );

                    // appLogCookie is passed by reference so the controller can update it for the
                    // next call.
                    var logger = this.controller.GetApplicationLog( this.lastLogEntryTimestamp, 0, ref this.appLogCookie );
                    if( logger != null )
                    {
                        lock( this.lastSecondLogs )
                        {
                            LogLine lastLine = logger.Lines.LastOrDefault();
                            if( lastLine != null )
                            {
                                // Example: a newest line stamped 1001 makes the next fetch start
                                // at 1001 and sets lastCompleteSecond to 1000; the trim below then
                                // keeps buffered lines stamped 1000 and 1001 and drops older ones.
                                this.lastCompleteSecond = lastLine.TimeStamp - 1;
                                this.lastLogEntryTimestamp = lastLine.TimeStamp;
                            }

                            this.lastSecondLogs.Append( logger );
                            // Iterates a copy because lines are removed from the same list.
                            foreach( var l in this.lastSecondLogs.Lines.ToList() )
                            {
                                if( l.TimeStamp < this.lastCompleteSecond )
                                    this.lastSecondLogs.Lines.Remove( l );
                            }
                        }

                        // Runs after the lastSecondLogs lock is released, so GetSynchedLogHistory
                        // does not wait on anomaly checks or event subscribers.
                        CheckSensorboxAnomalies( logger );

                        if( this.AppLogsReceived != null )
                        {
                            this.AppLogsReceived( this, this.controller, logger.Lines, this.appLogCookie, false );
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each SENSORBOX_READERROR line creates or refreshes a BusError warning on the sensorbox
        /// whose ID equals the line's hardware_id, or on a null component when none matches. The
        /// parameter is an empty string, which CreateOrUpdateAnomaly matches apart from null. These
        /// SensorError anomalies are swept by CheckSensorAnomalies on the sensor thread.
        /// </summary>
        private void CheckSensorboxAnomalies( Log logger )
        {
            foreach( var line in logger.Lines )
            {
                if( line.ID == "SENSORBOX_READERROR" )
                {
                    var a = controller.RunningConfig.Sensorboxes.FirstOrDefault( ( sb ) => sb.ID == line.Parameters["hardware_id"] );
                    CreateOrUpdateAnomaly( AnomalyType.SensorError, "BusError", a, AnomalySeverity.Warning, "" );
                }
            }
        }

        /// <summary>
        /// Updates function, actuator and group status from one log line. CMD_ and FUNC_ lines
        /// resolve the actuator, group and function named in the line's command parameters, and
        /// lines whose parameters cannot be read are ignored. ACT_ lines turn a requested position
        /// into target values through AskToMoveActuator.
        /// </summary>
        private void ParseLogLine( LogLine line )
        {
            // check if this is log of executing one of our functions
            if( line.ID.StartsWith( "CMD_" ) || line.ID.StartsWith( "FUNC_" ) )
            {
                string command;
                int priority;
                CommandStateType state_type;
                int source;
                string group_id;
                string actuator_id;

                if( line.GetCommandParameters( out command, out priority, out state_type, out source, out group_id, out actuator_id ) )
                {
                    BuCo theBuCo = controller.RunningConfig;
                    var actuator = theBuCo.Actuators.FirstOrDefault( ( a ) => a.ID == actuator_id );
                    var group = theBuCo.Groups.FirstOrDefault( ( g ) => g.ID == group_id );
                    var function = theBuCo.GetFunction( actuator, group, source, command, priority, state_type );

                    if( line.ID.StartsWith( "CMD_" ) )
                    {
                        switch( line.ID )
                        {
                            // Marks the function active and test-active and clears going-inactive.
                            // It also makes the function the active function of the actuator and
                            // group named in the line.
                            case "CMD_ACTIVATE":
                                {
                                    if( function == null )
                                        break;

                                    function.Status.IsActive = true;
                                    function.Status.IsTestActive = true;
                                    function.Status.IsGoingInactive = false;

                                    if( actuator != null )
                                        actuator.State.ActiveFunction = function;

                                    if( group != null )
                                        group.Status.ActiveFunction = function;
                                    return;
                                }
                            // Clears the function's active flags and releases the actuator's or
                            // group's active function only when it is this function, so another
                            // function set meanwhile stays.
                            case "CMD_EXPIRED":
                                {
                                    if( function == null )
                                        break;

                                    function.Status.IsActive = false;
                                    function.Status.IsGoingActive = false;
                                    function.Status.IsTestActive = false;

                                    if( actuator != null && actuator.State.ActiveFunction == function )
                                        actuator.State.ActiveFunction = null;

                                    if( group != null && group.Status.ActiveFunction == function )
                                        group.Status.ActiveFunction = null;
                                    return;
                                }
                            // Releases the actuator and group slots held by this function but
                            // leaves its status flags unchanged.
                            case "CMD_OVERRIDE":
                                {
                                    if( function != null )
                                    {
                                        if( actuator != null && actuator.State.ActiveFunction == function )
                                            actuator.State.ActiveFunction = null;

                                        if( group != null && group.Status.ActiveFunction == function )
                                        {
                                            group.Status.ActiveFunction = null;
                                        }
                                    }
                                    return;
                                }
                        }
                    }
                    else if( line.ID.StartsWith( "FUNC_" ) && function != null )
                    {
                        // FUNC_*_ACTIVE marks a function that is not yet active as going active.
                        // FUNC_*_INACTIVE clears going-active and test-active, and marks an active
                        // function as going inactive.
                        if( line.ID.EndsWith( "_ACTIVE" ) )
                        {
                            if( !function.Status.IsActive )
                                function.Status.IsGoingActive = true;
                            function.Status.IsTestActive = true;
                            function.Status.IsGoingInactive = false;
                            return;
                        }
                        else if( line.ID.EndsWith( "_INACTIVE" ) )
                        {
                            function.Status.IsGoingActive = false;
                            function.Status.IsTestActive = false;
                            if( function.Status.IsActive )
                                function.Status.IsGoingInactive = true;
                            return;
                        }
                    }
                }
            }
            else if( line.ID.StartsWith( "ACT_" ) )
            {
                BuCo theBuCo = controller.RunningConfig;

                // The _FUNC_GROUP suffix is tested first and requires group_id, pos and angle;
                // Int32.Parse throws on a non-numeric value.
                if( line.ID.EndsWith( "_FUNC_GROUP" ) && line.Parameters.Keys.ContainsAll( new[] { "group_id", "pos", "angle" } ) )
                {
                    string group_id = line.Parameters["group_id"];
                    Group group = theBuCo.Groups.FirstOrDefault( ( g ) => g.ID == group_id );
                    if( group != null )
                    {
                        int pos = Int32.Parse( line.Parameters["pos"] );
                        int angle = Int32.Parse( line.Parameters["angle"] );
                        foreach( Actuator act in group.Actuators )
                        {
                            // For group moves, each actuator's own last known position serves as
                            // its current position.
                            AskToMoveActuator( act, Int32.Parse( line.Parameters["pos"] ), act.State.CurrentPosition, Int32.Parse( line.Parameters["angle"] ) );
                        }
                    }
                }
                else if( line.ID.EndsWith( "_FUNC" ) && line.Parameters.Keys.ContainsAll( new[] { "actuator_id", "pos", "angle", "current_pos", "current_angle" } ) )
                {
                    string actuator_id = line.Parameters["actuator_id"];
                    Actuator actuator = theBuCo.Actuators.FirstOrDefault( ( a ) => a.ID == actuator_id );

                    if( actuator != null )
                    {
                        // Single-actuator lines carry current_pos, which replaces the actuator's
                        // stored position.
                        AskToMoveActuator( actuator, Int32.Parse( line.Parameters["pos"] ), Int32.Parse( line.Parameters["current_pos"] ), Int32.Parse( line.Parameters["angle"] ) );
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the requested position. PositionSecure maps to the actuator's SecurePosition,
        /// while PositionStop, and any other negative value, keeps the stored position. A negative
        /// angle becomes 0. TimeLeft is the distance times Speed/100 seconds: from 20 to 80 at
        /// Speed 50 gives 60 × 0.5 = 30 s. Status becomes Moving when the current and target
        /// positions differ, otherwise Ok.
        /// </summary>
        private void AskToMoveActuator( Actuator act, int pos, int current_position, int angle )
        {
            if( pos == Actuator.PositionSecure )
            {
                pos = act.SecurePosition;
            }
            else if( pos == Actuator.PositionStop )
            {
                pos = act.State.CurrentPosition;
            }
            else if( pos < 0 )
            {
                pos = act.State.CurrentPosition;
            }

            if( angle < 0 )
                angle = 0;

            act.State.TargetPosition = pos; //ask position
            act.State.TargetAngle = angle;  //ask angle
            // Overwritten only after pos was resolved, so a stop request targets the position held
            // before this call, not current_position.
            act.State.CurrentPosition = current_position;
            act.State.TimeLeft = TimeSpan.FromSeconds( Math.Abs( current_position - pos ) * ( act.State.Speed / 100d ) );
            act.State.Status = ActuatorStatus.Ok;

            if( act.State.CurrentPosition != act.State.TargetPosition )
                act.State.Status = ActuatorStatus.Moving;
        }
        #endregion

        #region Anomalies

        /// <summary>
        /// Creates an Error anomaly, named after the status, for each actuator that is neither Ok
        /// nor Moving, then sweeps ActuatorError anomalies not seen since checkStart. The checks
        /// below follow the same pattern: record the start time, refresh what is detected, then age
        /// out the rest of that type.
        /// </summary>
        private void CheckActuatorAnomalies()
        {
            DateTime checkStart = DateTime.Now;
            foreach( Actuator actuator in controller.RunningConfig.Actuators )
            {
                ActuatorStatus status = actuator.State.Status;
                if( status != ActuatorStatus.Ok && status != ActuatorStatus.Moving )
                {
                    CreateOrUpdateAnomaly( AnomalyType.ActuatorError, status.ToString(), actuator, AnomalySeverity.Error, null );
                }
            }
            UpdateInactiveAnomalies( AnomalyType.ActuatorError, checkStart );
        }

        private void CheckSensorAnomalies()
        {
            DateTime checkStart = DateTime.Now;
            // Sensors with Use set to false are skipped, so their earlier anomalies age out.
            foreach( Sensor sensor in controller.RunningConfig.Sensors.Where( ( s ) => s.Use ) )
            {
                SensorErrorStatus sensorState = sensor.Status.Error;
                if( sensorState != SensorErrorStatus.Ok )
                {
                    CreateOrUpdateAnomaly( AnomalyType.SensorError, sensorState.ToString(), sensor, AnomalySeverity.Error, null );
                }
            }
            UpdateInactiveAnomalies( AnomalyType.SensorError, checkStart );
        }

        private void CheckHardwareAnomalies()
        {
            DateTime checkStart = DateTime.Now;
            foreach( Hardware hardware in controller.RunningConfig.Hardware.Where( ( h ) => h.Use ) )
            {
                if( hardware.Status != null )
                {
                    HardwareStatus.Error hardwareState = hardware.Status.Status;
                    if( hardwareState != HardwareStatus.Error.Ok )
                    {
                        CreateOrUpdateAnomaly( AnomalyType.HardwareError, hardwareState.ToString(), hardware, AnomalySeverity.Error, null );
                    }
                    // Busy time is judged only when an expected time is set. Example with
                    // ExpectedBusyTime 100: a BusyTime of 150 gives the BuzyTime warning, while
                    // 250 is more than twice and replaces it with the BuzyTimeLong error.
                    if( hardware.Status.ExpectedBusyTime > 0 && hardware.Status.BusyTime > hardware.Status.ExpectedBusyTime )
                    {
                        if( hardware.Status.BusyTime > ( hardware.Status.ExpectedBusyTime * 2 ) )
                        {
                            RemoveAnomalyIfExists( AnomalyType.HardwareError, "BuzyTime", hardware );
                            CreateOrUpdateAnomaly( AnomalyType.HardwareError, "BuzyTimeLong", hardware, AnomalySeverity.Error, null );
                        }
                        else
                        {
                            CreateOrUpdateAnomaly( AnomalyType.HardwareError, "BuzyTime", hardware, AnomalySeverity.Warning, null );
                        }
                    }
                }
            }
            UpdateInactiveAnomalies( AnomalyType.HardwareError, checkStart );
        }

        private void CheckIPIOAnomalies( IEnumerable<IPIO> ipios )
        {
            DateTime checkStart = DateTime.Now;
            foreach( IPIO ipio in ipios )
            {
                IPIOStatus status = ipio.Status;

                // Both branches need a non-Ok State. A HardwareError status uses the state as
                // subtype and is an Error only for IOError, otherwise a Warning. Any other non-Ok
                // status uses the status as subtype at Error severity. IPIOs flagged IsBuCo are
                // reported as BuCoError instead of IPIOError.
                if( status == IPIOStatus.HardwareError && ipio.State != IPIOState.Ok )
                {
                    CreateOrUpdateAnomaly( ipio.IsBuCo ? AnomalyType.BuCoError : AnomalyType.IPIOError, ipio.State.ToString(), ipio, ipio.State == IPIOState.IOError ? AnomalySeverity.Error : AnomalySeverity.Warning );
                }
                else if( status != IPIOStatus.Ok && ipio.State != IPIOState.Ok )
                {
                    CreateOrUpdateAnomaly( ipio.IsBuCo ? AnomalyType.BuCoError : AnomalyType.IPIOError, status.ToString(), ipio, AnomalySeverity.Error );
                }

                // An IPIO not flagged IsBuCo that has no hardware gets an informational NoHardware
                // anomaly.
                if( !ipio.IsBuCo && !ipio.Hardware.Any() )
                {
                    CreateOrUpdateAnomaly( AnomalyType.IPIOError, "NoHardware", ipio, AnomalySeverity.Information );
                }
            }
            // Both types are swept because either may have been produced above. The Restarted
            // anomalies created in PollConfig share IPIOError and are swept here too.
            UpdateInactiveAnomalies( AnomalyType.IPIOError, checkStart );
            UpdateInactiveAnomalies( AnomalyType.BuCoError, checkStart );
        }

        /// <summary>
        /// Raises configuration warnings for actuators in the unassigned group and for sensors no
        /// function is associated with. Disabled functions get an informational anomaly. Invalid
        /// license keys and keys expiring within 90 days raise service anomalies, with expired keys
        /// as errors. Configuration anomalies that are not refreshed are removed at once, without
        /// the anomalyTimeout grace, while Service anomalies go through UpdateInactiveAnomalies.
        /// </summary>
        private void CheckConfigAnomalies()
        {
            DateTime checkStart = DateTime.Now;
            // No actuators should be in the unassigned group
            if( controller.RunningConfig.UnassingedGroup.Actuators.Any() )
            {
                CreateOrUpdateAnomaly( AnomalyType.Configuration, "UnassignedActuators", null, AnomalySeverity.Warning );
            }
            // No sensor should be unused
            IEnumerable<Sensor> unused = controller.RunningConfig.Sensors.Except( controller.RunningConfig.Functions.SelectMany( ( f ) => f.AssociatedSensors ).Distinct() );
            // Except uses the sensors' default equality, so a sensor counts as used when it
            // appears in some function's AssociatedSensors.
            if( unused.Any() )
            {
                CreateOrUpdateAnomaly( AnomalyType.Configuration, "UnassignedSensors", null, AnomalySeverity.Warning );
            }
            // No functions should be disabled
            if( controller.RunningConfig.Functions.Any( ( f ) => !f.Enabled ) )
            {
                CreateOrUpdateAnomaly( AnomalyType.Configuration, "DisabledFunctions", null, AnomalySeverity.Information );
            }
            // License issues
            License license = controller.RunningConfig.License;
            if( license != null )
            {
                foreach( LicenseKey key in license.Keys.Where( ( k ) => !k.IsKeyValid ) )
                {
                    // The service name is the parameter, so each key gets its own anomaly.
                    CreateOrUpdateAnomaly( AnomalyType.Service, "InvalidKey", null, AnomalySeverity.Error, key.ServiceName );
                }
                foreach( LicenseKey key in license.ExpiresSoonKeys( TimeSpan.FromDays( 90 ) ) )
                {
                    if( key.IsExpired )
                    {
                        CreateOrUpdateAnomaly( AnomalyType.Service, "Expired", null, AnomalySeverity.Error, key.ServiceName );
                    }
                    else
                    {
                        CreateOrUpdateAnomaly( AnomalyType.Service, "ExpireSoon", null, AnomalySeverity.Warning, key.ServiceName );
                    }
                }
            }

            // Remove outdated anomalies
            RemoveInactiveAnomalies( AnomalyType.Configuration, checkStart );
            UpdateInactiveAnomalies( AnomalyType.Service, checkStart );
        }

        /// <summary>
        /// Compares the controller's time with DateTime.UtcNow, rounded to whole minutes; a
        /// difference of 30 minutes or less raises nothing. Examples: 45 gives DiffMinutes "45",
        /// 150 gives DiffHours "2" through integer division, and 3000 gives DiffDays "2". The
        /// parameter is part of an anomaly's identity, so a changing difference creates a new
        /// anomaly and the old one ages out.
        /// </summary>
        private void CheckTimeAnomalies()
        {
            var start = DateTime.Now;
            DateTime dt, lut;
            String source;
            String server;

            if( this.controller.GetTime( out dt, out lut, out source, out server ) )
            {
                int minuteDiff = (int)Math.Round( Math.Abs( dt.Subtract( DateTime.UtcNow ).TotalMinutes ) );

                if( minuteDiff > 30 )
                {
                    if( minuteDiff < 120 )
                        this.CreateOrUpdateAnomaly( AnomalyType.Time, "DiffMinutes", null, AnomalySeverity.Warning, minuteDiff.ToString() );
                    else if( minuteDiff < 2880 )
                        this.CreateOrUpdateAnomaly( AnomalyType.Time, "DiffHours", null, AnomalySeverity.Warning, ( minuteDiff / 60 ).ToString() );
                    else
                        this.CreateOrUpdateAnomaly( AnomalyType.Time, "DiffDays", null, AnomalySeverity.Warning, ( minuteDiff / ( 60 * 24 ) ).ToString() );
                }
            }

            // Runs even when GetTime fails, so an earlier time anomaly ages out while the time
            // cannot be read.
            this.UpdateInactiveAnomalies( AnomalyType.Time, start );

        }

        /// <summary>
        /// Uses the flags set by PollCommands in the same pass. For each active function named
        /// "Major Error", it finds the owner group. Every sensor of that group's security functions
        /// that already has a SensorError anomaly adds a MajorErrorSensor error on the group, with
        /// the sensor name as parameter.
        /// </summary>
        private void CheckCommandAnomalies()
        {
            DateTime checkStart = DateTime.Now;
            if( IsMajorAlarmActive )
            {
                CreateOrUpdateAnomaly( AnomalyType.State, "MajorAlarm", null, AnomalySeverity.Warning );
            }
            if( IsKeyLockActive )
            {
                CreateOrUpdateAnomaly( AnomalyType.State, "KeyLock", null, AnomalySeverity.Information );
            }
            // Check if some sensor are part of a major error function
            foreach( var f in controller.RunningConfig.Functions.Where( (f) => f.Status != null && f.Name == "Major Error" && f.Status.IsActive ) )
            {
                var group = controller.RunningConfig.Groups.TryGet( f.Owner );
                if( group != null )
                {
                    foreach( var secFunc in group.Functions.Where( (func) => func.Type == FunctionType.Security ) )
                    {
                        foreach( var sensor in secFunc.AssociatedSensors )
                        {
                            var anom = anomalies.FirstOrDefault( ( a ) => a.Type == AnomalyType.SensorError && a.Component != null && a.Component.ID == sensor.ID );
                            if( anom != null )
                            {
                                CreateOrUpdateAnomaly( AnomalyType.Function, "MajorErrorSensor", group, AnomalySeverity.Error, sensor.Name );
                            }
                        }
                    }
                }
            }

            // Anomalies which are still not updated should be remove as one function call should update all anomaly types
            UpdateInactiveAnomalies( AnomalyType.State, checkStart );
            UpdateInactiveAnomalies( AnomalyType.Function, checkStart );
        }

        /// <summary>
        /// Anomalies of this type last detected before lastCheck are removed when that detection is
        /// more than anomalyTimeout older than lastCheck; otherwise they are flagged IsStillActive
        /// false. Example with 20 s: one seen 10 s before the check stays but is inactive, and one
        /// seen 25 s before is removed. Removals are queued because the collection changes only on
        /// the dispatcher thread.
        /// </summary>
        private void UpdateInactiveAnomalies( AnomalyType type, DateTime lastCheck )
        {
            lock( anomaliesMutex )
            {
                List<SystemAnomaly> removedAnomalies = new List<SystemAnomaly>();
                // The collection is only read here; removals are collected first and dispatched
                // afterwards.
                foreach( SystemAnomaly anomaly in anomalies.Where( ( a ) => a.Type == type && a.LastDetectedByClient < lastCheck ) )
                {
                    if( anomaly.LastDetectedByClient + anomalyTimeout < lastCheck )
                    {
                        removedAnomalies.Add( anomaly );
                    }
                    else
                    {
                        anomaly.IsStillActive = false;
                    }
                }
                foreach( SystemAnomaly anomaly in removedAnomalies )
                {
                    Action action = () =>
                                    {
                                        anomalies.Remove( anomaly );
                                    };
                    BeginDispatch(action);
                }
            }
        }

        /// <summary>
        /// Runs the action synchronously on the WPF dispatcher thread, or inline when already on
        /// it; Application.Current must exist.
        /// </summary>
        private void Dispatch( Action action )
        {
            if( Thread.CurrentThread != Application.Current.Dispatcher.Thread )
            {
                Application.Current.Dispatcher.Invoke( action );
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Queues the action on the dispatcher and returns at once, or runs it inline on the
        /// dispatcher thread, so a change may land after the caller's lock has been released.
        /// </summary>
        private void BeginDispatch( Action action )
        {
            if( Thread.CurrentThread != Application.Current.Dispatcher.Thread )
            {
                Application.Current.Dispatcher.BeginInvoke( action );
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Like UpdateInactiveAnomalies but without the grace period: every anomaly of the type not
        /// detected since lastCheck is queued for removal.
        /// </summary>
        private void RemoveInactiveAnomalies( AnomalyType type, DateTime lastCheck )
        {
            lock( anomaliesMutex )
            {
                foreach( SystemAnomaly anomaly in anomalies.Where( ( a ) => a.Type == type && a.LastDetectedByClient < lastCheck ).ToList() )
                {
                    // Need to dispatch to main thread as we are altering a UI focussed binding collection
                    Action action = () =>
                                    {
                                        anomalies.Remove( anomaly );
                                    };
                    BeginDispatch(action);
                }
            }
        }

        /// <summary>
        /// An anomaly is identified by type, subtype, component ID and parameter; severity is not
        /// part of the match. A match gets the current time and is marked active, and the method
        /// returns false. Otherwise a new anomaly is queued for adding on the dispatcher, and it
        /// returns true.
        /// </summary>
        private bool CreateOrUpdateAnomaly( AnomalyType type, string subType, IModelObject component, AnomalySeverity severity, string parameter = null )
        {
            lock( anomaliesMutex )
            {
                Action action = null;
                // Two null components match each other; a null and a non-null component never
                // match.
                SystemAnomaly anomaly = anomalies.FirstOrDefault( ( a ) => a.Type == type && a.SubType == subType && ( a.Component == null ? component == null : component != null && a.Component.ID == component.ID ) && a.Parameter == parameter );
                if( anomaly != null )
                {
                    anomaly.SubType = subType;
                    anomaly.LastDetectedByClient = DateTime.Now;
                    anomaly.IsStillActive = true;

                    return false;
                }
                
                anomaly = new SystemAnomaly( type, subType, severity, component, parameter );
                action = () =>
                                {
                                    anomalies.Add( anomaly );
                                };
                BeginDispatch( action );
                return true;
            }
        }

        /// <summary>
        /// Matches on type, subtype and component only, ignoring the parameter, and queues removal
        /// of the first match.
        /// </summary>
        private void RemoveAnomalyIfExists( AnomalyType type, string subType, IModelObject component )
        {
            lock( anomaliesMutex )
            {
                Action action = null;
                SystemAnomaly anomaly = anomalies.FirstOrDefault( ( a ) => a.Type == type && a.SubType == subType && ( a.Component == null && component == null || a.Component.ID == component.ID ) );
                if( anomaly != null )
                {
                    action = () =>
                                    {
                                        anomalies.Remove( anomaly ); 
                                    };
                    BeginDispatch( action );
                }
            }
        }
        #endregion

        #region IDiposable Members

        /// <summary>
        /// Only the disposing path stops the threads, and it does so without waiting for them;
        /// calls after the first do nothing.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( !disposed )
            {
                if( disposing )
                {
                    this.AbortThreads( false );
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Suppresses finalization, since the finalizer path would only set the disposed flag
        /// again.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );

            GC.SuppressFinalize( this );
        }

        #endregion IDiposable Members
        /// <summary>
        /// Static and initially signaled, so the loops run until PauseThreads resets it; one event
        /// is shared by every instance.
        /// </summary>
        public static ManualResetEvent pause = new ManualResetEvent( true );
        private bool disposed = false;

        #region Accessors

        /// <summary>
        /// Static switch read on each PollActuators iteration; when set, the wait between actuator
        /// polls doubles.
        /// </summary>
        public static Boolean UseUncachedActuatorState
        {
            get;
            set;
        }

        #endregion
    }
}
