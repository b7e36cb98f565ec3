/*
 * Models a group of actuators in a building-control hierarchy: each group has a parent link, child
 * groups, an optional facade, a set of actuators and an ordered list of functions, and it passes
 * manual commands for its actuators on to a controller. Setting Parent keeps both parents'
 * ChildGroups lists in step and rebuilds ScopedFunctions from the new parent's functions, which
 * AllFunctions merges with the group's own. Every change to Functions goes through one
 * collection-changed handler, whether it comes from AddFunction, RemoveFunction or a direct edit.
 * That handler sets each function's owner and mirrors the function into the BuCo's function list
 * and ConfigurableFunctions. Adding or removing an actuator updates both the group and the
 * actuator's own group list, then raises events on the group and on the BuCo. Building and
 * ComfortGroup change only locking: a building blocks itself, while a comfort group locks through
 * the SecurityGroup that is its parent.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Xml.Serialization;
using Utilities;
using Format;
using ZalnoTo.Properties;

namespace ZalnoTo.DomainModel
{
    #region Attribute Classes
    /// <summary>
    /// Group of actuators with its assigned functions
    /// </summary>
    public class Group : ModelObject, IManualControl
    {
        #region Attributes
        private GroupType type;             // type of group
        private GroupDirection direction;   // direction of group
        private Group parent;              // optional relation to super-level group
        private Facade facade;   // optional facade to part of building
        /// <summary>
        /// Membership is checked by actuator ID in AddActuator, so the same actuator is never held
        /// twice.
        /// </summary>
        private IModelObjectCollection<Actuator> actuators; // Actuators in group

        // item source for lists of both groups and functions
        private CompositeCollection groupsAndFunctions;
        /// <summary>
        /// Both composites are rebuilt each time ID is assigned, so they always wrap the current
        /// ChildGroups, Functions and ConfigurableFunctions instances.
        /// </summary>
        private CompositeCollection groupsAndConfigurableFunctions;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Set once in Initialize; nearly every member reaches the shared group, function, facade
        /// and monitor lists through it.
        /// </summary>
        public BuCo BuCo { get; private set; }

        /// <summary>
        /// Stays -1 until a caller assigns an address.
        /// </summary>
        private int address = -1;
        public int Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
                Changed("Address");
            }
        }

        public GroupType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                Changed("Type");

            }
        }
        public GroupDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                Changed("Direction");

            }
        }
        /// <summary>
        /// The setter unlinks the group from the old parent before linking it to the new one, so
        /// through this property a group is listed in only one parent's ChildGroups.
        /// </summary>
        public Group Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (parent != null)
                    parent.ChildGroups.Remove(this);

                parent = value;
                if (parent != null)
                {
                    parent.ChildGroups.Add(this); 
                    // The filter reads Type each time it runs. For a Comfort group it offers only
                    // the parent's Comfort-type functions not already in this group; for any other
                    // type it offers every parent function this group lacks.
                    ScopedFunctions = new BindableQueryCollection<Function>(parent.Functions, (f) => Type == GroupType.Comfort ? f.Type== FunctionType.Comfort && !Functions.Contains(f) : !Functions.Contains(f));
                }
                else
                    ScopedFunctions = null;

                // ParentID, ScopedFunctions and AllFunctions all depend on the parent, so each of
                // them is announced alongside Parent.
                Changed("ParentID");
                Changed("Parent");
                Changed("ScopedFunctions");
                Changed("AllFunctions");
            }
        }
        /// <summary>
        /// Gives an empty string when there is no parent, so bindings and serialization always get
        /// a string.
        /// </summary>
        public string ParentID
        {
            get
            {
                if (parent == null)
                    return "";
                else
                    return parent.ID;
            }
            set
            {
                // Resolves the ID against the BuCo's group list and goes through Parent, so the
                // ChildGroups links and ScopedFunctions are updated just as for a direct
                // assignment.
                Parent = BuCo.Groups.TryGet(value);
            }
        }


        public virtual Facade Facade
        {
            get { return facade; }
            set
            {                          
                facade = value;             
                Changed("Facade");
                Changed("FacadeID");
            }
        }     
        /// <summary>
        /// Mirrors ParentID: an empty string when there is no facade, otherwise the facade's ID.
        /// </summary>
        public string FacadeID
        {
            get
            {
                if (facade == null)
                    return "";
                else
                    return facade.ID;
            }
            set
            {
                // An ID that matches no facade in the BuCo leaves Facade null.
                Facade = BuCo.Facades.FirstOrDefault((f) => f.ID == value);
            }
        }

        /// <summary>
        /// Overridden so that assigning an ID also rebuilds the two composite item sources used by
        /// lists that show groups and functions together.
        /// </summary>
        public override string ID
        {
            get
            {
               return base.ID; 
            }
            set
            {
                base.ID = value;

                // In each composite the functions container is added before the child-group
                // container, so lists show functions first and then subgroups.
                groupsAndFunctions = new CompositeCollection();
                var cc = new CollectionContainer();
                cc.Collection = ChildGroups;
                var cc2 = new CollectionContainer();
                cc2.Collection = Functions;
                groupsAndFunctions.Add(cc2);
                groupsAndFunctions.Add(cc);

                groupsAndConfigurableFunctions = new CompositeCollection();
                cc = new CollectionContainer();
                cc.Collection = ChildGroups;
                cc2 = new CollectionContainer();
                cc2.Collection = ConfigurableFunctions;
                groupsAndConfigurableFunctions.Add(cc2);
                groupsAndConfigurableFunctions.Add(cc);
            }
        }
      
        /// <summary>
        /// Filled by the Parent setter of child groups and pruned by Groups_CollectionChanged when
        /// a group leaves the BuCo.
        /// </summary>
        public ObservableCollection<Group> ChildGroups { get; private set; }

        public virtual IEnumerable<Actuator> Actuators
        {
            get
            {
                return actuators;
            }
        }
        /// <summary>
        /// Kept sorted: AddFunction and ResortFunctions call Sort after changes, and additions are
        /// mirrored into BuCo.Functions by Functions_CollectionChanged.
        /// </summary>
        public SortableObservableCollection<Function> Functions { get; private set; }
        /// <summary>
        /// Holds only the subset of Functions whose IsConfigurable is true, and it is maintained
        /// solely by Functions_CollectionChanged.
        /// </summary>
        public SortableObservableCollection<Function> ConfigurableFunctions { get; private set; }

        public IEnumerable GroupsAndFunctions
        {
            get
            {
                return groupsAndFunctions;
            }
        }
 
        public IEnumerable GroupsAndConfigurableFunctions
        {
            get
            {
                return groupsAndConfigurableFunctions;
            }
        }

        /// <summary>
        /// Null while the group has no parent; otherwise it is a live filtered view over the
        /// parent's Functions, built in the Parent setter.
        /// </summary>
        public IEnumerable<Function> ScopedFunctions { get; private set; }

        /// <summary>
        /// recursive function traversal for searching functions related to group parents
        /// </summary>
        public IEnumerable<Function> FunctionsRecursive
        {
            get
            {
                foreach (Function function in Functions)
                    yield return function;
                // Yields the group's own functions first and then each child's subtree in turn, so
                // the order is depth-first by child.
                foreach (var child in ChildGroups.SelectMany(g => g.FunctionsRecursive))
                    yield return child;
            }
        }

        /// <summary>
        /// Function is assigned to this group and its parent groups
        /// </summary>
        public IEnumerable AllFunctions
        {
            get
            {
                // A parent function is added only if no own function has the same name, so an own
                // function hides an inherited one of that name. Only this merged branch is ordered
                // by Priority; without a parent the own list is returned in its sorted order.
                if (ScopedFunctions != null)
                    return Functions.Union(ScopedFunctions.Where(fu => !Functions.Any(fun => fun.Name == fu.Name))).OrderBy(f=>f.Priority);
                else
                    return Functions;
            }
        }

        public IEnumerable<Function> AllChildFunctions
        {
            get
            {
                // Union drops any function met twice across the subtree, and the result lists
                // descendants' functions before this group's own.
                return ChildGroups.SelectMany((g) => g.AllChildFunctions).Union(Functions);
            }
        }

        public GroupStatus Status
        {
            get
            {
                // Null status means no monitor is attached; the manual-control checks below treat
                // that as not locked, not manual and not movable.
                if (this.BuCo.Monitor == null)
                    return null;
                return this.BuCo.Monitor.GetGroupStatus(this);
            }
        }
        /// <summary>
        /// Supplies the BuCo's group list to the base class as its IModelObject collection.
        /// </summary>
        protected override IEnumerable<IModelObject> collection
        {
            get { return this.BuCo.Groups.Cast<IModelObject>(); }        
        }
        #endregion Properties


        #region Actions

        /// <summary>
        /// Actuator add/remove events declarations
        /// </summary>
        public event Action<Actuator, Group> ActuatorAdded;
        /// <summary>
        /// Raised by RemoveActuator through Group_Actuator_Removed; the BuCo gets a separate
        /// OnActuatorGroupChange call in either case.
        /// </summary>
        public event Action<Actuator, Group> ActuatorRemoved;
        #endregion Actions

        #region Member Methods

        /// <summary>
        /// Delegates with an empty ID; a caller can assign a real ID later, which rebuilds the
        /// composites.
        /// </summary>
        public Group(BuCo buCo)
            : this(buCo, "")
        {

        }

        public Group(BuCo buCo, GroupType type)
            : this(buCo)
        {
            Type = type;
        }

        /// <summary>
        /// All constructors end in Initialize, so every group, including Building and ComfortGroup,
        /// shares one setup path.
        /// </summary>
        public Group(BuCo buCo, string id)
        {
            Initialize(buCo, id);
        }

        /// <summary>
        /// With a null BuCo the method returns after the first ID assignment, leaving the actuator
        /// and function collections unset and no handlers attached.
        /// </summary>
        private void Initialize(BuCo buCo, string id)
        {
            this.BuCo = buCo;
            // ID is set before the collections exist and again once they exist; see the ID setter.
            this.ID = id;
            if (BuCo == null)
                return;
            // The collections are created here, after the first ID assignment, which is why the
            // setter has to run a second time.
            actuators = new IModelObjectCollection<Actuator>();
            ChildGroups = new System.Collections.ObjectModel.ObservableCollection<Group>();
            ScopedFunctions = null;
            // Subscribing to the shared group list lets this group drop children that are removed
            // anywhere in the BuCo; Dispose removes the subscription.
            BuCo.Groups.CollectionChanged += Groups_CollectionChanged;
            Functions = new SortableObservableCollection<Function>();
            ConfigurableFunctions = new SortableObservableCollection<Function>();
            // Every later Add or Remove on Functions goes through this handler, which is what
            // keeps BuCo.Functions and ConfigurableFunctions consistent.
            Functions.CollectionChanged += Functions_CollectionChanged;
            // Runs the ID setter again now that ChildGroups, Functions and ConfigurableFunctions
            // exist, so the composites wrap real collections.
            this.ID = id;

        }

        /// <summary>
        /// Fires for every group when a group leaves BuCo.Groups, so each parent removes that child
        /// from its own ChildGroups.
        /// </summary>
        private void Groups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (Group g in e.GetRemoved<Group>())
                ChildGroups.Remove(g);
        }
        /// <summary>
        /// Added functions take this group's ID as owner, are added to the BuCo list if absent and,
        /// when configurable, to ConfigurableFunctions. Removed functions lose their owner and
        /// leave both lists.
        /// </summary>
        private void Functions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool addedCFunctions = false;
            foreach (Function f in e.GetAdded<Function>())
            {
                f.Owner = ID;
                // The Contains guards stop duplicates when a function already known to the BuCo or
                // to ConfigurableFunctions is added again.
                if (!BuCo.Functions.Contains(f))
                    BuCo.Functions.Add(f);
                if (f.IsConfigurable && !ConfigurableFunctions.Contains(f))
                {
                    addedCFunctions = true;
                    ConfigurableFunctions.Add(f);
                }
            }
            foreach (Function f in e.GetRemoved<Function>())
            {
                f.Owner = "";
                BuCo.Functions.Remove(f);
                ConfigurableFunctions.Remove(f);
            }
            // Sorting happens only when something new entered ConfigurableFunctions, since
            // removals do not upset the order.
            if (addedCFunctions)
                ConfigurableFunctions.Sort(f => f);
        }
        /// <summary>
        /// Raises the ActuatorAdded event for an actuator just added to the group
        /// </summary>
        /// <param name="act">actuator just added to collection</param>
        private void Group_Actuator_Added(Actuator act)
        { 
            // Does nothing for a null actuator; otherwise group listeners are notified first and
            // the BuCo second.
            if (act == null)
                return;

            // protect group event instance from rare case where event is unsubscribed during getting value
            var handler = ActuatorAdded;

            // raise Group.ActuatorAdded event for listeners beyond BuildingContainer
            if (handler != null)
            {
                // The local copy taken above is invoked, so an unsubscribe between the null check
                // and the call cannot cause a null reference.
                handler(act, this);
            }

            // raise BuCO.ActuatorGroupChange for 3DView
            this.BuCo.OnActuatorGroupChange(act, this, ActuatorGroupEventArg.ActuatorGroupAction.Add);
        }

        private void Group_Actuator_Removed(Actuator act)
        {
            // if there's no actuator here, shouldn't really be here!
            if (act == null)
                return;
            // protect group event instance from rare case where event is unsubscribed during getting value
            var handler = ActuatorRemoved;

            // raise Group.ActuatorRemoved event for listeners in BuildingContainer
            if (handler != null)
            {
                handler(act, this);
            }

            // raise BuCO.ActuatorGroupChange for 3DView
            this.BuCo.OnActuatorGroupChange(act, this, ActuatorGroupEventArg.ActuatorGroupAction.Remove);
        }


        /// <summary>
        /// Add actuator to group
        /// identifying which groups contain each actuator is done via group.actuators collection
        /// Raising the ActuatorAdded event allows listeners to maintain e.g. lists of actuators per floor
        /// Note that when handling the event controls get added to a list - there's no dependence on the order of events here.
        /// </summary>
        /// <param name="act"></param>
        public virtual void AddActuator(Actuator act, bool UpdateUnassigned = true)
        {
            // An actuator whose ID is already present is ignored completely: no back-reference, no
            // unassigned check, no events.
            if (actuators.Contains(act.ID) == false)
            {
                actuators.Add(act);
                // Keeps the reverse link on the actuator, so each side can find the other.
                act.Groups.Add(this);

                // Passing false skips the BuCo.IsActuatorUnassigned call, for callers that want to
                // make that call themselves.
                if (UpdateUnassigned)
                    BuCo.IsActuatorUnassigned(act);

                // raise act_group_change event for listeners in BuilCO and BuildingContainer
                Group_Actuator_Added(act);

                Changed("Actuators");
            }
        }

        /// <summary>
        /// Unlike AddActuator there is no membership test here, so the actuator's Groups link is
        /// updated and the events and Actuators notification are raised even when the actuator was
        /// not in this group.
        /// </summary>
        public virtual void RemoveActuator(Actuator act, bool UpdateUnassigned = true)
        {
            actuators.Remove(act);
            act.Groups.Remove(this);

            if (UpdateUnassigned)
                BuCo.IsActuatorUnassigned(act);
            Group_Actuator_Removed(act);
            Changed("Actuators");
        }

        /// <summary>
        /// remove all child groups via recursion and then remove this group from the building controller
        /// </summary>
        public virtual void Remove()
        {
            // ToList takes a snapshot, because each child's removal fires Groups_CollectionChanged
            // and prunes ChildGroups during the loop; children go first so the whole subtree
            // leaves the BuCo before this group.
            foreach (var child in ChildGroups.ToList())
                child.Remove();
            this.BuCo.Groups.Remove(this);
        }

        /// <summary>
        /// Either returns true or throws: it enforces the per-name limits, gives the new function a
        /// unique ID, ordinal and alias, carries out replacements and then adds and re-sorts.
        /// </summary>
        public bool AddFunction(Function newFunction)
        {
            // The query is deferred, so each later use re-reads Functions, including alias changes
            // made in between.
            var sameFuncBase = from f in Functions
                               where f.Name == newFunction.Name
                               select f;
            if (sameFuncBase.Any())
            {
                if (!newFunction.MultipleAllowed)
                    throw new Exception(string.Format(Resources.strMsgOnly1FunctionAllowed, newFunction.Name.ToLower()));

                // MaxAllowed counts existing functions of the same name. For example, with
                // MaxAllowed 3, two existing copies let a third in, and three existing copies
                // throw.
                if (sameFuncBase.Count() >= newFunction.MaxAllowed)
                    throw new Exception(string.Format(Resources.strMsgMaxNbrFunctions, newFunction.Name.ToLower()));

                // The first existing copy gets an alias if it has none, so every copy of a
                // repeated function can be told apart by alias.
                if (string.IsNullOrEmpty(sameFuncBase.First().Alias))
                    sameFuncBase.First().Alias = Functions.GetUniqueID((i) => i.ToString(), (f, id) => f.Alias == id);
                // The ID clash check runs only in this same-name branch; the candidate ID is built
                // from the name plus a counter and checked against existing IDs.
                if (Functions.Any((f) => f.ID == newFunction.ID))
                {
                    newFunction.ID = Functions.GetUniqueID((i) => newFunction.Name + " " + i, (f, id) => f.ID == id);
                }
                // A negative ordinal means unset and becomes one more than the highest ordinal
                // among same-name copies; for example, existing ordinals 1 and 2 give 3.
                if (newFunction.Ordinal < 0)
                {
                    int maxOrdinal = -1;
                    foreach (Function f in sameFuncBase)
                        if (f.Ordinal > maxOrdinal)
                            maxOrdinal = f.Ordinal;
                    newFunction.Ordinal = maxOrdinal + 1;
                }
                // An alias that is empty or already used by a same-name copy is replaced by a
                // fresh numeric alias that no function in the group uses.
                if (string.IsNullOrEmpty(newFunction.Alias) || sameFuncBase.Any((f) => f.Alias == newFunction.Alias))
                    newFunction.Alias = Functions.GetUniqueID((i) => i.ToString(), (f, id) => f.Alias == id);
            }
            else
            {
                // The first copy of a name starts at ordinal 1 when none was given.
                if (newFunction.Ordinal < 0)
                    newFunction.Ordinal = 1;
            }
            
            // A function that replaces another name evicts every function of that name; each
            // removal goes through the handler and leaves BuCo.Functions.
            if (!string.IsNullOrEmpty(newFunction.Replaces))
            {
                var functionsToBeReplaced = Functions.Where((f) => f.Name == newFunction.Replaces);
                foreach (var item in functionsToBeReplaced.ToList())
                {
                    Functions.Remove(item);
                }
            }

            // The reverse case also applies: any existing function that would replace the new
            // one's name is removed, so a replacer and the function it replaces never coexist in
            // the group.
            var replacerFunctions = Functions.Where((f) => f.Replaces == newFunction.Name);
            foreach (var item in replacerFunctions.ToList())
            {
                Functions.Remove(item);
            }
            // Assigned before Add so that the function already points at this BuCo when the
            // collection-changed handler runs.
            newFunction.BuCo = this.BuCo;
            Functions.Add(newFunction);
            Functions.Sort((f) => f);
            return true;

        }


        /// <summary>
        /// If the function being removed replaced a library function marked AlwaysAssigned, a clone
        /// of that library function is added back through AddFunction before the removal.
        /// </summary>
        public bool RemoveFunction(Function function)
        {
            // find function we need to replace
            if (!string.IsNullOrEmpty(function.Replaces))
            {
                var functionToBeReplaced = BuCo.FunctionsLibrary.FirstOrDefault((f) => f.Name == function.Replaces);
                if (functionToBeReplaced != null)
                {
                    if (functionToBeReplaced.AlwaysAssigned)
                    {
                        // if the replaced function is always assigned to the group, add it again
                        AddFunction(functionToBeReplaced.Clone());
                    }
                }
            }
           
            // Returns false when the function was not in the list; the restore step above has
            // already run regardless.
            return Functions.Remove(function);

        }

        /// <summary>
        /// Appends descendants depth-first, each child followed by its own subtree, and skips any
        /// group already in the list, so a cycle or a shared child cannot loop forever.
        /// </summary>
        public void GetChildGroupsRecursive(ref List<Group> list)
        {
            // recursive version - builds list of groups to display and sets depth values used for indentation
            foreach (Group child in ChildGroups)
            {
                if (!list.Contains(child))	// this just checks for assignment of group to multiple/circular parents. Wouldn't be needed if BuildNavTree() recursion was good
                {
                    list.Add(child);
                    child.GetChildGroupsRecursive(ref list);
                }
            }
        }

        /// <summary>
        /// Checks if a group contains/has the same exact collection of actuators by ID as this group
        /// </summary>
        /// <param name="group">other group to compare to this</param>
        /// <returns>true if actuator lists have same elements</returns>
        public bool ContainsSameActuators(Group group)
        {
            // Comparing a group with itself returns true at once.
            if (object.ReferenceEquals(this, group) == true)
                return true;
                 
            if (Actuators.Count() != group.Actuators.Count())
                return false;

            // With equal counts, the sets match when every actuator here has an ID match in the
            // other group. For example, {A,B} against {B,C}: both counts are 2, but only B is
            // common, so 1 ≠ 2 gives false.
            return GetCommonActuators(group).Count() == Actuators.Count();
        }

        /// <summary>
        /// finds the actuators common to this and another group
        /// </summary>
        /// <param name="group">group to compare this to</param>
        /// <returns>IEnumerable list of actuators in this group whose ids match those in the supplied group</returns>
        public IEnumerable<Actuator> GetCommonActuators(Group group)
        {
            // The matching is by actuator ID, not by reference, and the result is a deferred query
            // over this group's actuators.
            var result = from a1 in Actuators
                         where @group.Actuators.Any((a2) => a1.ID == a2.ID)
                         select a1;
            return result;
        }     
         /// <summary>
        /// Sort function list
        /// </summary>
        public void ResortFunctions()
        {
            Functions.Sort((f)=>f);
            ConfigurableFunctions.Sort((f)=>f);
        }
        #endregion Member Methods

        #region Overrdies/overloads
        public override string ToString()
        {
            return ID + " (" + Name + ") " + "Type: " + Type.ToString() + " Parent: " + (Parent != null ? Parent.ID : "none");
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Group);
        }

        /// <summary>
        /// Gives the id as the basic for comparison
        /// </summary>
        public bool Equals(Group obj)
        {

            if (Object.ReferenceEquals(this, obj) == true)
                return true;

            if (Object.ReferenceEquals(obj, null))
                return false;
            else if (this.ID == obj.ID)
                return true;
            else
                 return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion Overrdies/overloads

        #region IManualControl Interface
        /// <summary>
        /// Each manual command works only with a connected controller and returns false otherwise.
        /// It sends a ManualCommand block with a position value and an angle value.
        /// </summary>
        public virtual bool MoveUp(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.Block(this, ClientBlockType.ManualCommand, Actuator.PositionUp, Actuator.PositionSecure);
                return true;
            }
            return false;
        }
        public virtual bool MoveDown(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.Block(this, ClientBlockType.ManualCommand, Actuator.PositionDown, Actuator.PositionSecure);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The requested position is paired with PositionStop for the angle; MoveToAngle does the
        /// reverse.
        /// </summary>
        public virtual bool MoveToPosition(IBuCoController controller, int pos)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.Block(this, ClientBlockType.ManualCommand, pos, Actuator.PositionStop);
                return true;
            }
            return false;
        }
        public virtual bool MoveToAngle(IBuCoController controller, int angle)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.Block(this, ClientBlockType.ManualCommand, Actuator.PositionStop, angle);
                return true;
            }
            return false;
        }
        public virtual bool Stop(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.Block(this, ClientBlockType.ManualCommand, Actuator.PositionStop, Actuator.PositionSecure);
                return true;
            }
            return false;
        }


        /// <summary>
        /// A plain group cannot be locked; Building and ComfortGroup override Lock and UnLock.
        /// </summary>
        public virtual bool Lock(IBuCoController controller)
        {
            return false;
        }
        public virtual bool UnLock(IBuCoController controller)
        {
            return false;
        }
        /// <summary>
        /// Reports the monitor's security-block flag, or false when there is no status.
        /// </summary>
        public virtual bool IsLocked(IBuCoController controller)
        {
            if (Status == null)
                return false;
            return Status.IsSecurityBlocked;
        }

        /// <summary>
        /// Returning to automatic mode lifts only the ManualCommand block.
        /// </summary>
        public virtual bool SetAutoMode(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.UnBlock(this, ClientBlockType.ManualCommand);
                return true;
            }
            return false;
        }
        public virtual bool SetManuMode(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                // Entering manual mode places a ManualCommand block with PositionStop for both
                // values.
                controller.Block(this, ClientBlockType.ManualCommand, Actuator.PositionStop, Actuator.PositionStop);
                return true;
            }
            return false;
        }
        /// <summary>
        /// When connected, the result comes from the controller's Wink call; otherwise it is false.
        /// </summary>
        public virtual bool Wink(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                return controller.Wink(this);
            }
            return false;
        }
        public virtual bool IsManuMode(IBuCoController controller)
        {
            if (Status == null)
                return false;
            return Status.IsManuallyBlocked;
        }

        /// <summary>
        /// Without status the group cannot move. When the active function is a Security-type
        /// function, movement is allowed only if every command state has priority of at least
        /// 13000; in every other case it is allowed.
        /// </summary>
        public bool CanMove(IBuCoController controller)
        {
            if (Status == null)
                return false;
            if(Status.ActiveFunction!=null && Status.ActiveFunction.Type==FunctionType.Security)
                return Status.CommandStates.All(cs => cs.Priority >= 13000);
            return true;

        }
        #endregion

        /// <summary>
        /// The base dispose runs first, then both handlers attached in Initialize are removed, so
        /// the shared group list stops calling into this group.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            BuCo.Groups.CollectionChanged -= Groups_CollectionChanged;
            Functions.CollectionChanged -= Functions_CollectionChanged;
        }
    }

    /// <summary>
    /// The top-level group; its only change from Group is that it can be locked and unlocked
    /// itself.
    /// </summary>
    public class Building : Group
    {
        public Building(BuCo buCo)
            : base(buCo)
        {
            Type = GroupType.Building;
        }

        

        /// <summary>
        /// Places a SecurityBlock with PositionSecure for both values. Any exception from the
        /// controller is caught, and in that case false is returned.
        /// </summary>
        public override bool Lock(IBuCoController controller)
        {
            try
            {
                if (controller != null && controller.Connected == true)
                {
                    controller.Block(this, ClientBlockType.SecurityBlock, Actuator.PositionSecure, Actuator.PositionSecure);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
        public override bool UnLock(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                // Calls UnBlock without a block type, whereas SetAutoMode and ComfortGroup.UnLock
                // name a specific type.
                controller.UnBlock(this);
                return true;
            }
            return false;
        }
        public override bool IsLocked(IBuCoController controller)
        {
            // Locked means some command state belongs to a function with this exact name; it does
            // not read the IsSecurityBlocked flag used by the base class.
            if (Status != null && Status.CommandStates != null)
                return Status.CommandStates.Any((cs) => (cs.Function != null) && (cs.Function.Name == "PC Building Lock"));
            return false;
        }
    }


    /// <summary>
    /// represents a display group that is the child of a security group, but a child and therefore logically part of the security group as far as locking out manual access/feedback
    /// </summary>
    public class ComfortGroup : Group
    {
        /// <summary>
        /// Null unless the parent is a SecurityGroup; the locking overrides below then return
        /// false.
        /// </summary>
        public SecurityGroup SecurityZone
        {
            get
            {
                return Parent as SecurityGroup;
            }
        }

        /// <summary>
        /// Keeps each facade's ComfortZones list in step: the group leaves the old facade's list
        /// before joining the new one.
        /// </summary>
        public override Facade Facade
        {
            get
            {
                return base.Facade;
            }
            set
            {
                if (base.Facade != null)
                    base.Facade.ComfortZones.Remove(this);
                base.Facade = value;
                if (base.Facade != null)
                    base.Facade.ComfortZones.Add(this);

            }
        }
        public ComfortGroup(BuCo buco)
            : base(buco)
        {
            Type = GroupType.Comfort;            
        }

        public ComfortGroup(BuCo buco, string id)
            : base(buco, id)
        {
            Type = GroupType.Comfort;
        }

        /// <summary>
        /// Locks the parent SecurityGroup instead of this group, and succeeds only when the
        /// controller's Block call returns true.
        /// </summary>
        public override bool Lock(IBuCoController controller)
        {
            SecurityGroup sec = SecurityZone;
            if (sec != null && controller != null &&
                controller.Connected == true &&
                controller.Block(sec, ClientBlockType.SecurityBlock, Actuator.PositionSecure, Actuator.PositionSecure) == true)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Lifts only the SecurityBlock on the parent SecurityGroup, leaving any other blocks in
        /// place.
        /// </summary>
        public override bool UnLock(IBuCoController controller)
        {
            SecurityGroup sec = SecurityZone;
            if (sec != null && controller != null && controller.Connected == true)
            {
                controller.UnBlock(sec, ClientBlockType.SecurityBlock);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reads the parent SecurityGroup's status, so every comfort group under one security zone
        /// reports the same lock state.
        /// </summary>
        public override bool IsLocked(IBuCoController controller)
        {
            SecurityGroup sec = SecurityZone;
            if (sec != null && sec.Status != null && sec.Status.IsSecurityBlocked == true)
                return true;

            return false;
        }
    }
    #endregion
}
