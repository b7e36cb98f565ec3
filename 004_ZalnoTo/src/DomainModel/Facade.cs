/*
 * Models one building facade as a Group whose actuators sit on a grid of floors (rows) and
 * openings (columns). The grid shape lives in FacadeLayout, an array of opening counts per floor,
 * and a change to it or to FacadeLayoutNames rebuilds the Floor list through the PropertyChanged
 * handler. An actuator is found by row and column, either at one start opening or over several
 * linked openings. Actuators are sorted into security zones parented to the facade and comfort
 * zones parented to a security zone. Merge folds a second facade into this one: it combines the
 * layouts, shifts actuator coordinates, takes over the other facade's zones and actuators, and
 * then removes it from BuCo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Utilities;
using log4net;

namespace ZalnoTo.DomainModel
{
    public class Facade : Group, IDrawingLocation
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(Facade));

        /// <summary>
        /// Cleared and rebuilt by RefillFloors, one Floor per FacadeLayout entry.
        /// </summary>
        private BindingCollection<Floor> floors = new BindingCollection<Floor>();
        /// <summary>
        /// Pruned in Groups_CollectionChanged whenever a group leaves BuCo.Groups.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Group> securityZones;
        private System.Collections.ObjectModel.ObservableCollection<Group> comfortZones;

        /// <summary>
        /// Position starts as NaN until set; size defaults to 300 by 300.
        /// </summary>
        private double x = double.NaN;
        private double y = double.NaN;
        private double? width = 300;
        private double? height = 300;
        /// <summary>
        /// Entry i is the number of openings on floor i, e.g. {3, 4} gives floor 0 three openings
        /// and floor 1 four; may be null, in which case RefillFloors leaves no floors.
        /// </summary>
        private int[] facadeLayout;
        private string[] facadeLayoutNames;
        private double angle;

        public BindingCollection<Floor> Floors
        {
            get { return floors; }
        }

        public ICollection<Group> SecurityZones
        {
            get { return securityZones; }
        }

        public ICollection<Group> ComfortZones
        {
            get { return comfortZones; }
        }

        public int[] FacadeLayout
        {
            get
            {
                return facadeLayout;
            }
            set
            {
                facadeLayout = value;

                // Both notices are raised so bindings to the string form refresh too; the
                // FacadeLayout notice is what group_PropertyChanged answers with RefillFloors.
                Changed("FacadeLayout");
                Changed("FacadeLayoutString");
            }
        }

        public string[] FacadeLayoutNames
        {
            get
            {
                // Null is reported as an empty array, so Merge, CombineFloors and RefillFloors can
                // Concat, Skip and count names without null checks.
                if (facadeLayoutNames == null)
                    return new string[] { };

                return facadeLayoutNames;
            }
            set
            {
                facadeLayoutNames = value;

                Changed("FacadeLayoutNames");
                Changed("FacadeLayoutNamesString");
            }
        }

        public string FacadeLayoutString
        {
            get
            {
                // Writes each value followed by a semicolon, e.g. {3, 4} becomes "3;4;", and gives
                // "" for a null layout.
                var x = FacadeLayout;
                if (x == null)
                    return "";

                var str = "";
                foreach (var i in x)
                    str += i + ";";
                return str;
            }
            set
            {
                // Empty pieces are dropped, so trailing or doubled semicolons are harmless:
                // "3;;4;" gives {3, 4}. A non-numeric piece makes int.Parse throw before
                // FacadeLayout changes, and a null value throws on Split.
                var x = value.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var y = new int[x.Count()];

                var i = 0;
                foreach (var str in x)
                {
                    y[i] = int.Parse(str);
                    i++;
                }
                FacadeLayout = y;
            }
        }

        public string FacadeLayoutNamesString
        {
            get
            {
                var x = FacadeLayoutNames;
                if (x == null)
                    return "";

                var str = "";
                foreach (var i in x)
                    str += i + ";";
                return str;
            }
            set
            {
                // Names are split on the same separator, so a name containing a semicolon comes
                // back as two names, and empty names are dropped, which shifts later names onto
                // earlier floors.
                var x = value.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                FacadeLayoutNames = x;
            }
        }

        public override string ID
        {
            get { return base.ID; }
            set
            {
                base.ID = value;

                if (BuCo != null)
                {
                    var temp = this.ID;
                }
            }
        }

        public Facade(BuCo buco)
            : base(buco)
        {
            // The handlers subscribed here are removed in Dispose; until then BuCo.Groups holds a
            // reference to this facade through its CollectionChanged event.
            this.Type = GroupType.Facade;

            securityZones = new System.Collections.ObjectModel.ObservableCollection<Group>();
            comfortZones = new System.Collections.ObjectModel.ObservableCollection<Group>();
            BuCo.Groups.CollectionChanged += Groups_CollectionChanged;
            PropertyChanged += group_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            BuCo.Groups.CollectionChanged -= Groups_CollectionChanged;
            PropertyChanged -= group_PropertyChanged;
        }

        private void group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Layout and name changes both rebuild every floor, so existing Floor objects are
            // replaced rather than updated.
            if (e.PropertyName == "FacadeLayout")
            {
                RefillFloors();
            }
            else if (e.PropertyName == "FacadeLayoutNames")
            {
                RefillFloors();
            }
        }

        private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Groups removed from BuCo.Groups are also dropped from both zone lists.
            foreach (var g in e.GetRemoved<Group>())
            {
                this.SecurityZones.Remove(g);
                this.ComfortZones.Remove(g);
            }
        }

        public override void RemoveActuator(Actuator act, bool UpdateUnassigned = true)
        {
            // Openings are cleared before RemoveAllLinks because GetOpenings reads IsLinked and
            // LinkedOpenings to find them; after unlinking, only the start opening would be found.
            foreach (var l in GetOpenings(act))
            {
                if (l != null)
                    l.Actuator = null;
            }

            if (act.IsLinked)
                act.RemoveAllLinks();

            base.RemoveActuator(act, UpdateUnassigned);
        }


        /// <summary>
        /// Lazy iterator: yields nothing for an actuator of another facade, one opening at the
        /// start row and column when it is unlinked, and one per LinkedOpenings row/column pair
        /// when it is linked. An entry is null where no such floor or column exists.
        /// </summary>
        public IEnumerable<Opening> GetOpenings(Actuator act)
        {
            if (act.Facade == this)
            {
                if(!act.IsLinked)
                    yield return GetOpening(act.FacadeRow, act.FacadeColumn);
                else
                    foreach (var kvp in act.LinkedOpenings)
                    {
                        yield return GetOpening(kvp.Key, kvp.Value);
                    }
            }
        }

        public Opening GetOpening(int row, int col)
        {
            // Rows match Floor.Number, the zero-based index RefillFloors gives each floor; columns
            // match Opening.Column. Returns null when either is missing.
            var f = Floors.FirstOrDefault(f1 => f1.Number == row);

            return f == null ? null : f.Openings.FirstOrDefault(o => o.Column == col);
        }

        /// <summary>
        /// Returns the first actuator, in Actuators order, whose start position or any linked
        /// opening lies at the given row and column, or null if none does.
        /// </summary>
        public Actuator GetActuator(int row, int col)
        {
            // Check all actuators, if one is located in coordinates
            foreach (var a in Actuators)
            {
                // 1. Check Actuator Start Position!!!
                if (a.FacadeRow == row && a.FacadeColumn == col)
                    return a;

                // 2. Check LinkOpenings
                foreach (var kvp in a.LinkedOpenings)
                {
                    if (kvp.Key == row && kvp.Value == col)
                        return a;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects actuators with no Security group and, separately, those with no Comfort group.
        /// All actuators without a security group go into one new security zone named from the
        /// facade name. This step runs before the comfort loop, which reads each actuator's
        /// SecurityZone.
        /// </summary>
        public void EnsureAllActuatorsAreInSecurityComfortGroups()
        {
            log.Debug("EnsureAllActuatorsAreInSecurityComfortGroups");
            var actSec = new List<Actuator>();
            var actCom = new List<Actuator>();
            foreach (var act in Actuators)
            {
                if (!act.Groups.Where(g => g.Type == GroupType.Security).Any())
                    actSec.Add(act);
                if (!act.Groups.Where(g => g.Type == GroupType.Comfort).Any())
                    actCom.Add(act);
            }

            {
                if (actSec.Any() || actCom.Any())
                {
                    string groupName;
                    if (actSec.Any())
                    {
                        log.Debug("Added new SecurityZone to Facade: " + Name);
                        groupName = BuCo.GenerateGroupID(Name + " " + "Security");
                        CreateSecurityZone(actSec, groupName);
                    }
                    // Each pass takes the security zone of the first remaining actuator, puts
                    // every remaining actuator with that same zone into one new comfort zone and
                    // removes them from the list, so there is one pass per distinct zone. Example:
                    // A and B in zone S1 and C in S2 give two comfort zones, {A, B} and {C}. A
                    // zone not parented to this facade makes CreateComfortZone throw.
                    while (actCom.Count > 0)
                    {
                        log.Debug("Added new ComfortZone to Facade: " + this.Name);
                        var sec = actCom.First().SecurityZone;
                        var list = actCom.Where(a => a.SecurityZone == sec).ToList();
                        groupName = BuCo.GenerateGroupID(Name + " " + "Comfort");
                        CreateComfortZone(sec, list, groupName);
                        foreach (var act in list)
                            actCom.Remove(act);
                    }
                }
            }
        }

        public Group CreateComfortZone(Group secZone, IEnumerable<Actuator> actuators, string name)
        {
            // The security zone must belong to this instance both as its Facade and as its Parent.
            if (secZone.Facade != this || secZone.Parent != this)
                throw new ArgumentException("SecurityZone not child of this facade.");

            log.Debug("Create new ComfortZone: \"" + name + "\" to Facade: \"" + this.Name + "\"");

            // The new comfort group is parented to the security zone, not to the facade.
            var group = BuCo.CreateGroup(name, GroupType.Comfort, secZone);

            BuCo.AddActuatorsToGroup(actuators, group);

            return group;
        }

        public Group CreateSecurityZone(IEnumerable<Opening> openings, string name)
        {
            // Each opening contributes its current Actuator.
            return CreateSecurityZone(openings.Select(o => o.Actuator), name);
        }

        public Group CreateSecurityZone(IEnumerable<Actuator> actuators, string name)
        {
            log.Debug("Create new SecurityZone: \"" + name + "\" to Facade: \"" + this.Name + "\"");

            // Security zones are parented directly to this facade.
            var group = BuCo.CreateGroup(name, GroupType.Security, this);

            BuCo.AddActuatorsToGroup(actuators, group);

            return group;
        }

        /// <summary>
        /// FacadeLayout must be non-null on both facades. Top and Bottom stack the two layouts. The
        /// four side alignments add opening counts row by row, aligned at the top or bottom row,
        /// and shift the columns of whichever facade lies on the right. The other facade's size,
        /// zones and actuators are then taken over and it is removed from BuCo; the result is
        /// always true.
        /// </summary>
        public bool Merge(Facade facade, MergeAlignment alignment)
        {
            int[] clone;
            switch (alignment)
            {
                case MergeAlignment.Bottom:
                {
                    // Captured before the layout grows, so this is this facade's original row
                    // count. Example: {3, 4} merged with {2} gives {3, 4, 2}, and the lower
                    // facade's row 0 actuators move to row 2.
                    var temp = Floors.Count;
                    FacadeLayout = FacadeLayout.Concat(facade.FacadeLayout).ToArray();
                    FacadeLayoutNames = FacadeLayoutNames.Concat(facade.FacadeLayoutNames).ToArray();
                    RefillFloors();
                    // 1. Nudge lower facade actuators by the amount of this facades floors
                    RepositionActuators(facade.Actuators, temp, null);
                    break;
                }
                case MergeAlignment.Top:
                {
                    // Example: upper {2} and this {3, 4} give {2, 3, 4}, so this facade's
                    // actuators move down by one row.
                    FacadeLayout = facade.FacadeLayout.Concat(FacadeLayout).ToArray();
                    FacadeLayoutNames = facade.FacadeLayoutNames.Concat(FacadeLayoutNames).ToArray();
                    RefillFloors();
                    // 1. Nudge this facades actuators down by the amount of the upper facades floors
                    RepositionActuators(Actuators, facade.Floors.Count, null);
                    break;
                }
                case MergeAlignment.RightTop:
                {
                    // The incoming facade lies to the right, so its actuators shift right by this
                    // facade's original opening count on the same row. Example: this {3, 4} and
                    // incoming {2, 2, 5} combine to {5, 6, 5}; an incoming actuator at row 1,
                    // column 0 moves to column 4, and one on row 2 keeps its column.
                    clone = (int[])FacadeLayout.Clone();
                    CombineFloors(facade);
                    RepositionActuators(facade.Actuators, 0, clone);
                    break;
                }
                case MergeAlignment.LeftTop:
                {
                    // Mirror of RightTop: the incoming facade lies to the left, so this facade's
                    // actuators shift right by the incoming opening counts.
                    clone = (int[])facade.FacadeLayout.Clone();
                    CombineFloors(facade);
                    RepositionActuators(Actuators, 0, clone);
                    break;
                }
                case MergeAlignment.RightBottom:
                {
                    // Rows are aligned at the bottom. Example: this {3, 4} and incoming {2, 2, 5}
                    // give a delta of 1, so this facade's actuators move down one row and the
                    // offsets become {0, 3, 4} to match the merged rows; an incoming actuator at
                    // row 2, column 0 then moves to column 4. When this facade is taller, delta is
                    // negative and the incoming actuators move down instead.
                    clone = (int[])FacadeLayout.Clone();
                    var deltaRows = CombineFloorsBottom(facade);
                    if (deltaRows > 0)
                    {
                        RepositionActuators(Actuators, deltaRows, null);
                        clone = (new int[deltaRows]).Concat(clone).ToArray();
                    }
                    RepositionActuators(facade.Actuators, Math.Abs(Math.Min(0, deltaRows)), clone);
                    break;
                }
                case MergeAlignment.LeftBottom:
                {
                    // Mirror of RightBottom: the shorter facade moves down, and this facade's
                    // columns shift by the incoming counts per row, padded at the front with zeros
                    // when the incoming facade is shorter.
                    clone = (int[])facade.FacadeLayout.Clone();
                    var deltaRows = CombineFloorsBottom(facade);
                    if (deltaRows < 0)
                    {
                        RepositionActuators(facade.Actuators, Math.Abs(deltaRows), null);
                        clone = (new int[Math.Abs(deltaRows)]).Concat(clone).ToArray();
                    }
                    RepositionActuators(Actuators, Math.Max(0, deltaRows), clone);
                    break;
                }
            }

            // Top and Bottom add heights; every other alignment adds widths.
            CombineSizes(facade, alignment);

            // Iterates over a copy so the zone lists may change while zones are reassigned.
            // Security zones take this facade as both Facade and Parent, which matches the check
            // in CreateComfortZone.
            foreach (var sec in facade.SecurityZones.ToList())
            {
                sec.Facade = this;
                sec.Parent = this;
            }

            foreach (var com in facade.ComfortZones.ToList())
            {
                // Comfort zones keep their security zone as Parent, so only Facade moves.
                com.Facade = this;
            }

            // Runs after repositioning, so the actuators join this group with coordinates already
            // on the merged grid.
            BuCo.AddActuatorsToGroup(facade.Actuators.ToList(), this);

            // The merged facade is removed only after everything it owned has been taken over.
            BuCo.Facades.Remove(facade);
            BuCo.Groups.Remove(facade);

            return true;
        }

        public bool Delete()
        {
            // Removes every group parented to this facade or linked to it by FacadeID, using a
            // copy because the loop removes from the same collection, and then removes the facade
            // itself; the result is that last Remove.
            foreach (var c in BuCo.Groups.Where(g => ID == g.ParentID || ID == g.FacadeID).ToList())
            {
                BuCo.Groups.Remove(c);
            }

            return BuCo.Groups.Remove(this);
        }

        void RefillFloors()
        {
            // A null layout leaves the list empty. Floors are numbered by array index from 0,
            // while default names count from 1. Example: layout {3, 4} with names {"Ground"}
            // yields floor 0 "Ground" with three openings and floor 1 "Floor 2" with four.
            floors.Clear();
            var layout = FacadeLayout;
            var names = FacadeLayoutNames;

            if (layout == null)
                return;

            var count = layout.Count();

            for (var f = 0; f < count; f++)
            {
                var name = "Floor " + (f + 1);
                if (names.Count() > f)
                    name = names[f];
                floors.Add(new Floor(this, f, layout[f], name));
            }
        }

        private void CombineFloors(Facade facade)
        {
            // Adds opening counts row by row from the top and treats missing rows as 0: {3, 4} and
            // {2, 2, 5} give {5, 6, 5}.
            var maxRows = Math.Max(Floors.Count, facade.Floors.Count);
            var clone = new int[maxRows];
            for (var i = 0; i < maxRows; i++)
            {
                clone[i] = FacadeLayout.ElementAtOrDefault(i) + facade.FacadeLayout.ElementAtOrDefault(i);
            }

            // Check if new facade has more floors, if so take over its names
            if (FacadeLayout.Length < facade.FacadeLayout.Length)
            {
                // Names for the extra rows come from the incoming facade and are appended after
                // this facade's names.
                FacadeLayoutNames = FacadeLayoutNames.Concat(facade.FacadeLayoutNames.Skip(FacadeLayoutNames.Length)).ToArray();
            }

            FacadeLayout = clone;
            RefillFloors();
        }

        private int CombineFloorsBottom(Facade facade)
        {
            // Aligns both layouts at their last row and walks upward; an index that runs below 0
            // reads as 0 through ElementAtOrDefault. Example: {3, 4} and {2, 2, 5} give {2, 5, 9}.
            // The returned delta is the incoming row count minus this one, here 1, and it is
            // negative when this facade is taller.
            var maxRows = Math.Max(Floors.Count, facade.Floors.Count);
            // Calculate Delta, in case of <0 shifting of actuators from old to new is required
            var delta = facade.Floors.Count - this.Floors.Count;
            var clone = new int[maxRows];
            var thisindex = FacadeLayout.Length - 1;
            var facadeindex = facade.FacadeLayout.Length - 1;
            for (var i = maxRows - 1; i >= 0; i--)
            {
                clone[i] = FacadeLayout.ElementAtOrDefault(thisindex) + facade.FacadeLayout.ElementAtOrDefault(facadeindex);
                thisindex--;
                facadeindex--;
            }

            // Check if new facade has more floors, if so take over its names
            if (FacadeLayout.Length < facade.FacadeLayout.Length)
            {
                // The extra rows sit on top, so the incoming facade's first names go before this
                // facade's names.
                FacadeLayoutNames = facade.FacadeLayoutNames.Take(maxRows - FacadeLayoutNames.Length).Concat(FacadeLayoutNames).ToArray();
            }

            FacadeLayout = clone;
            RefillFloors();

            return delta;
        }

        private void CombineSizes(Facade facade, MergeAlignment alignment)
        {
            switch (alignment)
            {
                case MergeAlignment.Top:
                case MergeAlignment.Bottom:
                    // Width and Height are nullable, so a null on either side makes the sum null.
                    Height = Height + facade.Height;
                    break;
                default:
                    Width = Width + facade.Width;
                    break;
            }
        }

        /// <summary>
        /// Adds rowOffset to each row first and then looks up the column offset at the new row, so
        /// columnOffsets must be indexed by merged rows; rows past its end get 0.
        /// </summary>
        void RepositionActuators(IEnumerable<Actuator> actuators, int rowOffset, IEnumerable<int> columnOffsets)
        {
            foreach (var act in actuators)
            {
                act.FacadeRow += rowOffset;
                if (columnOffsets != null)
                {
                    var co = columnOffsets.ElementAtOrDefault(act.FacadeRow);
                    act.FacadeColumn = act.FacadeColumn + co;
                }
            }
        }

        public override string ToString()
        {
            return this.ID;
        }

        #region IDrawingLocation

        /// <summary>
        /// X and Y raise no change notice, unlike Width, Height and Angle.
        /// </summary>
        public double X
        {
            get { return x; }
            set
            {
                x = value;
            }
        }

        public double Y
        {
            get { return y; }
            set
            {
                y = value;
            }
        }

        public double? Width
        {
            get { return width; }
            set
            {
                width = value;
                Changed("Width");
            }
        }

        public double? Height
        {
            get { return height; }
            set
            {
                height = value;
                Changed("Height");
            }
        }

        public string Floor { get; set; }

        public string FloorPlan { get; set; }

        public bool OnFloorPlan
        {
            // Reports the facade as on the floor plan whatever value is set.
            get { return true; } // Dummy, always draw facade
            set
            {
            }
        }

        public IEnumerable<IDrawingLocation> RelatedItems
        {
            get { return null; }
        }

        public double Angle
        {
            get { return angle; }
            set { angle = value; Changed("Angle"); }
        }
        #endregion

        public override bool Lock(IBuCoController controller)
        {
            // Blocks each security zone rather than the facade itself. Returns false only for a
            // missing or disconnected controller, and true even when there are no zones.
            if (controller == null || !controller.Connected)
                return false;

            // Instead of Locking the security zones, Lock the Facade in the name of all SecZones
            foreach (var g in SecurityZones)
            {
                controller.Block(g, ClientBlockType.SecurityBlock);
            }
            return true;
        }

        public override bool UnLock(IBuCoController controller)
        {
            if (controller != null && controller.Connected)
            {
                // Unlocking the facade should unlock all subgroups
                controller.UnBlock(this, ClientBlockType.SecurityBlock);
                return true;
            }
            return false;
        }

        public override bool IsLocked(IBuCoController controller)
        {
            // A facade with no security zones counts as unlocked; otherwise every zone must report
            // locked.
            var secZones = SecurityZones;
            if (!secZones.Any())
                return false;
            foreach (var grp in secZones)
            {
                if (!grp.IsLocked(controller))
                    return false;
            }
            return true;
        }
    }
}
