/*
 * Models a BuCo remote control for binding and drawing, and every setter raises a change
 * notification, also for the derived properties that read the changed value. The remote's
 * actuators come from a group: LocalGroupID names an entry in the BuCo's Groups. The drawing,
 * status and wink members look that group up without creating it, while the LocalGroup property
 * creates it on demand for remotes listed in the BuCo. Movement commands go to the controller as
 * remote commands carrying this remote, status queries read the local group's status, and
 * RemoteType decides which scripts the remote runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A remote control (physical or emulated). It drives the actuators of its local group, which
    /// it names by LocalGroupID.
    /// </summary>
    public class Remote : ModelObject, IDrawingLocation, IManualControl
    {
        #region Properties

        /// <summary>
        /// Null is accepted here; Switch and the local group lookups then give null or nothing.
        /// </summary>
        public BuCo BuCo { get; private set; }

        private string hardwareID = "";
        public string HardwareID
        {
            get { return hardwareID; }
            set { hardwareID = value; Changed("HardwareID"); }
        }

        private string scriptID = "";
        public string ScriptID
        {
            get { return scriptID; }
            set { scriptID = value; Changed("ScriptID"); }
        }

        private string localGroupID = "";
        public string LocalGroupID
        {
            get { return localGroupID; }
            // Also raises LocalGroup so bound views re-read it, and that read can create a group
            // when the new ID names none.
            set { localGroupID = value; Changed("LocalGroupID"); Changed("LocalGroup"); }
        }

        private ActuatorCharacteristics characteristics;
        public ActuatorCharacteristics Characteristics
        {
            get { return characteristics; }
            set { characteristics = value; Changed("Characteristics"); }
        }

        private RemoteType remoteType;
        public RemoteType RemoteType
        {
            get { return remoteType; }
            // ScriptType is derived from RemoteType, so its notification is raised here too.
            set { remoteType = value; Changed("RemoteType"); Changed("ScriptType"); }
        }

        private bool emulated;
        public bool Emulated
        {
            get { return emulated; }
            set { emulated = value; Changed("Emulated"); }
        }

        private int timeout;
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; Changed("Timeout"); }
        }

        private RemoteConfigType configType;
        public RemoteConfigType ConfigType
        {
            get { return configType; }
            set { configType = value; Changed("ConfigType"); }
        }

        private string purpose = "";
        public string Purpose
        {
            get { return purpose; }
            set { purpose = value; Changed("Purpose"); }
        }

        private string owner = "";
        public string Owner
        {
            get { return owner; }
            set { owner = value; Changed("Owner"); }
        }

        private string room = "";
        public string Room
        {
            get { return room; }
            set { room = value; Changed("Room"); }
        }

        private string switchID = "";
        /// <summary>
        /// ID of the switch sensor the remote belongs to (ISB remotes and key switches).
        /// </summary>
        public string SwitchID
        {
            get { return switchID; }
            // Raises Switch as well, since the Switch getter resolves this ID.
            set { switchID = value; Changed("SwitchID"); Changed("Switch"); }
        }

        public Sensor Switch
        {
            // The first sensor of the BuCo whose ID equals SwitchID, or null with no BuCo or no
            // match; setting null stores an empty SwitchID.
            get { return BuCo == null ? null : BuCo.Sensors.FirstOrDefault(s => s.ID == SwitchID); }
            set { SwitchID = value == null ? "" : value.ID; }
        }

        /// <summary>
        /// The local group named by LocalGroupID. A remote of the BuCo that has none gets a new local
        /// group, so every remote in the configuration can be given actuators and groups.
        /// </summary>
        public LocalGroup LocalGroup
        {
            get
            {
                // Reading this property has a side effect. Example: a remote with ID "R3", empty
                // Name and empty LocalGroupID that is in BuCo.Remotes gets a new local group named
                // "R3" whose ID is stored, so the next read finds it. A remote not in BuCo.Remotes
                // gets null and nothing is created.
                LocalGroup group = FindLocalGroup();
                if (group == null && BuCo != null && BuCo.Remotes.Contains(this))
                {
                    group = (LocalGroup)BuCo.CreateGroup(string.IsNullOrEmpty(Name) ? ID : Name, GroupType.Local, null);
                    LocalGroupID = group.ID;
                }
                return group;
            }
        }

        /// <summary>
        /// The type of the scripts this remote can run.
        /// </summary>
        public ScriptType ScriptType
        {
            get
            {
                // Example: SmartSwitch6 gives SmartSwitch and Virtual gives WebRemote; every other
                // type falls to Remote.
                switch (RemoteType)
                {
                    case RemoteType.Virtual:
                        return ScriptType.WebRemote;
                    case RemoteType.SmartSwitch3:
                    case RemoteType.SmartSwitch6:
                    case RemoteType.SmartSwitch3RTS:
                        return ScriptType.SmartSwitch;
                    default:
                        return ScriptType.Remote;
                }
            }
        }

        protected override IEnumerable<IModelObject> collection
        {
            // Gives the base class the BuCo's remotes as the set this remote belongs to.
            get { return BuCo.Remotes.Cast<IModelObject>(); }
        }

        #endregion

        #region IDrawingLocation

        double x;
        public double X
        {
            get { return x; }
            set { x = value; Changed("X"); }
        }

        double y;
        public double Y
        {
            get { return y; }
            set { y = value; Changed("Y"); }
        }

        double? width;
        public double? Width
        {
            get { return width; }
            set { width = value; Changed("Width"); }
        }

        double? height;
        public double? Height
        {
            get { return height; }
            set { height = value; Changed("Height"); }
        }

        double angle;
        public double Angle
        {
            get { return angle; }
            set { angle = value; Changed("Angle"); }
        }

        string floor = "";
        public string Floor
        {
            get { return floor; }
            set { floor = value; Changed("Floor"); }
        }

        string floorPlan;
        /// <summary>
        /// Falls back to the floor when no floor plan is set, as for actuators.
        /// </summary>
        public string FloorPlan
        {
            // Example: with floorPlan null and Floor "1" this returns "1"; only the FloorPlan
            // setter raises the FloorPlan notification.
            get { return !string.IsNullOrEmpty(floorPlan) ? floorPlan : Floor; }
            set { floorPlan = value; Changed("FloorPlan"); }
        }

        bool onFloorPlan;
        public bool OnFloorPlan
        {
            get { return onFloorPlan; }
            set { onFloorPlan = value; Changed("OnFloorPlan"); }
        }

        /// <summary>
        /// The actuators the remote controls.
        /// </summary>
        public IEnumerable<IDrawingLocation> RelatedItems
        {
            get
            {
                // Uses FindLocalGroup rather than LocalGroup, so drawing never creates a group;
                // without one the remote relates to no actuators.
                LocalGroup group = FindLocalGroup();
                if (group == null)
                    return Enumerable.Empty<IDrawingLocation>();
                return group.Actuators.Cast<IDrawingLocation>();
            }
        }

        #endregion

        #region Constructors

        public Remote(BuCo buCo)
        {
            BuCo = buCo;
            // ID and Name start empty rather than null, so ID comparisons and the naming fallback
            // in LocalGroup work on strings.
            ID = "";
            Name = "";
        }

        #endregion

        private LocalGroup FindLocalGroup()
        {
            // Also gives null when LocalGroupID names a group that is not a LocalGroup, because of
            // the as cast.
            if (BuCo == null || string.IsNullOrEmpty(LocalGroupID))
                return null;
            return BuCo.Groups.TryGet(LocalGroupID) as LocalGroup;
        }

        #region IManualControl

        // The commands go through the remote itself, so the device applies them with the remote's
        // priority and timeout. LocalGroup forwards its own commands here, so none of these may call
        // the local group's IManualControl members.

        public bool MoveUp(IBuCoController controller)
        {
            return controller.RemoteCommand(this, RemoteEventType.Press, RemoteCommandButtonType.Up);
        }

        public bool MoveDown(IBuCoController controller)
        {
            return controller.RemoteCommand(this, RemoteEventType.Press, RemoteCommandButtonType.Down);
        }

        public bool Stop(IBuCoController controller)
        {
            return controller.RemoteCommand(this, RemoteEventType.Press, RemoteCommandButtonType.Stop);
        }

        /// <summary>
        /// -1 leaves the other axis unchanged.
        /// </summary>
        public bool MoveToPosition(IBuCoController controller, int pos)
        {
            return controller.RemoteCommand(this, pos, -1);
        }

        public bool MoveToAngle(IBuCoController controller, int angle)
        {
            return controller.RemoteCommand(this, -1, angle);
        }

        public bool CanMove(IBuCoController controller)
        {
            LocalGroup group = FindLocalGroup();
            // Movement is reported possible only through an existing local group that itself
            // allows it.
            return group != null && group.CanMove(controller);
        }

        public bool Lock(IBuCoController controller)
        {
            // Returns false without using the controller; IsLocked reports the local group's
            // security block instead.
            return false;
        }

        public bool UnLock(IBuCoController controller)
        {
            return false;
        }

        public bool IsLocked(IBuCoController controller)
        {
            LocalGroup group = FindLocalGroup();
            // False when there is no local group or the group has no status yet.
            return group != null && group.Status != null && group.Status.IsSecurityBlocked;
        }

        public bool SetAutoMode(IBuCoController controller)
        {
            // Returns control to automatic through the controller's reset for this remote.
            return controller.ResetLocalToAutomatic(this);
        }

        public bool SetManuMode(IBuCoController controller)
        {
            // Both axes are -1, so the command moves nothing but is still sent as a remote command
            // for this remote.
            return controller.RemoteCommand(this, -1, -1);
        }

        public bool IsManuMode(IBuCoController controller)
        {
            // Reads the manual block from the local group's status, so without a group or status
            // the answer is false.
            LocalGroup group = FindLocalGroup();
            return group != null && group.Status != null && group.Status.IsManuallyBlocked;
        }

        public bool Wink(IBuCoController controller)
        {
            LocalGroup group = FindLocalGroup();
            // The group is winked, not the remote; with no local group the controller is not
            // called and the result is false.
            return group != null && controller.Wink(group);
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Any object that is not a Remote casts to null and so compares unequal.
            return Equals(obj as Remote);
        }

        /// <summary>
        /// Remotes are equal by ID, and hash by it, so a BuCo's Remotes keep one of each.
        /// </summary>
        public bool Equals(Remote obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            // Null gives false, and two distinct remotes with the same ID are equal.
            return obj != null && ID == obj.ID;
        }

        public override int GetHashCode()
        {
            // By reference, as the other model objects: the client edits the IDs of objects held in bound lists.
            return base.GetHashCode();
        }
    }
}
