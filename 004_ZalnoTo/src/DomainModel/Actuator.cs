/*
 * Models one actuator that belongs to a BuCo: its identity, motor settings, facade placement,
 * drawing location and group membership, with each setter raising change notifications for itself
 * and for the derived properties that read it. The BuCo-taking constructors run Initialize, which
 * creates the Groups collection and hooks handlers that, when a comfort, security or facade group
 * is added, remove an earlier different group of that type; the parameterless constructor leaves
 * Groups null. Floor, Direction and FacadeName defer to the facade group once one is present. Copy
 * and the static Replace move actuators between BuCos by round-tripping them through
 * ActuatorFormat and ActuatorMetadataFormat strings. The action methods turn manual, security and
 * mode requests into IBuCoController Block and UnBlock calls, and ActuatorIDEqual compares
 * actuators by ID alone.
 */
using ZalnoTo.Formats;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace ZalnoTo.DomainModel
{
    public class Actuator : ModelObject, IDrawingLocation, IManualControl
    {


        #region statics

        /// <summary>
        /// Inside end products; Unknown is in all three lists so it always survives the
        /// inside/outside filter in AllowedEndProducts.
        /// </summary>
        static ActuatorType[] internalEndProducts = { ActuatorType.Unknown, ActuatorType.VenetianBlind, ActuatorType.InteriorBlind, ActuatorType.LouvreBlind,
                                                       ActuatorType.CurtainTrack };

        static ActuatorType[] externalEndProducts = { ActuatorType.Unknown, ActuatorType.RollingShutter, ActuatorType.HorizontalAwning, ActuatorType.VerticalAwning,
                                                      ActuatorType.ExternalVenetianBlind };

        /// <summary>
        /// Candidates for the motor types handled in AllowedEndProducts; LouvreBlind and
        /// CurtainTrack are absent here, so an inside actuator with such a motor is never offered
        /// them.
        /// </summary>
        static ActuatorType[] handledEndProducts = { ActuatorType.Unknown, ActuatorType.RollingShutter, ActuatorType.HorizontalAwning, ActuatorType.VerticalAwning,
                                                      ActuatorType.ExternalVenetianBlind, ActuatorType.VenetianBlind, ActuatorType.InteriorBlind };


        /// <summary>
        /// Membership tests against the lists above; Unknown counts as both internal and external.
        /// </summary>
        public static bool IsEndProductInternal(ActuatorType ep)
        {
            return internalEndProducts.Contains(ep);
        }

        public static bool IsEndProductExternal(ActuatorType ep)
        {
            return externalEndProducts.Contains(ep);
        }

        /// <summary>
        /// Puts newActuator in oldActuator's place inside oldActuator's BuCo and returns the
        /// instance that ends up in that BuCo's actuator list, which may be a copy or an actuator
        /// already listed with the same ID rather than the argument.
        /// </summary>
        public static Actuator Replace(Actuator oldActuator, Actuator newActuator)
        {
            // All work targets the old actuator's BuCo. The hardware and IPIO are reached through
            // newActuator.Hardware, which searches newActuator's own BuCo, so they must be copied
            // before newActuator is replaced by its copy below.
            var buco = oldActuator.BuCo;

            // Add the hardware to the new buco if it doesn't exist
            if(!buco.Hardware.Any(hw=>newActuator.HardwareID==hw.ID))
            {
                // if there are IPIOs missing then add them (i.e. only the thermometers have an IPIO)
                if(!buco.IPIOs.Any(ip=>newActuator.Hardware.IPIO_ID==ip.ID))
                    buco.IPIOs.Add(newActuator.Hardware.IPIO.Copy(buco));

                // now add the hw itself
                buco.Hardware.Add(newActuator.Hardware.Copy(buco));
            }


            // Replace the actuator, we need to copy the actuator to the newBuco
            // as it might have a different indexer object
            if (newActuator.BuCo != buco)
                newActuator = newActuator.Copy(buco);


            // Check if the actuator already is in the address book
            if (!buco.Actuators.Contains(newActuator, ActuatorIDEqual.Default))
            {
                buco.Actuators.Add(newActuator);
            }
            else
            {
                // An actuator with this ID is already listed, so that existing instance receives
                // the metadata, name and groups, and the passed-in object is dropped.
                newActuator = buco.Actuators.First(a => a.id == newActuator.ID);
            }



            // Transfer the facade/security definition
            var mdf = new ActuatorMetadataFormat(true);
            // The metadata goes through a string: Generate serialises it from the old actuator and
            // Parse applies it to the new instance.
            var str = mdf.Generate(oldActuator);
            mdf.Parse(str, newActuator);

            // Check Rename
            if (oldActuator.Name != oldActuator.ID)
                newActuator.Name = oldActuator.Name;


            // Add to all groups
            foreach (var group in oldActuator.Groups)
            {
                // The old actuator is still a member of these groups at this point; it leaves the
                // BuCo only after the loop.
                group.AddActuator(newActuator, true);
            }

            // Remove the old actuator last, we don't use RemoveAll in order to keep the buco
            // on the new actuator when the actuator is removed from groups
            buco.RemoveActuator(oldActuator);

            // Return new actuator
            return newActuator;
        }


        #endregion

        #region Properties

        private BuCo buCo;

        public BuCo BuCo
        {
            get
            {
                return buCo;
            }
            // Only Initialize assigns it. State and Status are notified too because both read
            // BuCo.Monitor.
            private set
            {
                buCo = value;
                Changed("BuCo");
                Changed("State");
                Changed("Status");
            }
        }

        // Identity on X10 level
        private string id;
        public override string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                Changed("ID");
                Changed("IsRenamed");
            }
        }

        // Name given by the user
        private string name;
        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                Changed("Name");
                Changed("IsRenamed");
            }
        }


        /// <summary>
        /// True when Name differs from ID; Replace uses the same test to decide whether to carry
        /// the name over, and both the ID and Name setters notify it.
        /// </summary>
        public bool IsRenamed
        {
            get
            {
                return ID != Name;
            }
        }

        // Optional parameter
        private string hardwareID;
        public string HardwareID
        {
            get
            {
                return hardwareID;
            }
            set
            {
                hardwareID = value;
                Changed("HardwareID");
                // Hardware is looked up by this ID, hence the second notification.
                Changed("Hardware");
            }
        }

        // Position for enabling secure position
        private int securePosition;
        public int SecurePosition
        {
            get
            {
                return securePosition;
            }
            set
            {
                securePosition = value;
                Changed("SecurePosition");
            }
        }

        private bool emulated;
        public bool Emulated
        {
            get
            {
                return emulated;
            }
            set
            {
                emulated = value;
                Changed("Emulated");
            }
        }





        private ActuatorMotorType motorType;
        public ActuatorMotorType MotorType
        {
            get
            {
                return motorType;
            }
            set
            {
                motorType = value;
                // EndProduct and AllowedEndProducts are notified because AllowedEndProducts
                // switches on the motor type; the stored EndProduct itself is not changed.
                Changed("MotorType");
                Changed("EndProduct");
                Changed("AllowedEndProducts");
            }
        }


        private ActuatorSDNNodeType nodeType;
        public ActuatorSDNNodeType NodeType
        {
            get
            {
                return nodeType;
            }
            set
            {
                nodeType = value;
                Changed("NodeType");
            }
        }


        // 24 | 120 | 230
        private byte voltage;
        public byte Voltage
        {
            get
            {
                return voltage;
            }
            set
            {
                voltage = value;
                Changed("Voltage");
            }
        }

        // 20 - 100%
        private byte torque;
        public byte Torque
        {
            get
            {
                return torque;
            }
            set
            {
                torque = value;
                Changed("Torque");
            }
        }

        /// <summary>
        /// 0 - 100%
        /// </summary>
        private byte speedMax;
        public byte SpeedMax
        {
            get
            {
                return speedMax;
            }
            set
            {
                speedMax = value;
                Changed("SpeedMax");
            }
        }


        /// <summary>
        /// 0 - 100%
        /// </summary>
        private byte speedMin;
        public byte SpeedMin
        {
            get
            {
                return speedMin;
            }
            set
            {
                speedMin = value;
                Changed("SpeedMin");
            }
        }




        /// <summary>
        /// 0 - 100%
        /// </summary>
        private byte speedUp;
        public byte SpeedUp
        {
            get
            {
                return speedUp;
            }
            set
            {
                speedUp = value;
                Changed("SpeedUp");
            }
        }

        /// <summary>
        /// 0 - 100%
        /// </summary>
        private byte speedDown;
        public byte SpeedDown
        {
            get
            {
                return speedDown;
            }
            set
            {
                speedDown = value;
                Changed("SpeedDown");
            }
        }


        /// <summary>
        /// 0 - 100%
        /// </summary>
        private byte speedSlow;
        public byte SpeedSlow
        {
            get
            {
                return speedSlow;
            }
            set
            {
                speedSlow = value;
                Changed("SpeedSlow");
            }
        }



        private bool turnDirection;
        public bool TurnDirection
        {
            get
            {
                return turnDirection;
            }
            set
            {
                turnDirection = value;
                Changed("TurnDirection");
            }
        }

        // Positions

        public const int PositionUp = 0;
        public const int PositionMid = 50;
        public const int PositionDown = 100;
        /// <summary>
        /// Negative values are command codes rather than positions; the action methods below pass
        /// PositionStop and PositionSecure in the position or angle argument of
        /// IBuCoController.Block.
        /// </summary>
        public const int PositionStop = -1;
        public const int PositionSecure = -2;
        public const int PositionWink = -3;
        public const int PositionStateMin = 50;

        public const int PositionTest = 50;

        private const int StateTimeout = 30;
        private const int StatePollTime = 1000;

        // Up Limit Position
        private int upLimit;
        public int UpLimit
        {
            get
            {
                return upLimit;
            }
            set
            {
                upLimit = value;
                Changed("UpLimit");
            }
        }



        // Down Limit Position
        private int downLimit;
        public int DownLimit
        {
            get
            {
                return downLimit;
            }
            set
            {
                downLimit = value;
                Changed("DownLimit");
            }
        }



        public IModelObjectCollection<Hardware> AvailableHardware { get; private set; }


        // Groups
        public Utilities.BindingCollection<Group> Groups { get; private set; }


        

        /// <summary>
        /// Each zone is the first group of that type in Groups; the Added handler removes an
        /// earlier group of the same type when a different one is added.
        /// </summary>
        public Group SecurityZone { get { return Groups.FirstOrDefault(g => g.Type == GroupType.Security); } }
        public Group ComfortZone { get { return Groups.FirstOrDefault(g => g.Type == GroupType.Comfort); } }


        /// <summary>
        /// Checks Groups for null because Initialize sets Floor and Direction before it creates
        /// Groups, and both setters read Facade; without the check construction would throw.
        /// </summary>
        public Facade Facade { get { return Groups!=null ? (Facade)Groups.FirstOrDefault(g => g.Type == GroupType.Facade) : null; } }

        private string facadeName;

        /// <summary>
        /// Returns the facade group's name whenever one is assigned; the stored value shows only
        /// when there is no facade, though it can be set at any time.
        /// </summary>
        public string FacadeName
        {
            get
            {
                if (Facade != null)
                    return Facade.Name;
                else
                    return facadeName;
            }
            set
            {
                facadeName = value;
                Changed("FacadeName");
            }
        }


        // Characteristics
        private ActuatorCharacteristics characteristics;
        public ActuatorCharacteristics Characteristics
        {
            get
            {
                return characteristics;
            }
            set
            {
                characteristics = value;
                Changed("Characteristics");
                Changed("Type");
            }
        }

        private List<byte> ippositions = new List<byte>();
        public List<byte> IPPositions
        {
            get
            {
                return ippositions;
            }
            set
            {
                ippositions = value;
            }
        }

        public Manufacturer ManufacturerID { get; set; }


        /// <summary>
        /// Searches the owning BuCo's hardware list by HardwareID; null when no entry matches.
        /// </summary>
        public Hardware Hardware { get { return BuCo.Hardware.FirstOrDefault(hw=>hw.ID==HardwareID); } }

        // Type is the actuator type
        private ActuatorType type;
        public ActuatorType Type
        {
            get
            {
                // An unset type (the enum's zero value) reads as RollingShutter, so IsMotor and
                // AllowedEndProducts see RollingShutter instead of zero; the setter still stores
                // whatever it is given.
                if (type == 0)
                    return ActuatorType.RollingShutter;
                else
                    return type;
            }
            set
            {
                type = value;
                Changed("Type");
                Changed("IsMotor");
                Changed("EndProduct");
                Changed("AllowedEndProducts");
            }
        }

        public ActuatorState State
        {
            get
            {
                // Null when the BuCo has no monitor, otherwise the monitor supplies this
                // actuator's live state; IsLocked, IsManuMode and CanMove all handle the null.
                if (BuCo.Monitor == null)
                    return null;

                return BuCo.Monitor.GetActuatorState(this);
            }
        }


        public ActuatorState Status { get { return State; } }


        private bool isInside;
        // Location id the actuator inside or outside?
        public bool IsInside
        {
            get
            {
                return isInside;
            }
            set
            {
                isInside = value;
                Changed("IsInside");
                // Flipping the location changes which end products pass the filter in
                // AllowedEndProducts.
                Changed("AllowedEndProducts");
                Changed("AllowedEndProductsUnused");
                Changed("EndProduct");
            }
        }

        /// <summary>
        /// Both start at -1; FacadeRow is also the floor number that Floor looks up in the facade.
        /// </summary>
        private int facadeRow = -1;
        private int facadeColumn = -1;


        public int FacadeRow
        {
            get
            {
                return facadeRow;
            }
            set
            {
                facadeRow = value;
                Changed("FacadeRow");
            }
        }

        public int FacadeColumn
        {
            get
            {
                return facadeColumn;
            }
            set
            {
                facadeColumn = value;
                Changed("FacadeColumn");
            }
        }


        public int NumLinkedOpenings { get { return LinkedOpenings.Count(); } }
        public bool IsLinked { get { return LinkedOpenings.Count() > 0; } }

        /// <summary>
        /// Holds the (row, column) cells sharing this actuator; AddLinkedOpening puts the
        /// actuator's own cell in first, and RemoveLink clears the list rather than leave a single
        /// entry.
        /// </summary>
        private List<KeyValuePair<int, int>> linkedOpenings = new List<KeyValuePair<int, int>>();
        public IEnumerable<KeyValuePair<int, int>> LinkedOpenings
        {
            get
            {
                return linkedOpenings;
            }
        }

        public string LinkedOpeningsString
        {
            get
            {
                // Each pair becomes "row,col;", so (2,3) and (2,4) give "2,3;2,4;" and an empty
                // list gives an empty string.
                string str = "";
                foreach (var item in LinkedOpenings)
                    str += "" + item.Key + "," + item.Value + ";";
                return str;
            }
            set
            {
                // Builds a fresh list and swaps it in whole: empty segments from repeated or
                // trailing separators are dropped, a segment without exactly two parts is skipped,
                // and int.Parse throws on a part that is not an integer, leaving the old list in
                // place.
                var newList = new List<KeyValuePair<int, int>>();
                var items = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in items)
                {
                    var data = item.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (data.Count() == 2)
                    {
                        var kvp = new KeyValuePair<int, int>(int.Parse(data[0]), int.Parse(data[1]));
                        newList.Add(kvp);
                    }
                }
                
                linkedOpenings = newList;
                Changed("LinkedOpenings");
                Changed("LinkedOpeningsString");
                Changed("IsLinked");
                Changed("NumLinkedOpenings");
            }
        }


        /// <summary>
        /// Removes cell (row, col) from the link set; does nothing, and raises no notifications,
        /// when the actuator is not linked.
        /// </summary>
        public void RemoveLink(int row, int col)
        {
            if (IsLinked)
            {
                if (FacadeRow == row && FacadeColumn == col)
                {
                    // If the removed cell is the actuator's own cell, the first other cell becomes
                    // its main position; e.g. own cell (1,1) with links [(1,1),(1,2)] and
                    // RemoveLink(1,1) moves it to (1,2).
                    var newMain = LinkedOpenings.First(kv => kv.Key != row || kv.Value != col);
                    FacadeRow = newMain.Key;
                    FacadeColumn = newMain.Value;
                }

                // Iterates over a copy because entries are removed from the live list; every
                // duplicate of the cell is removed.
                foreach (var kv in linkedOpenings.ToList())
                {
                    if (kv.Key == row && kv.Value == col)
                        linkedOpenings.Remove(kv);
                }

                // A single remaining cell is no longer a link, so the list is emptied; in the
                // example above [(1,2)] becomes empty and IsLinked turns false.
                if (linkedOpenings.Count <= 1)
                    linkedOpenings.Clear();

                // IsLinked and NumLinkedOpenings are derived from the list, so they are notified
                // with it.
                Changed("LinkedOpenings");
                Changed("LinkedOpeningsString");
                Changed("IsLinked");
                Changed("NumLinkedOpenings");
            }
        }

        public void RemoveAllLinks()
        {
            linkedOpenings.Clear();
            Changed("LinkedOpenings");
            Changed("LinkedOpeningsString");
            Changed("IsLinked");
            Changed("NumLinkedOpenings");
        }

        public void AddLinkedOpening(int row, int col)
        {
            // The first link also records the actuator's current facade cell: at (1,1),
            // AddLinkedOpening(1,2) gives [(1,1),(1,2)]. Cells already present are not checked, so
            // a repeat is added again.
            if (!IsLinked)
                linkedOpenings.Add(new KeyValuePair<int, int>(FacadeRow, FacadeColumn));


            linkedOpenings.Add(new KeyValuePair<int, int>(row, col));
            Changed("LinkedOpenings");
            Changed("LinkedOpeningsString");
            Changed("IsLinked");
            Changed("NumLinkedOpenings");
        }


        /// <summary>
        /// If a Security Zone is set
        /// </summary>
        public bool IsUsed { get { return SecurityZone != null || Facade != null; } }


        private GroupDirection direction;
        public GroupDirection Direction
        {
            get
            {
                // While a facade is assigned its direction is reported and the setter is ignored
                // without a notification; the stored direction applies only without a facade.
                if (Facade != null)
                    return Facade.Direction;

                return direction;
            }
            set
            {
                if (Facade == null)
                {
                    direction = value;
                    Changed("Direction");
                }
            }
        }


        /// <summary>
        /// Runs when a group is added to Groups. For a comfort, security or facade group, an
        /// earlier group of the same type, found as the first match by the zone property, is
        /// removed when it is not the added one, and the derived properties are notified; other
        /// group types are ignored.
        /// </summary>
        void Actuator_Groups_Added(Utilities.BindingCollectionBase sender, ref object obj)
        {
            var item = obj as Group;
            if (item == null) return;

            if (item.Type == GroupType.Comfort)
            {
                if (ComfortZone != null && ComfortZone != item)
                    Groups.Remove(ComfortZone);
                Changed("ComfortZone");
                return;
            }
            if (item.Type == GroupType.Security)
            {
                if (SecurityZone != null && SecurityZone != item)
                    Groups.Remove(SecurityZone);
                Changed("SecurityZone");
                Changed("IsUsed");
                Changed("FacadeName");
                return;
            }

            if (item.Type == GroupType.Facade)
            {
                if (Facade != null && Facade != item)
                    Groups.Remove(Facade);
                Changed("Facade");
                Changed("FacadeName");
                return;
            }
        }

        /// <summary>
        /// Only raises notifications for the derived properties; nothing is removed or replaced
        /// here.
        /// </summary>
        void Actuator_Groups_Removed(Utilities.BindingCollectionBase sender, ref object obj)
        {
            var item = obj as Group;
            if (item == null) return;

            if (item.Type == GroupType.Comfort)
            {
                Changed("ComfortZone");
                return;
            }
            if (item.Type == GroupType.Security)
            {
                Changed("SecurityZone");
                Changed("IsUsed");
                Changed("FacadeName");
                return;
            }

            if (item.Type == GroupType.Facade)
            {
                Changed("Facade");
                Changed("IsUsed");
                Changed("FacadeName");
                return;
            }
        }

        private string room;
        public string Room
        {
            get
            {
                return room;
            }
            set
            {
                room = value;
                Changed("Room");
            }
        }




        /// <summary>
        /// True for every type except the five listed non-motor kinds; it reads Type, so an unset
        /// type counts as a motor (RollingShutter).
        /// </summary>
        public bool IsMotor { get { return Type != ActuatorType.Beacon && Type != ActuatorType.Light && Type != ActuatorType.OnOffSwitch && Type != ActuatorType.SCD && Type != ActuatorType.TemperatureControlInterface; } }


        public bool IsUnassigned
        {
            get
            {
                // Unassigned means no group other than Building, Hidden or Local types; an
                // actuator with no groups at all counts as unassigned.
                return (!Groups.Any(g => g.Type != GroupType.Building && g.Type != GroupType.Hidden && g.Type != GroupType.Local));
            }
            set
            {
                if (value == true)
                {
                    // Leaves every non-Local group, working on a snapshot of Groups, then joins
                    // the BuCo's UnassingedGroup.
                    foreach (var group in Groups.Where(g => g.Type != GroupType.Local).ToList())
                        group.RemoveActuator(this,false);
                    BuCo.UnassingedGroup.AddActuator(this,false);
                }
                else if (value == false)
                {
                    // Setting false leaves UnassingedGroup and joins BuildingGroup; groups left
                    // earlier are not restored.
                    BuCo.UnassingedGroup.RemoveActuator(this,false);
                    BuCo.BuildingGroup.AddActuator(this,false);
                }
                Changed("IsUnassigned");
            }
        }



        ActuatorType endProduct;
        public ActuatorType EndProduct
        {
            get
            {
                return endProduct;
            }
            set
            {
                endProduct = value;
                Changed("EndProduct");
            }
        }

        /// <summary>
        /// Depends on if the actuator should be connected to an internal or external blind type
        /// </summary>
        public IEnumerable<ActuatorType> AllowedEndProducts
        {
            get
            {
                IEnumerable<ActuatorType> epList;
                // Start from the motor's candidate list, then keep those matching the location.
                // Example: MotorType Unknown outside gives Unknown, RollingShutter,
                // HorizontalAwning, VerticalAwning and ExternalVenetianBlind; inside gives
                // Unknown, VenetianBlind and InteriorBlind.
                switch (MotorType)
                {
                    // No special motor, list all allowed end products based on the format
                    case ActuatorMotorType.Unknown:
                    case ActuatorMotorType.MoCo_Motor:
                        epList = handledEndProducts;
                        break;
                    // Not handled by the BU software => Only the format types allowed
                    case ActuatorMotorType.ILT_ST50:
                    case ActuatorMotorType.RS485_ST30:
                    case ActuatorMotorType.IO_Motor:
                    default:
                        // Other motors offer only their own Type besides Unknown, and that Type
                        // still has to pass the filter: a RollingShutter type on an inside
                        // actuator leaves just Unknown.
                        epList = new[] { ActuatorType.Unknown, Type };  // format data only
                        break;
                }
                return epList.Where(ep => IsInside ? IsEndProductInternal(ep) : IsEndProductExternal(ep));
            }
        }


        #endregion


        #region Runtime Manipulation

        bool isReleased = false;
        public bool IsReleased
        {
            get
            {
                return isReleased;
            }
            set
            {
                isReleased = value;
                Changed("IsReleased");
            }
        }

        #endregion


        protected override IEnumerable<IModelObject> collection
        {
            get
            {
                // The ModelObject base receives the owning BuCo's actuator list as its collection.
                return BuCo.Actuators.Cast<IModelObject>();
            }
        }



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
        bool onFloorPlan = false;

        public bool OnFloorPlan
        {
            get { return onFloorPlan; }
            set
            {
                onFloorPlan = value;
                Changed("OnFloorPlan");
                Changed("RemovedFromFloorPlan");
            }
        }



        string floor;
        public string Floor
        {
            get
            {
                if (Facade != null)
                {
                    // With a facade, the floor is the facade floor whose Number equals FacadeRow,
                    // so FacadeRow 2 and a floor numbered 2 give that floor's name; with no match
                    // the stored value is returned.
                    var floor = Facade.Floors.FirstOrDefault(f => f.Number == FacadeRow);
                    if (floor != null)
                        return floor.Name;
                }
                return this.floor;
            }
            set
            {
                // Ignored while a facade is assigned, as with Direction.
                if (Facade == null)
                {
                    floor = value;
                    Changed("Floor");
                }
            }
        }


        string floorPlan;
        public string FloorPlan
        {
            get
            {
                // An empty or null floor plan falls back to Floor, which may itself come from the
                // facade.
                if (!string.IsNullOrEmpty(floorPlan))
                    return floorPlan;
                else
                    return Floor;
            }
            set
            {
                floorPlan = value;
                Changed("FloorPlan");
            }
        }

        public IEnumerable<IDrawingLocation> RelatedItems
        {
            // Remotes whose LocalGroup is one of this actuator's groups; a remote is listed once
            // per matching group.
            get { return BuCo.Remotes.Join(Groups, r => r.LocalGroup, g => g, (r, g) => r); }
        }

        double angle;

        public double Angle
        {
            get { return angle; }
            set { angle = value; Changed("Angle"); }
        }



        #endregion






        #region Constructors

        /// <summary>
        /// Initialize is not called here, so Groups, AvailableHardware, Characteristics and BuCo
        /// stay null.
        /// </summary>
        public Actuator() { }

        public Actuator(BuCo buCo)
        {
            Initialize(buCo, "", "", "", GroupDirection.South);
        }

        public Actuator(BuCo buCo, string id, string name)
        {
            Initialize(buCo, id, name, "", GroupDirection.South);
        }

        public Actuator(BuCo buCo, string id, string name, string floor, GroupDirection direction)
        {
            Initialize(buCo, id, name, floor, direction);
        }

        protected void Initialize(BuCo buCo, string id, string name, string floor, GroupDirection direction)
        {
            // Floor and Direction are assigned before Groups exists; Facade returns null then, so
            // both setters store their values instead of ignoring them.
            BuCo = buCo;
            ID = id;
            Name = name;
            HardwareID = "";
            Floor = floor;
            Direction = direction;
            AvailableHardware = new IModelObjectCollection<Hardware>();
            Groups = new Utilities.BindingCollection<Group>();
            Characteristics = new ActuatorCharacteristics();
            // The handlers are attached only after Groups exists; they replace same-type zone
            // groups and notify the derived properties.
            Groups.Added += Actuator_Groups_Added;
            Groups.Removed += Actuator_Groups_Removed;
        }

        #endregion


        /// <summary>
        /// Copy an actuator object with all properties included
        /// </summary>
        /// <param name="newBuco"></param>
        /// <returns></returns>
        public Actuator Copy(BuCo newBuco)
        {
            // Copies by serialising through two text formats: ActuatorFormat data is parsed onto a
            // fresh actuator initialised for newBuco, then the metadata is parsed onto that
            // result; each Parse result is kept in case it is a different instance.
            var aufm = new ActuatorFormat(true);
            var str = aufm.Generate(this);
            var ac = new Actuator(newBuco);

            // Copy the format data
            ac = aufm.Parse(str, ac);

            // Copy the metadata
            var mdf = new ActuatorMetadataFormat(true);
            str = mdf.Generate(this);
            ac = mdf.Parse(str, ac);

            return ac;
        }


        public bool SetTurnDirection(bool direction, IBuCoController controller)
        {
            // Asks the controller to set the turn direction; the TurnDirection property is not
            // changed here.
            return  controller.SetActuatorTurnDirection(this, direction);
        }



        #region Object overrides

        public override bool Equals(object obj)
        {
            return Equals(obj as Actuator);
        }

        /// <summary>
        /// Two actuators are equal when their IDs match; null never equals an actuator.
        /// </summary>
        public bool Equals(Actuator obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;

            if (object.ReferenceEquals(obj, null))
                return false;

            if (ID != obj.ID)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override string ToString()
        {
            // Shows the node type from Characteristics, not this class's NodeType property.
            return string.Format("{0} ({1}) Type: {2} Hardware: {3}", ID, Name, Characteristics.NodeType, HardwareID);
        }

        #endregion




        #region Actions

        #region manu

        public bool MoveUp(IBuCoController controller)
        {
            // The third Block argument is the target position and the fourth the angle, as
            // MoveToPosition and MoveToAngle show; up and down send PositionSecure as the angle.
            return controller.Block(this, ClientBlockType.ManualCommand, PositionUp, PositionSecure);
        }

        public bool MoveDown(IBuCoController controller)
        {
            return controller.Block(this, ClientBlockType.ManualCommand, PositionDown, PositionSecure);
        }

        public bool MoveToPosition(IBuCoController controller, int pos)
        {
            // Leaves the angle as PositionStop; MoveToAngle does the reverse.
            return controller.Block(this, ClientBlockType.ManualCommand, pos, PositionStop);
        }

        public bool MoveToAngle(IBuCoController controller, int angle)
        {
            return controller.Block(this, ClientBlockType.ManualCommand, PositionStop, angle);
        }

        public bool Stop(IBuCoController controller)
        {
            // Sends the same manual block as SetManuMode, with PositionStop for both values.
            return controller.Block(this, ClientBlockType.ManualCommand, PositionStop, PositionStop);
        }

        public bool Wink(IBuCoController controller)
        {
            return controller.Wink(this);
        }

        #endregion

        #region security

        /// <summary>
        /// Blocks and unblocks the whole security zone group rather than this actuator; without a
        /// security zone nothing is sent and false is returned.
        /// </summary>
        public bool Lock(IBuCoController controller)
        {
            if (SecurityZone == null)
                return false;

            return controller.Block(SecurityZone, ClientBlockType.SecurityBlock, PositionSecure, PositionSecure);
        }

        public bool UnLock(IBuCoController controller)
        {
            if (SecurityZone == null)
                return false;

            return controller.UnBlock(SecurityZone, ClientBlockType.SecurityBlock);
        }


        public bool IsLocked(IBuCoController controller)
        {
            // Read from the monitored state only; the controller is not queried, and a missing
            // state reads as unlocked.
            if (State == null)
                return false;

            return State.IsBlockedByPC;
        }

        #endregion


        #region auto/manu 

        public bool SetAutoMode(IBuCoController controller)
        {
            // Auto mode lifts the manual-command block that SetManuMode, Stop and the manual moves
            // place.
            return controller.UnBlock(this, ClientBlockType.ManualCommand);
        }

        public bool SetManuMode(IBuCoController controller)
        {
            return controller.Block(this, ClientBlockType.ManualCommand, PositionStop, PositionStop);
        }


        public bool IsManuMode(IBuCoController controller)
        {
            if (State == null)
                return false;

            return State.IsManu;
        }


        public bool CanMove(IBuCoController controller)
        {
            // Movement is allowed when there is no state, no active command, or the active
            // command's priority is at least 13000, so a missing monitor never blocks it.
            return State == null || State.ActiveCommandState == null || State.ActiveCommandState.Priority >= 13000;
        }


        #endregion




        #endregion

    }



    /// <summary>
    /// Equality comparer by ID, used by Replace to find an actuator already listed in the target
    /// BuCo.
    /// </summary>
    public class ActuatorIDEqual : IEqualityComparer<Actuator>
    {

        static ActuatorIDEqual defaultObj;
        public static ActuatorIDEqual Default
        {
            get
            {
                // Created lazily on first use, then reused.
                if (defaultObj == null)
                    defaultObj = new ActuatorIDEqual();
                return defaultObj;
            }
        }

        public bool Equals(Actuator x, Actuator y)
        {
            // Two nulls count as equal here; one null is unequal to any actuator.
            if (object.ReferenceEquals(x, y))
                return true;

            return x != null && y != null && x.ID == y.ID;
        }

        /// <summary>
        /// Hashes the ID so actuators equal under Equals hash alike; a null actuator throws
        /// ArgumentNullException.
        /// </summary>
        public int GetHashCode(Actuator obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return obj.ID.GetHashCode();
        }
    }
}
