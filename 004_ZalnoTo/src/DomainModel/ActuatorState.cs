/*
 * Holds the live state of one actuator as an observable object: setters go through Changed<T>,
 * which stores the value and raises PropertyChanged only when it differs. Setters also announce
 * the properties derived from them, so bindings to HasError, MovingDirection, ActiveFunctionName
 * and the Is* flags refresh when their inputs change. Assigning CommandStates drives a chain: it
 * picks the active command state, which sets ActiveFunction and announces the mode flags, and it
 * recomputes IsLocalControlDisabled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    public class ActuatorState : INotifyPropertyChanged
    {
        private string actuatorID = "";
        private int currentPosition;
        private int targetPosition;
        private int currentAngle;
        private int targetAngle;
        private TimeSpan commandAge;
        private TimeSpan timeLeft;
        private ActuatorStatus status;
        private SystemAnomaly errorCause;
        private double speed;
        private MovingDirection movingDirection;

        private Function activeFunction;
        private IEnumerable<CommandState> commandStates;
        private CommandState activeCommandState;
        private bool isLocalControlDisabled;
        private bool isLocalControlDisabledGlobally;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ActuatorID
        {
            get { return actuatorID; }
            set { Changed<string>("ActuatorID", ref actuatorID, value); }
        }

        public int CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                // A position change can alter the direction, so it is recomputed and announced.
                if (Changed<int>("CurrentPosition", ref currentPosition, value))
                    UpdateMovingDirection(false);
            }
        }

        public int TargetPosition
        {
            get { return targetPosition; }
            set 
            {
                if (Changed<int>("TargetPosition", ref targetPosition, value))
                    UpdateMovingDirection(false);
            }
        }

        public int CurrentAngle
        {
            get { return currentAngle; }
            set { Changed<int>("CurrentAngle", ref currentAngle, value); }
        }

        public int TargetAngle
        {
            get { return targetAngle; }
            set { Changed<int>("TargetAngle", ref targetAngle, value); }
        }

        public TimeSpan CommandAge
        {
            get { return commandAge; }
            set { Changed<TimeSpan>("CommandAge", ref commandAge, value); }
        }

        public TimeSpan TimeLeft
        {
            get { return timeLeft; }
            set { Changed<TimeSpan>("TimeLeft", ref timeLeft, value); }
        }

        public ActuatorStatus Status
        {
            get { return status; }
            set
            {
                // HasError and ErrorCause depend on Status and are announced with it; the
                // direction is recomputed because only a moving status yields one.
                if (Changed<ActuatorStatus>("Status", ref status, value))
                {
                    Changed("HasError");
                    Changed("ErrorCause");
                    UpdateMovingDirection(false);
                }
            }
        }

        public SystemAnomaly ErrorCause
        {
            get { return errorCause; }
            set 
            {
                // Raises a notification only on a real change, like Changed<T>.
                if (errorCause != value)
                {
                    errorCause = value;
                    Changed("ErrorCause");
                }
            }
        }

        public double Speed
        {
            get
            {
                // The stored value is read back divided by 100: setting 250 reads as 2.5, while
                // change detection compares the raw stored value.
                return Convert.ToDouble(speed) / 100;
            }
            set { Changed<double>("Speed", ref speed, value); }
        }

        /// <summary>
        /// Status is neither ok nor moving
        /// </summary>

        public bool HasError
        {
            get
            {
                return ((Status != ActuatorStatus.Ok) && (Status != ActuatorStatus.Moving));
            }
        }

        /// <summary>
        /// Defaults to the time the instance was created.
        /// </summary>
        private DateTime time = DateTime.Now;

        public DateTime Time
        {
            get { return time; }

            set { Changed<DateTime>("Time", ref time, value); }
        }

        public MovingDirection MovingDirection
        {
            get
            {
                // With fromProperty true the update neither stores nor announces, so this getter
                // returns the direction last stored by a setter-triggered update.
                UpdateMovingDirection(true);

                return movingDirection;
            }
        }

        /// <summary>
        /// Only a Moving status with a target other than -1 gives a direction: a target above the
        /// current position is Down, below is Up, equal is Stopped. Example: target 80, current 30
        /// gives 50, so Down.
        /// </summary>
        private void UpdateMovingDirection(bool fromProperty)
        {
            MovingDirection direction = MovingDirection.Stopped;
            if (Status == ActuatorStatus.Moving && TargetPosition != -1)
            {
                int difference = TargetPosition - CurrentPosition;

                if (difference > 0)
                    direction = MovingDirection.Down;
                else if (difference < 0)
                    direction = MovingDirection.Up;
            }

            // Storing and notifying happen only when called from a setter.
            Changed("MovingDirection", ref movingDirection, direction, !fromProperty);
        }

        public Function ActiveFunction
        {
            get { return activeFunction; }
            set
            {
                if (Changed<Function>("ActiveFunction", ref activeFunction, value))
                {
                    Changed("ActiveFunctionName");
                    Changed("ErrorCause");
                }
            }
        }

        public string ActiveFunctionName
        {
            get
            {
                if (ActiveFunction == null)
                    return "-";
                return ActiveFunction.Name + " " + ActiveFunction.Alias;
            }
        }

        public IEnumerable<CommandState> CommandStates
        {
            get
            {
                return commandStates;
            }
            // Always stores the sequence without a notification of its own; ActiveCommandState
            // announces CommandStates when the active entry changes. The first entry with IsActive
            // wins, and none active gives null. A null sequence clears only ActiveFunction,
            // leaving ActiveCommandState and the local-disable flag as they were.
            set
            {
                commandStates = value;
                if (commandStates != null)
                {
                    var activeCommandState = commandStates.FirstOrDefault(c => c.IsActive);
                    ActiveCommandState = activeCommandState;                                        
                                      
                    this.IsLocalControlDisabled = commandStates.Any(c => c.Type == CommandStateType.LocalDisable);

                }
                else
                {
                    this.ActiveFunction = null;
                }
            }
        }

        public CommandState ActiveCommandState
        {
            get { return activeCommandState; }
            private set
            {
                // The function follows the active command state, and every flag derived from it is
                // announced.
                if (Changed<CommandState>("ActiveCommandState", ref activeCommandState, value))
                {
                    this.ActiveFunction = (activeCommandState != null) ? activeCommandState.Function : null;

                    Changed("CommandStates");
                    Changed("IsBlockedByPC");
                    Changed("IsBlockedByExternalSource");
                    Changed("IsManu");
                    Changed("IsLocal");
                    Changed("IsComfort");
                    Changed("IsSecurity");
                    Changed("IsCritical");
                }
            }
        }

        public bool IsBlockedByPC
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Type == CommandStateType.Block) && (cs.Priority < 13000));
            }
        }

        /// <summary>
        /// Independent of IsBlockedByPC: a block counts as external when its owner does not start
        /// with "PC_Client", so both can be true for the same command.
        /// </summary>
        public bool IsBlockedByExternalSource
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Type == CommandStateType.Block) && !cs.FuncOwner.StartsWith("PC_Client"));
            }
        }

        /// <summary>
        /// Each mode flag tests a priority band where FIRST is the upper and LAST the lower bound,
        /// both inclusive; all are false when no command state is active.
        /// </summary>
        public bool IsManu
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Priority <= CommandState.FIRST_MANU_PRIORITY) && (cs.Priority >= CommandState.LAST_MANU_PRIORITY));
            }
        }

        public bool IsLocal
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Priority <= CommandState.FIRST_LOCAL_PRIORITY) && (cs.Priority >= CommandState.LAST_LOCAL_PRIORITY));
            }
        }

        public bool IsSecurity
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Priority <= CommandState.FIRST_SECURITY_PRIORITY) && (cs.Priority >= CommandState.LAST_SECURITY_PRIORITY));
            }
        }

        public bool IsCritical
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Priority <= CommandState.FIRST_CRITICAL_PRIORITY) && (cs.Priority >= CommandState.LAST_CRITICAL_PRIORITY));
            }
        }

        public bool IsComfort
        {
            get
            {
                var cs = ActiveCommandState;
                return ((cs != null) && (cs.Priority <= CommandState.FIRST_COMFORT_PRIORITY) && (cs.Priority >= CommandState.LAST_COMFORT_PRIORITY));
            }
        }

        /// <summary>
        /// The global flag overrides the per-actuator one. The per-actuator flag is still stored
        /// and announced while the global flag is set, though the read value stays true.
        /// </summary>
        public bool IsLocalControlDisabled
        {
            get
            {
                if (this.isLocalControlDisabledGlobally)
                    return true;

                return this.isLocalControlDisabled;
            }
            set 
            {
                if (this.isLocalControlDisabled != value)
                {
                    this.isLocalControlDisabled = value;
                    Changed("IsLocalControlDisabled");
                } 
            }
        }

        public bool IsLocalControlDisabledGlobally
        {
            get
            {
                return isLocalControlDisabledGlobally;
            }
            set
            {
                // Also announces IsLocalControlDisabled, whose read value depends on this flag.
                if (this.isLocalControlDisabledGlobally != value)
                {
                    this.isLocalControlDisabledGlobally = value;
                    Changed("IsLocalControlDisabledGlobally");
                    Changed("IsLocalControlDisabled");
                }
            }
        }

        /// <summary>
        /// Sets the field directly, so construction raises no notification.
        /// </summary>
        public ActuatorState(string actuatorID)
        {
            this.actuatorID = actuatorID;
        }

        #region public methods

        #region Equals and GetHashCode implementation
        public override bool Equals(object obj)
        {
            return Equals(obj as ActuatorState);
        }

        /// <summary>
        /// Compares only positions, remaining time and status; ID, angles, speed and command states
        /// are ignored.
        /// </summary>
        public bool Equals(ActuatorState obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (ReferenceEquals(obj, null))
                return false;

            if ((CurrentPosition != obj.CurrentPosition) ||
                (TargetPosition != obj.TargetPosition) ||
                (TimeLeft != obj.TimeLeft) ||
                (Status != obj.Status))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            // TimeLeft.Seconds is only the seconds component, so 1 minute 30 seconds prints as
            // 30s.
            return Status + " (" + CurrentPosition + " -> " + TargetPosition + ") TimeLeft: " + TimeLeft.Seconds + "s";
        }

        #endregion

        #region property changed notification

        /// <summary>
        /// Uses object.Equals, so nulls and boxed values compare by value. Returns true whenever
        /// the values differ, even when setValue is false and nothing is stored; callers use this
        /// to decide whether dependent updates are needed.
        /// </summary>
        private bool Changed<T>(string property, ref T oldValue, T newValue, bool setValue = true)
        {
            if (Equals(newValue, oldValue))
                return false;

            if (setValue)
            {
                oldValue = newValue;
                Changed(property);
            }

            return true;
        }

        private void Changed(string property)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
