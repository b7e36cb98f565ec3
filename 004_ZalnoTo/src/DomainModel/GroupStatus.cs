using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace ZalnoTo.DomainModel
{
	/// <summary>
	/// Class containing information about the group status.
	/// The active command state with the lowest priority value decides
	/// the groups active function and auto position.
	/// </summary>
	public class GroupStatus : INotifyPropertyChanged
	{
		#region Variables

		/// <summary>
		/// Used to make the actuator statuses to make handling class
		/// thread safe when reading and writing actuator statuses.
		/// </summary>
		private object commandStateLock = new object();

		/// <summary>
		/// The BuCoController
		/// </summary>
		private IBuCoController controller;

		/// <summary>
		/// The group name
		/// </summary>
		private string groupID;

		/// <summary>
		/// All actuator commands
		/// </summary>
		private IEnumerable<CommandState> commandStates;

		/// <summary>
		/// The function of the active command state with the lowest priority value.
		/// </summary>
		private Function activeFunction;

		/// <summary>
		/// The position value of the active command state with the lowest priority value.
		/// </summary>
		private int autoPosition;

		/// <summary>
		/// Is the group partly controlled by the local buttons.
		/// </summary>
		private bool isPartlyLocallyControlled;

		/// <summary>
		/// Is the group controlled by the local buttons.
		/// </summary>
		private bool isLocallyControlled;

		/// <summary>
		/// Is the group(s) actuator blocked.
		/// </summary>
		private bool isBlocked;

		/// <summary>
		/// Is the group(s) actuator security blocked.
		/// </summary>
		private bool isSecurityBlocked;

		/// <summary>
		/// Is the group(s) actuator manually blocked.
		/// </summary>
		private bool isManuallyBlocked;

		/// <summary>
		/// Is the group(s) actuator partly manually blocked
		/// </summary>
		private bool isPartlyManuallyBlocked;

		/// <summary>
		/// Is the group(s) actuator partly local control disabled.
		/// </summary>
		private bool isPartlyLocalControlDisabled;

		/// <summary>
		/// Is the group(s) actuator local control disabled.
		/// </summary>
		private bool isLocalControlDisabled;

		/// <summary>
		/// Is the group(s) actuator secondary functions blocked.
		/// </summary>
		private bool isSecFuncBlocked;

		#endregion  Variables //

		#region Named Event Handlers

		/// <summary>
		/// Event meethod for INotifyPropertyChanged
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Named Event Handlers //

		#region Properties

		/// <summary>
		/// The group name
		/// </summary>
		public string GroupID
		{
			set
			{
				groupID = value;
				Changed("GroupID");
			}

			get
			{
				return groupID;
			}
		}

		/// <summary>
		/// Gets or sets the list of actuator statuses in the group.
		/// </summary>
		public IEnumerable<CommandState> CommandStates
		{
			set
			{
				lock (commandStateLock)
				{
					commandStates = value;
					if (commandStates != null)
					{
						// Only active states compete, and the lowest Priority value wins. OrderBy
						// is stable, so on a tie the state that comes first in the sequence wins.
						CommandState active = commandStates.Where(c => c.IsActive).OrderBy(cc => cc.Priority).FirstOrDefault();
						// int.MinValue means no active state; AutoPositionValue shows it as "-".
						AutoPosition = active != null ? active.Position : int.MinValue;
						ActiveFunction = active != null ? active.Function : null;
					}
					else
					{
						AutoPosition = int.MinValue;
						ActiveFunction = null;
					}
					// Runs inside the lock after the active fields are set, so a concurrent setter
					// cannot interleave its flags with these values.
					SetLocalStatus();
					// Raised last, so listeners reading CommandStates see the derived properties
					// already updated. All change events fire while the lock is held, so handlers
					// run under it.
					Changed("CommandStates");
				}
			}

			get
			{
				return commandStates;
			}
		}

		/// <summary>
		/// Gets or sets the active function.
		/// </summary>
		public Function ActiveFunction
		{
			set
			{
				activeFunction = value;
				Changed("ActiveFunction");
				Changed("ActiveFunctionName");
			}

			get
			{
				return activeFunction;
			}
		}

		/// <summary>
		/// Gets the active function name.
		/// </summary>
		public string ActiveFunctionName
		{
			get
			{
				Function fc = ActiveFunction;
				if (fc != null)
				{
					// Name "Sun" with Alias "East" gives "Sun East"; an empty or null alias gives
					// just "Sun".
					return String.Format("{0}{1}{2}", fc.Name, String.IsNullOrEmpty(fc.Alias) ? "" : " ", fc.Alias);
				}
				return "-";
			}
		}

		/// <summary>
		/// Gets or sets the auto position.
		/// </summary>
		public int AutoPosition
		{
			set
			{
				autoPosition = value;
				Changed("AutoPosition");
				Changed("AutoPositionValue");
			}

			get
			{
				return autoPosition;
			}
		}

		/// <summary>
		/// Gets the auto position value.
		/// </summary>
		public string AutoPositionValue
		{
			get
			{
				// 0 and above show as the number, -1 shows "Stop", -2 "Secure" and -3 "Wink". Any
				// other negative, including int.MinValue, shows "-".
				if (autoPosition >= 0) return autoPosition.ToString();
				if (autoPosition == Actuator.PositionStop) return "Stop";
				if (autoPosition == Actuator.PositionSecure) return "Secure";
				if (autoPosition == Actuator.PositionWink) return "Wink";
				return "-";
			}
		}

		/// <summary>
		/// Is the group partly controlled by the local buttons.
		/// </summary>
		public bool IsPartlyLocallyControlled
		{
			set { isPartlyLocallyControlled = value; Changed("IsPartlyLocallyControlled"); }
			get { return isPartlyLocallyControlled; }
		}

		/// <summary>
		/// Is the group controlled by the local buttons.
		/// </summary>
		public bool IsLocallyControlled
		{
			set { isLocallyControlled = value; Changed("IsLocallyControlled"); }
			get { return isLocallyControlled; }
		}

		/// <summary>
		/// Is the group(s) actuator blocked.
		/// </summary>
		public bool IsBlocked
		{
			set { isBlocked = value; Changed("IsBlocked"); }
			get { return isBlocked; }
		}

		/// <summary>
		/// Is the group(s) actuator security blocked.
		/// </summary>
		public bool IsSecurityBlocked
		{
			set { isSecurityBlocked = value; Changed("IsSecurityBlocked"); }
			get { return isSecurityBlocked; }
		}

		/// <summary>
		/// Is the group(s) actuator manually blocked.
		/// </summary>
		public bool IsManuallyBlocked
		{
			set { isManuallyBlocked = value; Changed("IsManuallyBlocked"); }
			get { return isManuallyBlocked; }
		}

		/// <summary>
		/// Is the group(s) actuator partly manually blocked
		/// </summary>
		public bool IsPartlyManuallyBlocked
		{
			set { isPartlyManuallyBlocked = value; Changed("IsPartlyManuallyBlocked"); }
			get { return isPartlyManuallyBlocked; }
		}

		/// <summary>
		/// Is the group(s) actuator partly local control disabled.
		/// </summary>
		public bool IsPartlyLocalControlDisabled
		{
			set { isPartlyLocalControlDisabled = value; Changed("IsPartlyLocalControlDisabled"); }
			get { return isPartlyLocalControlDisabled; }
		}

		/// <summary>
		/// Is the group(s) actuator local control disabled.
		/// </summary>
		public bool IsLocalControlDisabled
		{
			set { isLocalControlDisabled = value; Changed("IsLocalControlDisabled"); }
			get { return isLocalControlDisabled; }
		}

		/// <summary>
		/// Is the group(s) actuator secondary functions blocked.
		/// </summary>
		public bool IsSecFuncBlocked
		{
			set { isSecFuncBlocked = value; Changed("IsSecFuncBlocked"); }
			get { return isSecFuncBlocked; }
		}

		/// <summary>
		/// Gets the group actuator errors. 
		/// </summary>
		public IEnumerable<SystemAnomaly> Errors
		{
			get
			{
				// Computed from the running config on every read and never cached. No change event
				// is raised for it. Distinct merges causes shared by several actuators, using
				// SystemAnomaly equality.
				return (from g in controller.RunningConfig.Groups
						where g.ID == GroupID
						from gr in g.Actuators
						where (gr.State != null && gr.State.ErrorCause != null)
						select gr.State.ErrorCause).Distinct();
			}
		}

		#endregion Properties //

		#region Init

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="groupID">Group name</param>
		/// <param name="controller">The BuCoController</param>
		public GroupStatus(string groupID, IBuCoController controller)
		{
			this.groupID = groupID;
			this.controller = controller;
		}

		#endregion Init //

		#region Local status

		/// <summary>
		/// Sets the local controll satus of the group.
		/// </summary>
		private void SetLocalStatus()
		{
			// If the group is not in the running config, every flag keeps its previous value.
			Group grp = controller.RunningConfig.Groups.TryGet(groupID);
			if (grp == null) return;

			// The "all" flags start true and any actuator without the condition clears them. The
			// "partly" flags start false and any actuator with the condition sets them.
			bool isPartlyLocallyControlled = false,
					isLocallyControlled = true,
					isPartlyManuallyBlocked = false,
					isManuallyBlocked = true,
					isSecurityBlocked = false,
					isPartlyLocalControlDisabled = false,
					isLocalControlDisabled = true,
					isSecFuncBlocked = false;

			foreach (Actuator a in grp.Actuators)
			{
				ActuatorState st = a.State;
				if (st == null)
				{
					isLocallyControlled = false;
					isManuallyBlocked = false;
					isLocalControlDisabled = false;
					continue;
				}

				if (st.CommandStates != null)
				{
					if (st.CommandStates.Any(cs => cs.Type == CommandStateType.Local))
					{
						isPartlyLocallyControlled = true;
					}
					else
					{
						isLocallyControlled = false;
					}
				}
				else
				{
					isLocallyControlled = false;
				}

				if (st.CommandStates != null)
				{
					// Manual block is a Block state with priority from 13000 up to, but not
					// including, DefaultRemotePriority. With DefaultRemotePriority 20000 that is
					// 13000 to 19999.
					if (st.CommandStates.Any(cs => cs.Type == CommandStateType.Block && cs.Priority >= 13000 && cs.Priority < grp.BuCo.DefaultRemotePriority))
					{
						isPartlyManuallyBlocked = true;
					}
					else
					{
						isManuallyBlocked = false;
					}
				}
				else
				{
					isManuallyBlocked = false;
				}

				if (st.CommandStates != null)
				{
					// Security block is a Block state with priority strictly between 3000 and
					// 12999 inclusive, that is 3001 to 12999.
					if (st.CommandStates.Any(cs => cs.Type == CommandStateType.Block && cs.Priority < 13000 && cs.Priority > 3000))
					{
						isSecurityBlocked = true;
					}
				}

				if (st.CommandStates != null)
				{
					// Any command state type counts here, not only Block, as long as its priority
					// is below 13000.
					if (st.CommandStates.Any(cs => cs.Priority < 13000))
					{
						isSecFuncBlocked = true;
					}
				}

				if (st.IsLocalControlDisabled)
				{
					isPartlyLocalControlDisabled = true;
				}
				else
				{
					isLocalControlDisabled = false;
				}

			}
			IsPartlyLocallyControlled = isPartlyLocallyControlled;
			// An empty group leaves the "all" flags true and the "partly" flags false. Gating on
			// the partly flag turns that into false, so a full flag is true only if at least one
			// actuator matched and none failed.
			IsLocallyControlled = isPartlyLocallyControlled ? isLocallyControlled : false;
			IsPartlyManuallyBlocked = isPartlyManuallyBlocked;
			IsManuallyBlocked = isPartlyManuallyBlocked ? isManuallyBlocked : false;
			IsSecurityBlocked = isSecurityBlocked;
			// Reads the properties just assigned above, so it must stay after IsSecurityBlocked
			// and IsManuallyBlocked are set.
			IsBlocked = IsSecurityBlocked || IsManuallyBlocked;
			IsPartlyLocalControlDisabled = isPartlyLocalControlDisabled;
			IsLocalControlDisabled = isPartlyLocalControlDisabled ? isLocalControlDisabled : false;
			IsSecFuncBlocked = isSecFuncBlocked;
		}

		#endregion Local status //

		#region Sendt changed event

		/// <summary>
		/// Sends the PropertyChanged for the input proerty.
		/// </summary>
		/// <param name="property">Property name</param>
		private void Changed(string property)
		{
			// Copied to a local so a handler removed between the check and the call cannot leave
			// it null.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler == null) return;
			handler(this, new PropertyChangedEventArgs(property));
		}

		#endregion Sendt changed event // 
	}
}
