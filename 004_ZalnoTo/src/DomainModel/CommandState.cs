/*
 * Holds the observable state of one actuator command on a track, and a summary of a function's
 * command states. A CommandState is keyed by a composite "track:actuator" string, which two static
 * helpers build and split. Its setters raise PropertyChanged for the property itself and for each
 * computed property that reads it, such as ID or IsCommandActive. Remote and Block are looked up
 * on each read through the Buco and Controller references, which the owner must assign first.
 * FunctionStatus derives four activity flags from a set of CommandStates at the moment the set is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    public class CommandState : INotifyPropertyChanged
    {
        /// <summary>
        /// Functions are set for each ID att the following priority-ranges when key-switch-application is started:
        /// Critical functions has priority between 0-2500
        /// Security/alarm functions has priority between 2501-12500
        /// Manu functions has priority between 12501-13500
        /// Local functions has priority between 13501-16500
        /// Comfort functions has priority between 16501-32000
        /// </summary>
        public const int LAST_CRITICAL_PRIORITY = 0;
        /// <summary>
        /// Each range puts its lower bound in the LAST_ constant and its upper bound in the FIRST_
        /// constant. For example, security runs from LAST_SECURITY_PRIORITY 2501 to
        /// FIRST_SECURITY_PRIORITY 12500.
        /// </summary>
        public const int FIRST_CRITICAL_PRIORITY = 2500;
        public const int LAST_SECURITY_PRIORITY = 2501;
        public const int FIRST_SECURITY_PRIORITY = 12500;
        public const int LAST_MANU_PRIORITY = 12501;
        public const int FIRST_MANU_PRIORITY = 13500;
        public const int LAST_LOCAL_PRIORITY = 13501;
        public const int FIRST_LOCAL_PRIORITY = 16500;
        public const int LAST_COMFORT_PRIORITY = 16501;
        public const int FIRST_COMFORT_PRIORITY = 32000;

        /// <summary>
        /// Joins track number and actuator ID with a colon, so track 12 and actuator "A3" give
        /// "12:A3"; ParseCommandStateID reverses this.
        /// </summary>
        public static string MakeCommandStateID(int trackID, string actuatorID)
        {
            return string.Format("{0}:{1}", trackID, actuatorID);
        }

        /// <summary>
        /// Splits at the first colon, so "12:A:B" yields track 12 and actuator "A:B". Any failure
        /// is swallowed and returns false: a null id, no colon (IndexOf gives -1 and Substring
        /// throws), or a non-numeric track part. The track is parsed before either ref is written,
        /// so neither ref changes on failure.
        /// </summary>
        public static bool ParseCommandStateID(string id, ref int trackID, ref string actuatorID)
        {
            try
            {
                int i = id.IndexOf(':');
                trackID = Int32.Parse(id.Substring(0, i));
                actuatorID = id.Substring(i + 1);
                return true;
            }
            catch
            { }
            return false;
        }

        private int trackID;
        private DateTime time;
        private string actuatorID;
        private int lineNo;
        private CommandStateType type;
        private string groupID;
        private String remoteID;
        private Int32 priority;
        private Boolean isActive;
        private Boolean isFunctionActive;
        private Int32 onTime;
        private Int32 offTime;
        private Int32 position;
        private Int32 currentPosition;
        private Int32 angle;
        private Int32 currentAngle;
        private Function function;
        private string funcOwner;

        public CommandState()
        {
            // The creation time is stamped once here and changes later only if Time is set.
            time = DateTime.Now;
        }


        public string ID
        {
            get { return MakeCommandStateID(TrackID, ActuatorID); }
            set 
            {
                // The backing fields are passed by ref, so a successful parse writes them
                // directly, bypassing the TrackID and ActuatorID setters. An unparsable value
                // leaves both unchanged and raises no notification.
                if (CommandState.ParseCommandStateID(value, ref trackID, ref actuatorID))
                {
                    Changed("ID");
                    Changed("TrackID");
                    Changed("ActuatorID");
                    Changed("Actuator");
                }
            }
        }

        public Int32 TrackID
        {
            get { return trackID; }
            set
            {
                trackID = value;
                Changed("TrackID");
                Changed("ID");
            }
        }

        public DateTime Time
        {
            get { return time; }
            set
            {
                time = value;
                Changed("Time");
            }
        }

        public string ActuatorID
        {
            get { return actuatorID; }
            set
            {
                actuatorID = value;
                Changed("ActuatorID");
                Changed("Actuator");
                Changed("ID");
            }
        }

        public Int32 LineNo
        {
            get { return lineNo; }
            set
            {
                lineNo = value;
                Changed("LineNo");
            }
        }

        public CommandStateType Type
        {
            get { return type; }
            set
            {
                type = value;
                Changed("Type");
            }
        }

        public string GroupID
        {
            get { return groupID; }
            set
            {
                groupID = value;
                Changed("GroupID");
                Changed("Group");
            }
        }

        public string RemoteID
        {
            get { return remoteID; }
            set
            {
                remoteID = value;
                Changed("RemoteID");
                // Raising "Remote" tells listeners to re-run the Remote lookup, which is computed
                // from RemoteID.
                Changed("Remote");
            }
        }

        public Remote Remote
        {
            // Resolved on every read by matching RemoteID against Buco.Remotes. Returns null when
            // Buco is unset or no remote has that ID. Assigning Buco raises no notification.
            get 
            {
                if (Buco == null) return null;
                return Buco.Remotes.FirstOrDefault(r => r.ID == RemoteID);
            }
        }

        public Block Block
        {
            // Only Block-type states have a block. It is found by matching FuncOwner against the
            // controller's block list, so with no owner set the match is against the empty string.
            get
            {
                if (Type != CommandStateType.Block) return null;
                if (Controller == null) return null;
                return Controller.GetBlockList().FirstOrDefault(r => r.ID == FuncOwner);
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification; Remote and Block read their context
        /// from them.
        /// </summary>
        public BuCo Buco { get; set; }

        public IBuCoController Controller { get; set; }

        public Int32 Priority
        {
            get { return priority; }
            set 
            { 
                priority = value;
                Changed("Priority");
            }
        }

        public Boolean IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                Changed("IsActive");
            }
        }

        public Boolean IsFunctionActive
        {
            get { return isFunctionActive; }
            set { 
                isFunctionActive = value;
                Changed("IsFunctionActive");
                Changed("IsCommandActive");
            }
        }

        public Int32 OnTime
        {
            get { return onTime; }
            set { 
                onTime = value;
                Changed("OnTime");
                Changed("IsCommandActive");
            }
        }

        public Int32 OffTime
        {
            get { return offTime; }
            set 
            { 
                offTime = value;
                Changed("OffTime");
                Changed("IsCommandActive");
            }
        }

        public Int32 Position
        {
            get { return position; }
            set
            {
                position = value;
                Changed("Position");
            }
        }

        public Int32 CurrentPosition
        {
            get { return currentPosition; }
            set 
            { 
                currentPosition = value;
                Changed("CurrentPosition");
            }
        }

        public Int32 Angle
        {
            get { return angle; }
            set
            {
                angle = value;
                Changed("Angle");
            }
        }

        public Int32 CurrentAngle
        {
            get { return currentAngle; }
            set
            {
                currentAngle = value;
                Changed("CurrentAngle");
            }
        }

        public Boolean IsFunctionState
        {
            get
            {
                // True when there is no remote ID, or when the type is Block, Local, Alarm or
                // Error. The remote test reads the field and treats null and "" alike.
                if(string.IsNullOrEmpty(remoteID) || IsBlockState || Type == CommandStateType.Local
                    || Type == CommandStateType.Alarm || Type == CommandStateType.Error) return true;
                return false;
            }
        }

        public Boolean IsBlockState
        {
            get
            {
                return (Type == CommandStateType.Block);
            }
        }

        public Boolean IsCommandActive
        {
            get
            {
                // Requires the function flag, a negative OnTime and an OffTime of zero or more.
                // For example, true with OnTime -1 and OffTime 0, but false with OnTime 0. This is
                // why the setters of all three inputs raise IsCommandActive.
                return (IsFunctionActive && OnTime < 0 && OffTime >= 0);
            }
        }

        public String FunctionID
        {
            get 
            {
                // Without a Function object, the remote ID serves as the function identifier.
                if (Function == null) return RemoteID;
                return Function.ID; 
            }
        }

        public Function Function 
        { 
            get{return function;} 
            set
            {
                function = value;
                Changed("Function");
            }
        }

        public String FuncOwner
        {
            get { 
                // Null is reported as "", so the Block lookup never compares against null.
                if(funcOwner == null) return "";
                return funcOwner; 
            }
            set
            {
                funcOwner = value;
                Changed("FuncOwner");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(String property)
        {
            // Copying the handler to a local first means a listener that unsubscribes between the
            // null test and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler ch = PropertyChanged;
            if (ch != null) ch(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        public override string ToString()
        {
            // When a Function is set, its Name and Alias are shown joined with no separator;
            // otherwise FunctionID is shown.
            return String.Format("CommandState (ID: {0}, Type: {1}, ActID: {2}, Group: {3}, FuncID: {4}, Prio: {5}, Pos: {6})", ID, Type, ActuatorID, GroupID, (Function != null ? Function.Name + Function.Alias : FunctionID), Priority, Position);
        }

    }

    public class FunctionStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields are written directly here, so no notifications are raised and no flags are
        /// computed until CommandStates is assigned.
        /// </summary>
        public FunctionStatus(string groupID, string functionID)
        {
            this.groupID = groupID;
            this.functionID = functionID;
        }

        private string functionID;
        private string groupID;
        public string FunctionID
        {
            get { return functionID; }
            set
            {
                functionID = value;
                Changed("FunctionID");
            }
        }
        public string GroupID
        {
            get { return groupID; }
            set
            {
                groupID = value;
                Changed("GroupID");
            }
        }

        IEnumerable<CommandState> commandStates;
        bool isActive;
        bool isTestActive;
        bool isGoingActive;
        bool isGoingInactive;


        public IEnumerable<CommandState> CommandStates
        {
            get { return commandStates; }
            set
            {
                commandStates = value;
                // The flags are a snapshot taken at assignment: later changes to the contained
                // states do not update them. Each Any call enumerates the sequence anew.
                if (commandStates != null)
                {
                    // OnTime 0 counts as active here, while CommandState.IsCommandActive needs a
                    // negative OnTime. The function flag is not consulted.
                    IsActive = commandStates.Any(c => c.OnTime <= 0);
                    IsTestActive = commandStates.Any(c => c.IsFunctionActive);
                    // Going active means the flag is set while OnTime is still positive; going
                    // inactive means the flag is cleared while OffTime is still positive.
                    IsGoingActive = commandStates.Any(c => c.IsFunctionActive && c.OnTime > 0);
                    IsGoingInactive = commandStates.Any(c => !c.IsFunctionActive && c.OffTime > 0);
                }
                else
                {
                    // A null collection clears every flag instead of keeping the earlier values.
                    IsActive = false;
                    IsTestActive = false;
                    IsGoingActive = false;
                    IsGoingInactive = false;
                }
                Changed("CommandStates");
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                Changed("IsActive");
            }
        }

        public bool IsTestActive
        {
            get { return isTestActive; }
            set
            {
                isTestActive = value;
                Changed("IsTestActive");
            }
        }

        public bool IsGoingActive
        {
            get { return isGoingActive; }
            set
            {
                isGoingActive = value;
                Changed("IsGoingActive");
            }
        }

        public bool IsGoingInactive
        {
            get { return isGoingInactive; }
            set
            {
                isGoingInactive = value;
                Changed("IsGoingInactive");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler ch = PropertyChanged;
            if (ch != null) ch(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
