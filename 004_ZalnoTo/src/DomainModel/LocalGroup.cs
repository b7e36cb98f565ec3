using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;


namespace ZalnoTo.DomainModel
{
	/// <summary>
	/// Local group class
	/// </summary>
	public class LocalGroup : Group
	{
		#region Variables

		/// <summary>
		/// Groups which can be controlled by the local group.
		/// </summary>
		private ObservableCollection<Group> controlledGroups = new ObservableCollection<Group>();

		#endregion Variables //

		#region Init

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="buco">The BuCo</param>
		public LocalGroup(BuCo buco)
			: base(buco)
		{
			// Set after the base constructor runs, so the base sees its own default Type during
			// construction.
			Type = GroupType.Local;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="buco">The BuCo</param>
		/// <param name="id">Group ID</param>
		public LocalGroup(BuCo buco, string id)
			: base(buco, id)
		{
			Type = GroupType.Local;
		}

		/// <summary>
		/// Destructor, detaches from the controlled groups.
		/// </summary>
		~LocalGroup()
		{
			foreach (Group g in ControlledGroups)
			{
				g.ActuatorAdded -= new Action<Actuator, Group>(ActuatorGroups_Added);
			}
		}

		#endregion Init //

		#region Properties

		/// <summary>
		/// Groups which can be controlled by the local group.
		/// </summary>
		public IEnumerable<Group> ControlledGroups
		{
			get
			{
				return controlledGroups;
			}
		}

		/// <summary>
		/// Gets the controlled group IDs as a 
		/// serialized string of IDs. Use for serialization only.
		/// </summary>
		public string ControlledGroupIDs
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (Group g in controlledGroups)
				{
					// Groups "A" and "B" give "A;B"; no groups give an empty string.
					sb.AppendFormat("{0}{1}", (sb.Length > 0 ? ";" : ""), g.ID);
				}
				return sb.ToString();
			}
			set
			{
				// Iterates a copy because RemoveGroup removes from controlledGroups. Enumerating
				// the collection itself while it changes would throw InvalidOperationException.
				foreach (Group g in controlledGroups.ToList())
				{
					RemoveGroup(g);
				}

				// Every existing group is removed before parsing, so the result holds only the
				// listed IDs that exist in BuCo.Groups. Unknown IDs are skipped silently.
				string[] gruops = value.Split(';');
				foreach (string gid in gruops)
				{
					Group g = this.BuCo.Groups.FirstOrDefault(gr => gr.ID == gid);
					// AddGroup does not check for duplicates, so a repeated ID adds the group and
					// its event subscription again.
					if (g != null) AddGroup(g);
				}
			}
		}

		/// <summary>
		/// Individual actuators which are controlled by the local group.
		/// </summary>
		public IEnumerable<Actuator> IndividualActuators
		{
			// Except returns distinct actuators by their equality, minus every actuator that
			// belongs to a controlled group.
			get { return Actuators.Except(ControlledGroups.SelectMany(g => g.Actuators)); }
		}

		/// <summary>
		/// Gets the remote control for this local group,
		/// Returns null if the remote can not be found.
		/// </summary>
		public Remote Remote
		{
			// Searched on every access, and the command methods read it twice. If several remotes
			// share this ID, the first one wins.
			get { return BuCo.Remotes.FirstOrDefault(r => r.LocalGroupID == this.ID); }
		}

		/// <summary>
		/// The floor name of the corresponding Remote
		/// </summary>
		public string Floor
		{
			get { return Remote == null ? "" : Remote.Floor; }
		}

		/// <summary>
		/// The room name of the corresponding Remote.
		/// </summary>
		public string Room
		{
			get { return Remote == null ? "" : Remote.Room; }
		}

		#endregion Properties //

		#region Group methods

		/// <summary>
		/// Adds a group to the local group.
		/// All actuators in the group will be added to the local group as well.
		/// </summary>
		/// <param name="group">BuCo Group</param>
		public void AddGroup(Group group)
		{
			controlledGroups.Add(group);

			// Keeps actuators added to the group later flowing into this local group through
			// ActuatorGroups_Added.
			group.ActuatorAdded += new Action<Actuator, Group>(ActuatorGroups_Added);

			foreach (Actuator act in group.Actuators)
			{
				AddActuator(act, true);
			}

			Changed("ControlledGroups");
			Changed("Actuators");
		}

		/// <summary>
		/// Remove a group from the local group.
		/// All actuators in the group will be removed as well. 
		/// </summary>
		/// <param name="group">BuCo Group</param>
		public void RemoveGroup(Group group)
		{
			controlledGroups.Remove(group);

			// Unsubscribing with a new delegate instance works because delegate equality compares
			// target and method.
			group.ActuatorAdded -= new Action<Actuator, Group>(ActuatorGroups_Added);

			foreach (Actuator act in group.Actuators)
			{
				RemoveActuator(act, true);
			}

			Changed("ControlledGroups");
			Changed("Actuators");
		}

		/// <summary>
		/// Method to add group actuators if a new actuator command is the first one added for an actuator
		/// </summary>
		/// <param name="act">Actuator added</param>
		/// <param name="grp">Group to which the actuator was added</param>
		private void ActuatorGroups_Added(Actuator act, Group grp)
		{
			// Adds only if the group raising the event is a controlled group or a direct child of
			// one, one level deep. It also adds only if no actuator with the same ID is already
			// present, which prevents duplicates across overlapping groups.
			if ( (from g in ControlledGroups.Concat(ControlledGroups.SelectMany(gr => gr.ChildGroups))
				  where g.ID == grp.ID select g).Any() && !(from a in Actuators where a.ID == act.ID select a).Any())
			{
				AddActuator(act, true);
			}
		}

		#endregion Group methods //

		#region Actuator methods

		/// <summary>
		/// Sends a move up command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool MoveUp(IBuCoController controller)
		{
			// Returns false without sending anything when no remote exists. Callers cannot tell
			// that apart from a failed command.
			return Remote != null && Remote.MoveUp(controller);
		}

		/// <summary>
		/// Sends a move down command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool MoveDown(IBuCoController controller)
		{
			return Remote != null && Remote.MoveDown(controller);
		}

		/// <summary>
		/// Sends a move to position command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <param name="pos">Prosent position</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool MoveToPosition(IBuCoController controller, int pos)
		{
			return Remote != null && Remote.MoveToPosition(controller, pos);
		}

		/// <summary>
		/// Sends a stop command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool Stop(IBuCoController controller)
		{
			return Remote != null && Remote.Stop(controller);
		}

		/// <summary>
		/// Sends a lock command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool Lock(IBuCoController controller)
		{
			return Remote != null && Remote.Lock(controller);
		}

		/// <summary>
		/// Sends a unlock command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool UnLock(IBuCoController controller)
		{
			return Remote != null && Remote.UnLock(controller);
		}

		/// <summary>
		/// Checks if the local groups actuators are locked.
		/// </summary>
		/// <returns>true if the actuators are locked</returns>
		public override bool IsLocked(IBuCoController controller)
		{
			// With no remote this reports false, the same as unlocked.
			return Remote != null && Remote.IsLocked(controller);
		}

		/// <summary>
		/// Sets the local groups actuators in auto mode
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool SetAutoMode(IBuCoController controller)
		{
			return Remote != null && Remote.SetAutoMode(controller);
		}

		/// <summary>
		/// Sets the local groups actuators in manual mode
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool SetManuMode(IBuCoController controller)
		{
			return Remote != null && Remote.SetManuMode(controller);
		}

		/// <summary>
		/// Sends a wink command to the local groups remoute control.
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool Wink(IBuCoController controller)
		{
			return Remote != null && Remote.Wink(controller);
		}

		/// <summary>
		/// Checks if the local groups actuators are in manual mode
		/// </summary>
		/// <param name="controller">The BuCoController</param>
		/// <returns>true if the comand was success false otherwise.</returns>
		public override bool IsManuMode(IBuCoController controller)
		{
			return Remote != null && Remote.IsManuMode(controller);
		}

		#endregion Actuator methods //
	}
}
