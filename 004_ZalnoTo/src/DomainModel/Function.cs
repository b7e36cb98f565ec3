/*
 * Models one configurable function as an XML-serializable object that raises change notifications:
 * scalar settings are XML attributes, and parameters, matrices, commands, execute entries, timers
 * and command timers are child lists. The constructor creates the child collections and hooks
 * their Added/Removed events. Parameters, commands, matrices, execute entries and command timers
 * added through those collections get their Function back-reference set to this instance, and
 * execute entries are watched for CommandState changes. Members that depend on BuCo or Owner
 * (status, owner group, associated sensors, alias uniqueness) are left out of XML and computed on
 * demand, giving null, empty or permissive results while no BuCo is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Serialized as the function element; because it is both IComparer and IComparable of itself,
    /// an instance can serve as the sort comparer for a list of functions.
    /// </summary>
    [XmlRoot("function")]
    public class Function : IFlatTreeItem, INotifyPropertyChanged, IModelObject, IDataErrorInfo, IComparer<Function>, IComparable<Function>
    {
        private string name;
        /// <summary>
        /// Setting Name also fills the ID when none is set yet, so ID takes the first name assigned
        /// and stays fixed on later renames; that fallback writes the field directly and raises no
        /// ID notification.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get { return name; } set { name = value; Changed("Name"); Changed("FullName"); if (ID == null) id = name; } }
        private string alias;
        /// <summary>
        /// Alias feeds FullName, hence the second notification in the setter.
        /// </summary>
        [XmlAttribute("alias")]
        public string Alias
        {
            get { return alias; }
            set 
            { alias = value; Changed("Alias"); Changed("FullName"); }
        }

        [XmlIgnore]    
        public string FullName
        {
            get
            {
                // A null or empty alias gives just Name; e.g. Name "Light" with Alias "Hall" gives
                // "Light Hall".
                if (!string.IsNullOrEmpty(Alias))
                    return Name + " " + Alias;
                return Name;
            }
        }

        private BuCo buCo;
        [XmlIgnore]
        public BuCo BuCo
        {
            get { return buCo; }
            // Status and OwnerGroup are computed from BuCo, so their bindings are told to refresh
            // as well.
            set { buCo = value; Changed("BuCo"); Changed("Status"); Changed("OwnerGroup"); }
        }

        private bool enabled;
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get
            {
                // A function that cannot be disabled always reports enabled, whatever the stored
                // flag says.
                if(!canDisable)
                    return true;
                return enabled;
            }
            set 
            { 
                // The value is stored even while CanDisable is false, so it shows again once
                // CanDisable becomes true.
                enabled = value; 
                Changed("Enabled");
                Changed("UncheckedEnabled");
            }
        }
        /// <summary>
        /// Raw stored flag, bypassing the CanDisable override in Enabled.
        /// </summary>
        public bool UncheckedEnabled      
        {
            get { return enabled; }
        }

        private bool multipleAllowed;
        [XmlAttribute("multipleallowed")]
        public bool MultipleAllowed
        {
            get { return multipleAllowed; }
            set { multipleAllowed = value; Changed("MultipleAllowed"); Changed("MaxAllowed"); }
        }
       
        /// <summary>
        /// Stored limit defaults to 8 but only counts when MultipleAllowed is true; e.g. stored 8
        /// with MultipleAllowed false makes MaxAllowed read 1.
        /// </summary>
        private int maxallowed = 8;
        [XmlAttribute("maxallowed")]
        public int MaxAllowed
        {
            get { return multipleAllowed ? maxallowed : 1; }
            set { maxallowed = value;  Changed("MaxAllowed"); }
        }

        private int priority;
        /// <summary>
        /// 0 = Highest priority
        /// </summary>
        [XmlAttribute("priority")]
        public int Priority { get { return priority; } set { priority = value; Changed("Priority"); } }

        private int version;
        [XmlAttribute("version")]
        public int Version { get { return version; } set { version = value; Changed("Version"); } }

        /// <summary>
        /// True when at least one parameter is neither Hidden nor ReadonlyText, the same filter as
        /// VisibleParameters; an empty list gives false. Parameter adds and removes raise its
        /// notification.
        /// </summary>
        public bool IsConfigurable { get { return Parameters.Any(p => (p.Type != FunctionParameterType.Hidden &&
                                                                    p.Type != FunctionParameterType.ReadonlyText)); } }
        
        private string replaces;
        [XmlAttribute("replaces")]
        public string Replaces
        {
            get { return replaces; }
            set { replaces = value; Changed("Replaces"); }
        }

        public bool IsTemplate
        {
            // Owner is not serialized, so a freshly deserialized or cloned function counts as a
            // template until Owner is assigned.
            get { return Owner == null; }
        }

        private FunctionType type;
        [XmlAttribute("type")]
        public FunctionType Type
        {
            get { return type; }
            set { type = value; Changed("Type"); }
        }

        public bool IsLocal
        {
            // Case-sensitive substring tests in any order, so both "Local Command" and "Command
            // Local 2" count.
            get { return Name.Contains("Local") && Name.Contains("Command"); }
        }

        public bool IsPC
        {
            get { return Name.Contains("PC") && Name.Contains("Command"); }
        }

        public bool IsDefault
        {
            // Exact, case-sensitive match on one of the two names.
            get { return Name.Equals("Default") || Name.Equals("Custom Default"); }
        }

        [XmlArray("parameters")]
        [XmlArrayItem("parameter", typeof(FunctionParameter))]
        public BindingCollection<FunctionParameter> Parameters
        {
            get;
            set;
        }

        [XmlArray("matrices")]
        [XmlArrayItem("matrix", typeof(FunctionMatrix))]
        public BindingCollection<FunctionMatrix> Matrices
        {
            get;
            set;
        }        
        [XmlArray("commands")]
        [XmlArrayItem("command", typeof(FunctionCommand))]
        public BindingCollection<FunctionCommand> Commands
        {
            get;
            set;
        }
        [XmlArray("executelist")]
        [XmlArrayItem("execute", typeof(FunctionExecute))]
        public BindingCollection<FunctionExecute> ExecuteList
        {
            get;
            set;
        }
        /// <summary>
        /// Plain List, so timers get no back-reference and raise no add or remove events, unlike
        /// the other child lists.
        /// </summary>
        [XmlArray("timers")]
        [XmlArrayItem("timer", typeof(FunctionTimer))]
        public List<FunctionTimer> Timers
        {
            get;
            set;
        }

        [XmlArray("commandtimers")]
        [XmlArrayItem("commandtimer", typeof(FunctionCommandTimer))]
        public BindingCollection<FunctionCommandTimer> CommandTimers
        {
            get;
            set;
        }

        public Function()
        {
            // Set through the setter so the field starts true; no listener can be attached yet, so
            // the notifications reach nobody.
            Enabled = true;
            Parameters = new BindingCollection<FunctionParameter>();
            Matrices = new BindingCollection<FunctionMatrix>();
            Commands = new BindingCollection<FunctionCommand>();
            ExecuteList = new BindingCollection<FunctionExecute>();
            Timers = new List<FunctionTimer>();
            CommandTimers = new BindingCollection<FunctionCommandTimer>();

            // These hooks are attached to the collections created just above; items added to them
            // later get their back-references set by the handlers below.
            Parameters.Added += Parameters_Added;
            Parameters.Removed += Parameters_Removed;
            CommandTimers.Added += CommandTimers_Added;
            CommandTimers.Removed += CommandTimers_Removed;
            ExecuteList.Added += ExecuteList_Added;
            ExecuteList.Removed += ExecuteList_Removed;
            Commands.Added += Commands_Added;
            Commands.Removed += Commands_Removed;
            Matrices.Added += Matrices_Added;
            Matrices.Removed += Matrices_Removed;
        }

        private void CommandTimers_Added(BindingCollectionBase sender, ref object obj)
        {
            // Objects that are not command timers are ignored; the back-reference is not cleared
            // again on removal.
            var ct = obj as FunctionCommandTimer;
            if (ct == null) return;
            ct.Function = this;
        }

        private void CommandTimers_Removed(BindingCollectionBase sender, ref object obj)
        {
            var ct = obj as FunctionCommandTimer;
            if (ct == null) return;

            // After any removal, every timer currently in the collection re-runs CheckCollide.
            foreach (var ct2 in CommandTimers)
            {
                ct2.CheckCollide();
            }
        }
        
        private void Parameters_Added(BindingCollectionBase sender, ref object obj)
        {
            var param = obj as FunctionParameter;
            if (param == null) return;

            // Links the parameter back to this function and refreshes IsConfigurable, which
            // depends on parameter types.
            param.Function = this;
            Changed("IsConfigurable");
        }

        private void Parameters_Removed(BindingCollectionBase sender, ref object obj)
        {
            // Only IsConfigurable is refreshed; the removed parameter keeps its Function
            // reference.
            Changed("IsConfigurable");
        }

        private void ExecuteList_Added(BindingCollectionBase sender, ref object obj)
        {
            FunctionExecute execute = obj as FunctionExecute;
            if (execute == null) return;

            execute.Function = this;
            // Subscribing lets a CommandState change in any execute entry surface as activity
            // notifications on this function.
            execute.PropertyChanged+=FunctionExecute_PropertyChanged;
        }

        private void ExecuteList_Removed(BindingCollectionBase sender, ref object obj)
        {
            FunctionExecute execute = obj as FunctionExecute;
            if (execute == null) return;

            // Unsubscribing stops a removed entry from triggering this function's notifications;
            // its Function reference stays set.
            execute.PropertyChanged -= FunctionExecute_PropertyChanged;
        }

        void FunctionExecute_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CommandState is forwarded; other property changes of an execute entry are
            // ignored.
            if (e.PropertyName == "CommandState")
                StateChanged();
        }
       
        private void Commands_Removed(BindingCollectionBase sender, ref object obj)
        {
            FunctionCommand command = obj as FunctionCommand;
            if (command == null) return;
            // Clears the back-reference only if it still points here, so a command already
            // attached to another function keeps that link.
            if (command.Function == this)
                command.Function = null;
        }

        private void Commands_Added(BindingCollectionBase sender, ref object obj)
        {
            FunctionCommand command = obj as FunctionCommand;
            if (command == null) return;
            command.Function = this;
        }

        private void Matrices_Removed(BindingCollectionBase sender, ref object obj)
        {
            FunctionMatrix matrix = obj as FunctionMatrix;
            if (matrix == null) return;
            // Same guard as for commands: a matrix now owned by another function keeps its
            // reference.
            if (matrix.Function == this)
                matrix.Function = null;
        }

        private void Matrices_Added(BindingCollectionBase sender, ref object obj)
        {
            FunctionMatrix matrix = obj as FunctionMatrix;
            if (matrix == null) return;
            matrix.Function = this;
        }
        #region Clone
        /// <summary>
        /// Deep copy by XML round trip: only serialized members survive, so BuCo, Owner and
        /// IsRenaming come back at their defaults and the copy is a template. Enabled is written
        /// through its getter, so a function with CanDisable false is copied as enabled.
        /// </summary>
        public Function Clone()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Function));
            MemoryStream stream = new MemoryStream();

            serializer.Serialize(stream, this);
            // Serialization leaves the stream at its end; rewinding is needed so deserialization
            // reads the written XML.
            stream.Seek(0, SeekOrigin.Begin);
            TextReader reader = new StreamReader(stream);
            Function f = (Function)serializer.Deserialize(reader);
            reader.Close();

            return f;
        }

        #endregion
        public FunctionParameter GetParameter(string id)
        {
            if (id == null)
                return null;

            // Everything from the first dot on is dropped, so "speed.Value" and "speed" both find
            // the parameter with ID "speed"; a null id gives null, and duplicate IDs give the
            // first.
            int index = id.IndexOf('.');
            if (index >= 0)
                id = id.Substring(0, index);

            return Parameters.FirstOrDefault(p => p.ID == id);
        }

        /// <summary>
        /// "a" resolves to parameter a's Value and "a.b" to a.GetValue("b"); further segments are
        /// ignored, so "a.b.c" also reads GetValue("b"). A null path or unknown parameter returns
        /// defaultValue.
        /// </summary>
        public string GetParameterValue(string path, string defaultValue)
        {        
            if (path == null)
                return defaultValue;
            
            string[] splitted = path.Split(new char[] { '.' });
            if (splitted.Length <= 0)
                return defaultValue;

            FunctionParameter param = GetParameter(splitted[0]);

            if (param == null)
                return defaultValue;

            if (splitted.Length == 1)
                return param.Value;

            return param.GetValue(splitted[1]);
        }

        /// <summary>
        /// Throwing counterpart of the overload above: a null path gives ArgumentException, an
        /// unknown parameter KeyNotFoundException. The second segment names a public
        /// FunctionParameter property, matched case-insensitively by reflection, so "speed.value"
        /// reads the Value property.
        /// </summary>
        public object GetParameterValue(string path)
        {
            if (path == null)
                throw new ArgumentException("Invalid parameter path");

            string[] splitted = path.Split(new char[] { '.' });
            if (splitted.Length <= 0)
                throw new ArgumentException("Invalid parameter path");

            FunctionParameter param = GetParameter(splitted[0]);

            if (param == null)
                throw new KeyNotFoundException(string.Format("Parameter path {0} not found", path));

            if (splitted.Length == 1)
                return param.Value;

            PropertyInfo prop = typeof(FunctionParameter).GetProperty(splitted[1], BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            return prop.GetValue(param);
        }

        /// <summary>
        /// GetCommand, GetTimer and GetMatrix each return the first item with a matching ID, or
        /// null for a null id or no match.
        /// </summary>
        public FunctionCommand GetCommand(string id)
        {
            if (id == null)
                return null;

            return Commands.FirstOrDefault(c => c.ID == id);
        }

        public FunctionTimer GetTimer(string id)
        {
            if (id == null)
                return null;

            return Timers.FirstOrDefault(t => t.ID == id);
        }

        public FunctionMatrix GetMatrix(string id)
        {
            if (id == null)
                return null;

            return Matrices.FirstOrDefault(m => m.ID == id);
        }

        [XmlIgnore]
        public IEnumerable<Sensor> AssociatedSensors
        {
            get
            {
                // Lazily yields, for each sensor-list parameter, the BuCo sensors whose IDs the
                // parameter lists; IDs with no matching sensor are skipped and an ID listed twice
                // yields its sensor twice. Without BuCo the sequence is empty, and every
                // enumeration repeats the lookups.
                BuCo buCo = BuCo;
                if (buCo == null)
                    yield break;

                foreach (FunctionParameter param in Parameters)
                {
                    if (!param.IsSensorList)
                        continue;

                    foreach (SensorParameter sensParam in param.Sensors)
                    {
                        Sensor sens = buCo.Sensors.FirstOrDefault(s => s.ID == sensParam.ID);
                        if (sens == null)
                            continue;

                        yield return sens;
                    }
                }
                yield break;
            }
        }

        [XmlIgnore]
        public bool HasSensors
        {
            // Any stops at the first sensor found, so enumeration ends early.
            get { return AssociatedSensors.Any(); }
        }

        /// <summary>
        /// Works from the IDs each parameter reports and does not consult BuCo, so it can return
        /// true without a BuCo assigned.
        /// </summary>
        public bool IsUsingSensor(Sensor sensor)
        {
            foreach (FunctionParameter param in Parameters)
            {
                if (param.GetAssociatedSensorIDs().Any(s => s == sensor.ID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks newName as an alias: false when another function in the same BuCo has the same
        /// Name and an alias equal to newName ignoring case, e.g. another "Light" with alias "hall"
        /// blocks "Hall". True when there is no BuCo or function list.
        /// </summary>
        public bool CanRename(string newName)
        {
            if (BuCo == null)
                return true;

            if (BuCo.Functions == null)
                return true;

            return !BuCo.Functions.Any(f => f != this && f.Name == Name && String.Equals(f.Alias, newName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Defaults to true; when set to false the Enabled getter always reports true.
        /// </summary>
        private bool canDisable = true;
        [XmlAttribute("candisable")]
        public bool CanDisable
        {
            get { return canDisable; }
            set { canDisable = value; Changed("CanDisable"); }
        }

        private bool alwaysAssigned;
        [XmlAttribute("alwaysassigned")]
        public bool AlwaysAssigned
        {
            get { return alwaysAssigned; }
            set { alwaysAssigned = value; Changed("AlwaysAssigned"); }
        }

        /// <summary>
        /// Key for the OwnerGroup and Status lookups; while null the function counts as a template.
        /// </summary>
        private string owner;
        [XmlIgnore]
        public string Owner
        {
            get { return owner; }
            set { owner = value; Changed("Owner"); }
        }

       [XmlIgnore]
        public Group OwnerGroup
        {
            get
            {
                // Null without BuCo; otherwise whatever BuCo.Groups.TryGet returns for the owner
                // key.
                if (BuCo == null)
                    return null;
                return BuCo.Groups.TryGet(owner);
            }
        }

        [XmlIgnore]
        public FunctionStatus Status
        {
            get 
            {
                // Null unless both BuCo and its Monitor are present; the monitor lookup is keyed
                // by Owner and ID together.
                if (BuCo == null)
                    return null;

                if (BuCo.Monitor == null)
                    return null;

                return BuCo.Monitor.GetFunctionStatus(Owner, ID);
            }
        }
       
        /// <summary>
        /// Runs when an execute entry's CommandState changes, raising notifications under the names
        /// IsActive, IsOffDelayActive and IsOnDelayActive.
        /// </summary>
        private void StateChanged()
        {
            Changed("IsActive");
            Changed("IsOffDelayActive");
            Changed("IsOnDelayActive");
        }
        [XmlIgnore]
        public IEnumerable<FunctionParameter> VisibleParameters
        {
            get
            {
                // Same filter as IsConfigurable, re-evaluated on each enumeration.
                return Parameters.Where(p => p.Type != FunctionParameterType.Hidden && 
                                             p.Type != FunctionParameterType.ReadonlyText);
            }
        }

        public override string ToString()
        {
            // Produces e.g. "Function: X Light", where X is the Type name upper-cased.
            return "Function: " + Type.ToString().ToUpper() + " " + Name;
        }

        /// <summary>
        /// State kept outside XML, so Clone does not carry it over.
        /// </summary>
        bool isRenaming;
        [XmlIgnore]
        public bool IsRenaming
        {
            get { return isRenaming; }
            set { isRenaming = value; Changed("IsRenaming"); }
        }
      
        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Changed event
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the given property
        /// </summary>
        /// <param name="property">The property that resulted in this object being changed</param>
        private void Changed(string property)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion INotifyPropertyChanged implementation

        #region IDomainObject Members

        [XmlAttribute("id")]
        public string ID
        {
            // May have been filled implicitly by the Name setter; together with Owner it keys the
            // Status lookup.
            get { return id; }
            set { id = value; Changed("ID"); }
        }
        private string id;

        [XmlAttribute("parent")]
        public string Parent
        {
            get { return parent; }
            set { parent = value; Changed("Parent"); }
        }
        private string parent;

        [XmlAttribute("ordinal")]
        public int Ordinal
        {
            get { return ordinal; }
            set { ordinal = value; Changed("Ordinal"); }
        }
        private int ordinal;

        #endregion

        #region IDataErrorInfo Members
        [XmlIgnore]
        public bool HasValidParameterValues
        {
            get
            {
                // True only when every parameter reports a valid value; an empty list gives true,
                // and the loop visits all parameters even after finding an invalid one.
                bool valid=true;
                foreach(FunctionParameter param in this.Parameters)
                {
                    if (!param.HasValidValue)
                        valid = false;                  
                }
                return valid;
            }
        }
        public string Error
        {
            // No object-level error; validation is per property through the indexer.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only Alias is validated: when another function in the same BuCo shares Name and
                // the alias matches ignoring case, the message reads e.g. "Light hall already
                // exist". Other columns and the no-BuCo case return null, meaning valid.
                string s = null;
                if (columnName == "Alias")
                {
                    if (BuCo != null && BuCo.Functions != null && BuCo.Functions.Any(f => 
                        f != this && f.Name == Name &&
                        String.Equals(f.Alias, Alias, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            s = String.Format("{0} {1} already exist", Name, Alias);
    
                        }
                }
                return s;
            }
        }

        #endregion
        #region IComparer<Function> Members

        /// <summary>
        /// Orders by Priority ascending, so priority 0 (highest) comes first, then by Ordinal
        /// ascending; e.g. priority 0 ordinal 5 precedes priority 1 ordinal 0, and equal values in
        /// both give 0. Only the two arguments are compared, never the instance.
        /// </summary>
        public int Compare(Function x, Function y)
        {
            if (x.Priority < y.Priority)
                return -1;
            if (x.Priority > y.Priority)
                return 1;
            if (x.Ordinal < y.Ordinal)
                return -1;
            if (x.Ordinal > y.Ordinal)
                return 1;
            return 0;
        }

        #endregion

        #region IComparable<Function> Members

        public int CompareTo(Function other)
        {
            // Delegates with this as the first argument, so List.Sort on functions matches sorting
            // with a Function as comparer.
            return Compare(this, other);
        }

        #endregion
    }
}
