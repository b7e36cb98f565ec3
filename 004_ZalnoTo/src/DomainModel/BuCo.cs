/*
 * Holds one whole configuration model: IPIOs, hardware, actuators, groups, functions, remotes,
 * users and string key-value parameters, with many properties stored as parameters. LoadConfig and
 * SaveConfig move the model to and from XML through BuCoFormat, detaching the Floorplans element
 * before parsing and attaching it again only while writing. Handlers subscribed in the constructor
 * keep cross-links consistent as collections change: actuator-hardware pairs, the per-type group
 * lists, function ownership and user-remote records. CreateGroup enforces which parent each group
 * type may have. Every parse ends in CleanConfiguration, which prunes local groups without remotes
 * and restores the Unassigned group and missing IPIO entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Text;

using System.ComponentModel;

using log4net;

using Utilities;
using License = Utilities.License;
using ZalnoTo.Formats;

namespace ZalnoTo.DomainModel
{
	/// <summary>
	/// Raises PropertyChanged through Changed when parameter-backed properties are set. Most state
	/// lives in the collections below, and the private handlers keep them linked to each other.
	/// </summary>
	public class BuCo : INotifyPropertyChanged
	{
		/// <summary>
		/// Current and oldest model version numbers; the version stored in a configuration is read
		/// through ModelVersion.
		/// </summary>
		public static readonly int CurrentModelVersion = 11;
		public static readonly int OldestSupportedModelVersion = 1;

		/// <summary>
		/// Base for the PC-local priorities derived further down; the remote default is this plus
		/// 1000, which is 14000.
		/// </summary>
		public const int DEFAULT_PC_LOCAL_CONTROL_BASE_PRIORITY = 13000;
		private const int DEFAULT_REMOTE_TIMEOUT = 1800;
		private const int DEFAULT_REMOTE_PRIORITY = DEFAULT_PC_LOCAL_CONTROL_BASE_PRIORITY + 1000;
		/// <summary>
		/// The 5000 and 3000 lock priorities are also matched exactly in GetFunction to choose a
		/// function name for a Block command.
		/// </summary>
		private const int DEFAULT_PC_SECURITY_LOCK_PRIORITY = 5000;
		public const int DEFAULT_PC_BUILDING_LOCK_PRIORITY = 3000;

		/// <summary>
		/// Name of the hidden group that UnassingedGroup looks up or creates; ResetGroups keeps
		/// groups with this name.
		/// </summary>
		public const string UnassignedGroupName = "Unassigned";

		public const string BuildingGroupName = "Building";

		/// <summary>
		/// These function names are searched by name in DefaultFunction, ResetGroups and
		/// GetFunction.
		/// </summary>
		public const string DefaultFunctionName = "Default";
		public const string MajorErrorFunctionName = "Major Error";
		public const string MajorAlarmFunctionName = "Fire";
		public const string KeyLockFunctionName = "Key Building Lock";

		private static readonly ILog log = LogManager.GetLogger(typeof(BuCo));

		/// <summary>
		/// Kept apart from the model that BuCoFormat reads and writes; LoadConfig detaches it from
		/// the file and SaveConfig attaches it only for the write.
		/// </summary>
		private XElement floorplans;
		/// <summary>
		/// Built lazily from MACAddress on first read of License.
		/// </summary>
		private License license;
		/// <summary>
		/// Cache for UnassingedGroup, filled on first access.
		/// </summary>
		private Group unassigned;
		private IBuCoStateMonitor monitor;

		public event EventHandler<ActuatorGroupEventArg> ActuatorGroupChange;

		#region Property Getters & Setters

		/// <summary>
		/// Floorplans is taken out before the rest is handed to ParseXML, so the parser never sees
		/// it. ParseXML already runs CleanConfiguration, and this method runs it once more before
		/// returning.
		/// </summary>
		public static BuCo LoadConfig(string filename)
		{
			BuCo buCo = new BuCo(null);
			XElement doc = XElement.Load(filename);
			// Only the first direct child named Floorplans is taken; deeper ones stay in the
			// document.
			XElement floorplansTag = doc.Elements().FirstOrDefault(e => e.Name == "Floorplans");
			if (floorplansTag != null)
			{
				buCo.Floorplans = floorplansTag;
				// Detaching removes the element from doc, so doc.ToString() below no longer
				// contains it, while buCo keeps the element with its content.
				buCo.Floorplans.Remove();
			}
			buCo.ParseXML(doc.ToString());
			var tmp = new BuCoMetadataFormat();
			buCo.CleanConfiguration();
			return buCo;
		}

		public static void SaveConfig(BuCo buCo, string filename)
		{
			// FileMode.Create replaces any existing file of that name.
			using (Stream stream = new FileStream(filename, FileMode.Create))
			{
				SaveConfig(buCo, stream);
				stream.Close();
			}
		}

		public static void SaveConfig(BuCo buCo, Stream stream)
		{
			SaveConfig(buCo, stream, SaveOptions.None);
		}

		/// <summary>
		/// Generates the model XML, parses it back into an element, appends Floorplans, writes it,
		/// then detaches Floorplans again. Disposing the StreamWriter also closes the stream passed
		/// in, so a caller cannot keep writing to it.
		/// </summary>
		public static void SaveConfig(BuCo buCo, Stream stream, SaveOptions opts)
		{
			using (StreamWriter sw = new StreamWriter(stream, Encoding.UTF8))
			{
				XElement floorplansTag = buCo.Floorplans;
				XElement floorplans = XElement.Parse(buCo.GenerateXML());
				// Floorplans has no parent here, so LINQ to XML attaches this same instance rather
				// than a copy.
				floorplans.Add(floorplansTag);
				floorplans.Save(sw, opts);
				// Detaching again leaves the model's Floorplans without a parent, so the next save
				// attaches the same instance instead of a clone.
				floorplansTag.Remove();
			}
		}

		/// <summary>
		/// Read with Int32.Parse, so a missing entry gives 0 and a non-numeric stored value throws
		/// FormatException.
		/// </summary>
		public int SoftwareVersion
		{
			get { return Int32.Parse(this.GetParameter("BuCoVersion", "0")); }
			set { this.SetParameter("BuCoVersion", value.ToString()); Changed("SoftwareVersion"); }
		}

		/// <summary>
		/// Setting null removes the parameter through SetParameter, and a later read returns null.
		/// </summary>
		public string ioKey2w
		{
			get
			{
				return this.GetParameter("ioKey2w", null);
			}
			set
			{
				this.SetParameter("ioKey2w", value);
				Changed("ioKey2w");
			}
		}

		/// <summary>
		/// Unlike the neighbouring properties, setting this raises no PropertyChanged.
		/// </summary>
		public int CommitNumber
		{
			get { return Int32.Parse(this.GetParameter("COMMIT_NR", "0")); }
			set { this.SetParameter("COMMIT_NR", value.ToString()); }
		}

		public int ModelVersion
		{
			get { return Int32.Parse(this.GetParameter("Configuration.ModelVersion", "0")); }
			set { this.SetParameter("Configuration.ModelVersion", value.ToString()); Changed("ModelVersion"); }
		}

		public string MACAddress
		{
			get { return this.GetParameter("BUCO_MACADDRESS", "00:00:00:00:00:00"); }
			set { this.SetParameter("BUCO_MACADDRESS", value); Changed("MACAddress"); }
		}

		/// <summary>
		/// Splits MACAddress on colons and requires exactly six parts; the last three are joined
		/// and upper-cased. For parts a,b,c,d,e,f the ID is "DEF", and any other part count throws
		/// ArgumentException.
		/// </summary>
		public string ID
		{
			get
			{
				string[] bytes = this.MACAddress.Split(':');
				if (bytes.Length != 6)
				{
					throw new ArgumentException("MACAddress invalid, can not get BuCo.ID");
				}
				return string.Format("{0}{1}{2}", bytes[3], bytes[4], bytes[5]).ToUpper();
			}
		}

		#endregion

		#region Property Getters & Setters

		public BindingCollection<IPIO> IPIOs { get; private set; }
		public IModelObjectCollection<Group> Groups { get; private set; }
		public IModelObjectCollection<Actuator> Actuators { get; private set; }
		/// <summary>
		/// The getter builds a new list on every call, with one pair per actuator in each group, so
		/// changing the returned list does not change any group. The setter links each pair through
		/// ActuatorGroups_Added.
		/// </summary>
		public List<ActuatorGroup> ActuatorGroups
		{
			get
			{
				return Groups.SelectMany(g => g.Actuators.Select(a => new ActuatorGroup(a.ID, g.ID))).ToList();
			}
			private set
			{
				foreach (ActuatorGroup agr in value)
				{
					this.ActuatorGroups_Added(agr);
				}
			}
		}
		public ObservableCollection<ActuatorHardware> ActuatorHardware { get; private set; }
		public BindingCollection<Hardware> Hardware { get; private set; }
		public BindingCollection<Sensor> Sensors { get; private set; }
		public BindingCollection<Remote> Remotes { get; private set; }
		public BindingCollection<Parameter> Parameters { get; private set; }
		public ObservableCollection<Facade> Facades { get; private set; }
		public BindingCollection<Script> Scripts { get; private set; }
		public BindingCollection<TimePeriod> TimePeriods { get; private set; }
		public BindingCollection<GenericPosition> Positions { get; private set; }
		public BindingCollection<SuntrackPosition> SuntrackPositions { get; private set; }
		public ObservableCollection<User> Users { get; private set; }
		public BindingCollection<UserRemote> UserRemotes { get; private set; }
		public BindingCollection<RemoteButton> RemoteButtons { get; private set; }
		public BindingCollection<Function> Functions { get; private set; }

		/// <summary>
		/// Filter views over Hardware by type, re-evaluated on each enumeration.
		/// </summary>
		public IEnumerable<Hardware> IOAdapters { get { return Hardware.Where(hw => hw.Type == HardwareType.SERIALIO || hw.Type == HardwareType.USBIO); } }
		public IEnumerable<Hardware> SDNAdapters { get { return Hardware.Where(hw => hw.Type == HardwareType.SDN); } }
		public IEnumerable<Hardware> Sensorboxes { get { return Hardware.Where(hw => hw.Type == HardwareType.ISB1 || hw.Type == HardwareType.ISB2 || hw.Type == HardwareType.OSB1 || hw.Type == HardwareType.OSB2); } }

		/// <summary>
		/// Mirror lists kept by Groups_Added and Groups_Removed according to each group's runtime
		/// type.
		/// </summary>
		public ObservableCollection<Group> SecurityGroups { get; private set; }
		public ObservableCollection<Group> ComfortGroups { get; private set; }
		public ObservableCollection<Group> LocalGroups { get; private set; }

		/// <summary>
		/// Starts null because the constructor does not create it; RemoveActuator creates it on
		/// first use and appends each actuator it removes.
		/// </summary>
		public ObservableCollection<Actuator> RemovedActuators { get; private set; }

		/// <summary>
		/// Never returns null: an empty Floorplans element is created on first read when none has
		/// been set.
		/// </summary>
		public XElement Floorplans
		{
			get
			{
				if (floorplans == null)
				{
					floorplans = new XElement("Floorplans");
				}
				return floorplans;
			}
			set { floorplans = value; }
		}

		/// <summary>
		/// Once built, the license is not rebuilt when MACAddress changes, unless a new one is
		/// assigned.
		/// </summary>
		public License License
		{
			get
			{
				if (license == null)
				{
					license = new License(MACAddress);
				}
				return license;
			}
			set { license = value; Changed("License"); }
		}


		/// <summary>
		/// Looks for a hidden group named Unassigned and creates one through CreateGroup if none
		/// exists, which also adds it to Groups. The result is cached in the unassigned field.
		/// </summary>
		public Group UnassingedGroup
		{
			get
			{
				if (unassigned == null)
				{
					unassigned = Groups.FirstOrDefault(g => g.Type == GroupType.Hidden && g.Name == UnassignedGroupName);
				}

				if (unassigned == null)
				{
					unassigned = CreateGroup(UnassignedGroupName, GroupType.Hidden, null);
				}
				return unassigned;
			}
		}

		/// <summary>
		/// First throws when no Building group exists; the constructor creates one through
		/// ResetGroups.
		/// </summary>
		public Group BuildingGroup { get { return Groups.First(g => g.Type == GroupType.Building); } }

		public IBuCoStateMonitor Monitor
		{
			get { return monitor; }
			set { monitor = value; Changed("Monitor"); }
		}

		public FlatTree<Function> FunctionsLibrary { get; private set; }

		/// <summary>
		/// Null when FunctionsLibrary has no function named Default.
		/// </summary>
		public Function DefaultFunction { get { return FunctionsLibrary.FirstOrDefault(f => f.Name == DefaultFunctionName); } }

		/// <summary>
		/// Uses the int GetParameter overload, so a missing or non-numeric entry yields 14000.
		/// </summary>
		public int DefaultRemotePriority
		{
			get { return this.GetParameter("DEFAULT_REMOTE_PRIORITY", DEFAULT_REMOTE_PRIORITY); }
			set { this.SetParameter("DEFAULT_REMOTE_PRIORITY", value.ToString()); Changed("DefaultRemotePriority"); }
		}

		public int DefaultRemoteTimeout
		{
			get { return this.GetParameter("DEFAULT_REMOTE_TIMEOUT", DEFAULT_REMOTE_TIMEOUT); }
			set { this.SetParameter("DEFAULT_REMOTE_TIMEOUT", value.ToString()); Changed("DefaultRemoteTimeout"); }
		}

		/// <summary>
		/// With the default base 13000 these give facade 13004, security 13003, comfort 13002,
		/// actuator 13001 and wizard 13000.
		/// </summary>
		public int PCLocalFacadePriority { get { return PCLocalControlBasePriority + 4; } }
		public int PCLocalSecurityPriority { get { return PCLocalControlBasePriority + 3; } }
		public int PCLocalComfortPriority { get { return PCLocalControlBasePriority + 2; } }
		public int PCLocalActuatorPriority { get { return PCLocalControlBasePriority + 1; } }
		public int WizardControlPriority { get { return PCLocalControlBasePriority; } }
		/// <summary>
		/// The setter raises change notifications for the derived priorities too, because they are
		/// computed from this value.
		/// </summary>
		public int PCLocalControlBasePriority
		{
			get { return this.GetParameter("PC_LOCAL_CONTROL_BASE_PRIORITY", DEFAULT_PC_LOCAL_CONTROL_BASE_PRIORITY); }
			set
			{
				SetParameter("PC_LOCAL_CONTROL_BASE_PRIORITY", value.ToString());
				Changed("PCLocalFacadePriority");
				Changed("PCLocalSecurityPriority");
				Changed("PCLocalComfortPriority");
				Changed("PCLocalActuatorPriority");
				Changed("WizardControlPriority");
				Changed("PCLocalControlBasePriority");
			}
		}
		public int PCSecurityLockPriority
		{
			get { return this.GetParameter("PC_SECURITY_LOCK_PRIORITY", DEFAULT_PC_SECURITY_LOCK_PRIORITY); }
			set { this.SetParameter("PC_SECURITY_LOCK_PRIORITY", value.ToString()); Changed("PCSecurityLockPriority"); }
		}
		public int PCBuildingLockPriority
		{
			get { return this.GetParameter("PC_BUILDING_LOCK_PRIORITY", DEFAULT_PC_BUILDING_LOCK_PRIORITY); }
			set { this.SetParameter("PC_BUILDING_LOCK_PRIORITY", value.ToString()); Changed("PCBuildingLockPriority"); }
		}

		#endregion


		/// <summary>
		/// The collections are created first, then the handlers are subscribed, then the built-in
		/// IPIO is added and ResetGroups runs. The handlers must already be in place, so the
		/// Unassigned and Building groups created by ResetGroups pass through Groups_Added.
		/// </summary>
		public BuCo(IBuCoStateMonitor monitor)
		{
			this.monitor = monitor;

			this.IPIOs = new BindingCollection<IPIO>();
			this.Groups = new IModelObjectCollection<Group>();
			this.Actuators = new IModelObjectCollection<Actuator>();
			// The private setter links each pair in the list, so an empty list adds nothing.
			this.ActuatorGroups = new List<ActuatorGroup>();
			this.ActuatorHardware = new ObservableCollection<ActuatorHardware>();
			this.Hardware = new BindingCollection<Hardware>();
			this.Sensors = new BindingCollection<Sensor>();
			this.Remotes = new BindingCollection<Remote>();
			this.Parameters = new BindingCollection<Parameter>();
			this.Facades = new ObservableCollection<Facade>();
			this.Scripts = new BindingCollection<Script>();
			this.TimePeriods = new BindingCollection<TimePeriod>();
			this.Positions = new BindingCollection<GenericPosition>();
			this.SuntrackPositions = new BindingCollection<SuntrackPosition>();
			this.SecurityGroups = new ObservableCollection<Group>();
			this.ComfortGroups = new ObservableCollection<Group>();
			this.LocalGroups = new ObservableCollection<Group>();
			this.Users = new ObservableCollection<User>();
			this.UserRemotes = new BindingCollection<UserRemote>();
			this.RemoteButtons = new BindingCollection<RemoteButton>();
			this.Functions = new BindingCollection<Function>();
			this.FunctionsLibrary = new FlatTree<Function>();

			this.ActuatorHardware.CollectionChanged += ActuatorHardware_CollectionChanged;
			this.Groups.CollectionChanged += Groups_CollectionChanged;
			this.Functions.Added += Functions_Added;
			this.Functions.Removed += Functions_Removed;
			this.Hardware.Added += this.Hardware_Added;
			this.Remotes.Removed += Remotes_Removed;
			this.Users.CollectionChanged += Users_Removed;
			this.FunctionsLibrary.CollectionChanged += FunctionsLibrary_CollectionChanged;

			// The built-in entry has an empty ID; NameConfigurationObjects recognises it by that
			// ID and names it "BuCo".
			this.IPIOs.Add(new IPIO(this) { Address = "", ID = "", Host = "", Port = "", Name = "BuCo", LastUptime = 0 });

			this.ResetGroups();
		}

		/// <summary>
		/// Links each added pair through ActuatorHardware_Added, then unlinks each removed pair
		/// through ActuatorHardware_Removed.
		/// </summary>
		private void ActuatorHardware_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (ActuatorHardware ah in e.GetAdded<ActuatorHardware>())
			{
				this.ActuatorHardware_Added(ah);
			}
			foreach (ActuatorHardware ah in e.GetRemoved<ActuatorHardware>())
			{
				this.ActuatorHardware_Removed(ah);
			}
		}

		/// <summary>
		/// Files each added group into the per-type lists and checks its address, then undoes the
		/// bookkeeping for each removed group.
		/// </summary>
		private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (Group g in e.GetAdded<Group>())
			{
				this.Groups_Added(g);
			}
			foreach (Group g in e.GetRemoved<Group>(this.Groups))
			{
				this.Groups_Removed(g);
			}
		}
		private void ActuatorGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (ActuatorGroup ag in e.GetAdded<ActuatorGroup>())
			{
				this.ActuatorGroups_Added(ag);
			}
			foreach (ActuatorGroup ag in e.GetRemoved<ActuatorGroup>())
			{
				this.ActuatorGroups_Removed(ag);
			}
		}

		~BuCo()
		{
			this.ActuatorHardware.CollectionChanged -= ActuatorHardware_CollectionChanged;
			this.Groups.CollectionChanged -= Groups_CollectionChanged;
			this.Functions.Added -= Functions_Added;
			this.Functions.Removed -= Functions_Removed;
			this.Hardware.Added -= this.Hardware_Added;
			this.Remotes.Removed -= Remotes_Removed;
			this.Users.CollectionChanged -= Users_Removed;
			this.FunctionsLibrary.CollectionChanged -= FunctionsLibrary_CollectionChanged;
		}

		/// <summary>
		/// Runs when functions enter the library. Each AlwaysAssigned comfort or security function
		/// is cloned into every existing group of that kind that has no function with the same name
		/// and none whose Replaces equals that name. Other function types are ignored, and groups
		/// created later receive their clones in CreateGroup.
		/// </summary>
		void FunctionsLibrary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (Function func in e.GetAdded<Function>())
			{
				if (func.AlwaysAssigned)
				{
					switch (func.Type)
					{
						case FunctionType.Comfort:
							foreach (Group cz in this.ComfortGroups.Where(cz => !cz.Functions.Any(f => f.Name == func.Name || f.Replaces == func.Name)))
							{
								cz.AddFunction(func.Clone());
							}
							break;

						case FunctionType.Security:
							foreach (Group sz in this.SecurityGroups.Where(cz => !cz.Functions.Any(f => f.Name == func.Name || f.Replaces == func.Name)))
							{
								sz.AddFunction(func.Clone());
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Resolves both IDs with TryGet and ignores the pair silently when either the actuator or
		/// the group is unknown.
		/// </summary>
		private void ActuatorGroups_Added(ActuatorGroup actgrp)
		{
			if (actgrp == null) return;

			Actuator act = this.Actuators.TryGet(actgrp.ActuatorID);
			Group grp = this.Groups.TryGet(actgrp.GroupID);

			if (act == null || grp == null) return;

			// Needs to be recursed "upward"
			grp.AddActuator(act, true);
		}

		/// <summary>
		/// Nothing happens when the actuator ID is unknown. The group is taken from the actuator's
		/// own list when present, and is dropped from that list together with its parent. Otherwise
		/// the group is looked up in Groups.
		/// </summary>
		private void ActuatorGroups_Removed(ActuatorGroup actgrp)
		{
			if (actgrp == null) return;

			Actuator act = this.Actuators.TryGet(actgrp.ActuatorID);
			Group grp = null;
			if (act != null)
			{
				grp = act.Groups.FirstOrDefault(g => g.ID == actgrp.GroupID);
				if (grp != null) // If we find group from actuator
				{
					act.Groups.Remove(grp);

					if (grp.Parent != null)
					{
						act.Groups.Remove(grp.Parent);
					}
				}
				else // If we don't actuator doesn't have group
				{
					grp = this.Groups.TryGet(actgrp.GroupID);
				}

				if (grp != null) // Now if group is still null, we forget about it
				{
					grp.RemoveActuator(act, true);
				}
			}
		}

		/// <summary>
		/// Throws when the group belongs to another instance. Otherwise the group is added to every
		/// per-type list that matches its runtime type. A Facade-typed group that is not a Facade
		/// instance fails the cast.
		/// </summary>
		private void Groups_Added(Group g)
		{
			if (g == null) return;

			if (g.BuCo != this)
			{
				throw new ArgumentException("Trying to add Group from other BuCo.");
			}

			if (g.Type == GroupType.Facade)
			{
				log.Debug("Adding Facade: " + g.Name);
				this.Facades.Add((Facade)g);
			}

			SecurityGroup sz = g as SecurityGroup;
			if (sz != null)
			{
				this.SecurityGroups.Add(sz);
			}

			ComfortGroup cz = g as ComfortGroup;
			if (cz != null)
			{
				this.ComfortGroups.Add(cz);
			}

			LocalGroup lg = g as LocalGroup;
			if (lg != null)
			{
				this.LocalGroups.Add(lg);
			}

			// Let's check for the address
			if (g.Address < 0 || CheckForDuplicateGroupAddress(g.Address))
			{
				g.Address = GenerateGroupAddress();
			}


		}
		/// <summary>
		/// Drops the group's actuator pairs and its functions, then takes it out of every per-type
		/// list it is in.
		/// </summary>
		private void Groups_Removed(Group grp)
		{
			if (grp == null) return;

			log.Debug("Removing Group: " + grp.Name + " " + grp.Type);

			// Remove ActuatorGroups
			List<ActuatorGroup> actuatorGroups =
				this.ActuatorGroups.Where(ag => ag.GroupID == grp.ID).ToList();
			foreach (ActuatorGroup ag in actuatorGroups)
			{
				this.ActuatorGroups.Remove(ag);
			}

			// We remove functions as well
			foreach (Function f in grp.Functions)
			{
				this.Functions.Remove(f);
			}

			if (grp.Type == GroupType.Facade)
			{
				log.Debug("Removing Facade: " + grp.Name + " " + grp.Type);
				Facade fd = grp as Facade;
				if (fd != null)
				{
					this.Facades.Remove(fd);
				}
			}
			{
				SecurityGroup sg = grp as SecurityGroup;
				if (sg != null)
				{
					this.SecurityGroups.Remove(sg);
				}
				ComfortGroup cg = grp as ComfortGroup;
				if (cg != null)
				{
					this.ComfortGroups.Remove(cg);
				}
				LocalGroup lg = grp as LocalGroup;
				if (lg != null)
				{
					this.LocalGroups.Remove(lg);
				}
			}


		}


		/// <summary>
		/// Links the actuator and the hardware both ways without making duplicates; the pair is
		/// ignored when either ID does not resolve.
		/// </summary>
		private void ActuatorHardware_Added(ActuatorHardware acthw)
		{
			if (acthw == null) return;

			Actuator a = this.Actuators.TryGet(acthw.ActuatorID);

			if (a == null) return;

			Hardware h = this.Hardware.FirstOrDefault(h2 => h2.ID == acthw.HardwareID);

			if (h == null) return;

			if (!a.AvailableHardware.Contains(h))
			{
				a.AvailableHardware.Add(h);
			}
			if (!h.Actuators.Contains(acthw))
			{
				h.Actuators.Add(acthw);
			}

		}
		/// <summary>
		/// Hardware is found by ID in Hardware, so the hardware must still be in that collection
		/// for both sides to be unlinked.
		/// </summary>
		private void ActuatorHardware_Removed(ActuatorHardware acthw)
		{
			if (acthw == null) return;

			Actuator a = this.Actuators.TryGet(acthw.ActuatorID);

			if (a == null) return;

			Hardware h = this.Hardware.FirstOrDefault(h2 => h2.ID == acthw.HardwareID);
			if (h == null) return;

			a.AvailableHardware.Remove(h);
			h.Actuators.Remove(acthw);
		}

		/// <summary>
		/// Finds the owning group by matching the group ID with func.Owner and removes the function
		/// from that group's list.
		/// </summary>
		private void Functions_Removed(BindingCollectionBase sender, ref object obj)
		{
			Function func = obj as Function;
			if (func == null) return;

			Group grp = this.Groups.FirstOrDefault(g => g.ID == func.Owner);
			if (grp == null) return;

			grp.Functions.Remove(func);
		}

		/// <summary>
		/// Adds the function to its owner group when it is not there yet. func.BuCo is set only
		/// when the owner group is found, because the method returns early otherwise.
		/// </summary>
		private void Functions_Added(BindingCollectionBase sender, ref object obj)
		{
			Function func = obj as Function;
			if (func == null) return;

			Group grp = this.Groups.TryGet(func.Owner);
			if (grp == null) return;

			if (!grp.Functions.Contains(func))
			{
				grp.AddFunction(func);
			}

			func.BuCo = this;
		}

		private void Hardware_Added(BindingCollectionBase sender, ref object obj)
		{
		}

		/// <summary>
		/// Removing a remote also removes every UserRemote that refers to its ID.
		/// </summary>
		private void Remotes_Removed(BindingCollectionBase sender, ref object obj)
		{
			Remote remote = obj as Remote;

			if (remote == null) return;

			// ToList takes a snapshot, so removing from UserRemotes does not disturb the
			// enumeration.
			foreach (UserRemote urem in this.UserRemotes.Where(u => u.RemoteID == remote.ID).ToList())
			{
				this.UserRemotes.Remove(urem);
			}

		}


		/// <summary>
		/// Runs on every change to Users but acts only on removed users, dropping their UserRemote
		/// entries.
		/// </summary>
		private void Users_Removed(object sender, NotifyCollectionChangedEventArgs e)
		{
			IEnumerable<User> users = e.GetRemoved<User>();
			foreach (User user in users)
			{
				var remotesToRemove = from remote in this.UserRemotes where remote.UserID == user.ID select remote;
				foreach (UserRemote remote in remotesToRemove.ToList())
				{
					this.UserRemotes.Remove(remote);
				}
			}
		}

		#region Convenience Methods

		/* Set and get Parameter simulating a Key-value dictionary */
		public void SetParameter(string key, string value)
		{
			// Linear search where the first matching key wins. A non-null value creates or
			// overwrites the entry, and a null value removes it, so later reads fall back to their
			// defaults.
			Parameter p = this.Parameters.FirstOrDefault(pr => pr.Key == key);
			if (value != null)
			{
				if (p == null)
				{
					p = new Parameter(key, value);
					this.Parameters.Add(p);
				}
				else
				{
					p.Value = value;
				}
			}
			else if (p != null)
			{
				this.Parameters.Remove(p);
			}

			// Only BuildingName is announced here; other parameter-backed properties raise their
			// own notification in their setters.
			if (key == "BuildingName")
			{
				Changed("BuildingName");
			}
		}

		/// <summary>
		/// Returns null when no parameter has the key.
		/// </summary>
		public string GetParameter(string key)
		{
			Parameter p = this.Parameters.FirstOrDefault(pr => pr.Key == key);
			if (p != null)
			{
				return p.Value;
			}
			else
			{
				return null;
			}
		}

		public string GetParameter(string key, string defaultValue)
		{
			string val = GetParameter(key);
			if (val == null)
			{
				return defaultValue;
			}
			else
			{
				return val;
			}
		}

		/// <summary>
		/// A missing key becomes an empty string, which fails TryParse, so both a missing and a
		/// non-numeric value return defaultValue.
		/// </summary>
		public int GetParameter(string key, int defaultValue)
		{
			int ret;
			if (Int32.TryParse(GetParameter(key, ""), out ret))
			{
				return ret;
			}
			else
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Parses through BuCoFormat built with false, where ParseXML uses true, and both then run
		/// CleanConfiguration on this instance.
		/// </summary>
		public void Parse(string data)
		{
			BuCoFormat bcf = new BuCoFormat(false);
			BuCo buCo = this;
			bcf.Parse(data, buCo);
			buCo.CleanConfiguration();
		}

		/** Representation of this object as String. */
		public string Generate()
		{
			// Generates text through BuCoFormat built with false, the counterpart of Parse.
			BuCoFormat bcf = new BuCoFormat(false);
			return bcf.Generate(this);
		}


		public void ParseXML(string data)
		{
			BuCoFormat bcf = new BuCoFormat(true);
			BuCo buCo = this;
			bcf.Parse(data, buCo);
			buCo.CleanConfiguration();
		}

		/** Representation of this object as String. */
		public string GenerateXML()
		{
			BuCoFormat bcf = new BuCoFormat(true);
			return bcf.Generate(this);
		}

		/// <summary>
		/// Writes the XML form straight into the given stream.
		/// </summary>
		public void GenerateXML(ref Stream stream)
		{
			BuCoFormat bcf = new BuCoFormat(true);
			bcf.Generate(this, ref stream);
		}

		/// <summary>
		/// Cleans this model first, then builds a new instance with the same monitor and copies
		/// data and metadata into it through both formats. The clone shares this model's Floorplans
		/// element reference and is cleaned as well.
		/// </summary>
		public BuCo Clone()
		{
			this.CleanConfiguration();
			BuCo clone = new BuCo(this.monitor);
			BuCoFormat bcf = new BuCoFormat(false);
			bcf.Clone(this, ref clone);
			BuCoMetadataFormat bcmf = new BuCoMetadataFormat();
			bcmf.Clone(this, ref clone);
			clone.Floorplans = this.Floorplans;
			clone.CleanConfiguration();
			return clone;
		}

		/// <summary>
		/// Copies the other model's data and metadata into this one and takes over its Floorplans
		/// element; no CleanConfiguration runs afterwards.
		/// </summary>
		public void Merge(BuCo buCo)
		{
			BuCoFormat bcf = new BuCoFormat(false);
			BuCo target = this;
			bcf.Clone(buCo, ref target);
			BuCoMetadataFormat bcmf = new BuCoMetadataFormat();
			bcmf.Clone(buCo, ref target);
			Floorplans = buCo.Floorplans;
		}

		/// <summary>
		/// Spaces become underscores before AlphaNumeric is applied. A clash with any group ID or
		/// name gives numbered suffixes, so "Living Room" becomes "Living_Room", then
		/// "Living_Room_1", "Living_Room_2" and so on.
		/// </summary>
		public String GenerateGroupID(String groupName)
		{
			groupName = groupName.Replace(' ', '_');
			groupName = groupName.AlphaNumeric("_");
			if (this.Groups.FirstOrDefault(g => g.ID == groupName || g.Name == groupName) != null)
			{
				int i = 1;
				string ret;
				do
				{
					ret = groupName + "_" + (i++);
				} while (this.Groups.FirstOrDefault(g => g.ID == ret || g.Name == ret) != null);
				return ret;
			}
			else
			{
				return groupName;
			}
		}

		/// <summary>
		/// Same scheme as GenerateGroupID, checked against the IDs and names of remotes.
		/// </summary>
		public String GenerateRemoteID(String remoteName)
		{
			remoteName = remoteName.Replace(' ', '_');
			remoteName = remoteName.AlphaNumeric("_");
			if (this.Remotes.FirstOrDefault(r => r.ID == remoteName || r.Name == remoteName) != null)
			{
				int i = 1;
				string ret;
				do
				{
					ret = remoteName + "_" + (i++);
				} while (this.Remotes.FirstOrDefault(r => r.ID == ret || r.Name == ret) != null);
				return ret;
			}
			else
			{
				return remoteName;
			}
		}

		/// <summary>
		/// Remotes and actuators share one ID space; no other collection is checked.
		/// </summary>
		public bool NodeIDExists(string id)
		{
			if (this.Remotes.Any(r => r.ID == id))
				return true;
			if (this.Actuators.Any(a => a.ID == id))
				return true;
			return false;
		}

		/// <summary>
		/// Counts up from 0 and builds "F0" plus Utils.ToHex of the counter, left-padded with zeros
		/// to four characters and upper-cased. The first ID not used by a remote or actuator is
		/// returned.
		/// </summary>
		public String GenerateNodeID()
		{
			string id;
			int i = 0;
			do
			{
				id = "F0" + Utils.ToHex(i++).PadLeft(4, '0').ToUpper();
			} while (NodeIDExists(id));
			return id;
		}

		/// <summary>
		/// Returns the first group whose Functions list holds a function equal by == to the
		/// argument, or null.
		/// </summary>
		public Group FindGroupForFunction(Function function)
		{
			foreach (Group g in this.Groups)
			{
				foreach (Function f in g.Functions)
				{
					if (function == f)
					{
						return g;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rules for parents: Security needs a Building or Facade parent, Comfort needs a Security
		/// parent, and Local, Building and Hidden need none. Other types throw. The ID is generated
		/// before the group is added to Groups, which triggers Groups_Added.
		/// </summary>
		public Group CreateGroup(String name, GroupType type, Group parent)
		{

			// Throws early for any type outside Building, Hidden and Local when parent is null, so
			// the parent.Type checks below never see null.
			if (parent == null && type != GroupType.Building && type != GroupType.Hidden && type != GroupType.Local)
			{
				throw new ArgumentException("Group parent parameter is null when parent is needed.");
			}
			Group retval = null;

			switch (type)
			{
				case GroupType.Security:
					retval = new SecurityGroup(this);
					retval.Name = name;
					retval.ID = this.GenerateGroupID(name);
					if (parent.Type != GroupType.Building && parent.Type != GroupType.Facade)
					{
						throw new ArgumentException("Group parent type not suitable.");
					}
					((SecurityGroup)retval).Facade = parent as Facade;
					// New security and comfort groups receive clones of the AlwaysAssigned library
					// functions of their own kind.
					foreach (Function func in FunctionsLibrary.Where(f => f.Type == FunctionType.Security && f.AlwaysAssigned))
					{
						retval.AddFunction(func.Clone());
					}
					break;
				case GroupType.Comfort:
					retval = new ComfortGroup(this);
					retval.Name = name;
					retval.ID = this.GenerateGroupID(name);
					if (parent.Type != GroupType.Security)
					{
						throw new ArgumentException("Group parent type not suitable.");
					}
					((ComfortGroup)retval).Facade = parent.Facade;
					foreach (Function func in FunctionsLibrary.Where(f => f.Type == FunctionType.Comfort && f.AlwaysAssigned))
					{
						retval.AddFunction(func.Clone());
					}
					break;
				case GroupType.Local:
					if (parent != null)
					{
						throw new ArgumentException("Parent parameter must be null for Local groups.");
					}
					retval = new LocalGroup(this) { Name = name, ID = this.GenerateGroupID(name) };
					break;
				case GroupType.Building:
					if (parent != null)
					{
						throw new ArgumentException("Parent parameter must be null for Building");
					}
					retval = new Building(this) { Name = name, ID = this.GenerateGroupID(name) };
					break;
				case GroupType.Hidden:
					if (parent != null)
					{
						throw new ArgumentException("Parent parameter must be null for Hidden groups.");
					}
					retval = new Group(this, type) { Name = name, ID = this.GenerateGroupID(name) };
					break;
				default:
					throw new ArgumentException("Type not supported to be created with this method");
			}
			// Parent is set before the Add, so handlers that react to the new group already see
			// it.
			retval.Parent = parent;
			this.Groups.Add(retval);
			return retval;
		}



		/// <summary>
		/// Adds each non-null actuator to the group. For Security, Comfort and Facade groups, the
		/// actuator is also removed from every other group of the same kind, so it belongs to at
		/// most one of them.
		/// </summary>
		public void AddActuatorsToGroup(IEnumerable<Actuator> actuators, Group group)
		{
			List<Group> changedGroups = new List<Group>();
			foreach (Actuator actuator in actuators)
			{
				if (actuator == null)
					continue;
				log.Debug("Added actuator: " + actuator.Name + " to Group: " + group.Name);

				// Add actuator to group
				group.AddActuator(actuator, true);

				/* We remove the actuator from other groups (If present) of the same type*/
				IEnumerable<Group> otherGroups = null;
				if (group.Type == GroupType.Security)
				{
					otherGroups = this.SecurityGroups.Where(g => g != group);
				}
				else if (group.Type == GroupType.Comfort)
				{
					otherGroups = this.ComfortGroups.Where(g => g != group);
				}
				else if (group.Type == GroupType.Facade)
				{
					otherGroups = this.Facades.Where(g => g != group).Cast<Group>();
				}

				if (otherGroups != null)
				{
					foreach (Group ogrp in otherGroups)
					{
						if (ogrp.Actuators.Contains(actuator))
						{
							ogrp.RemoveActuator(actuator, true);
							changedGroups.Add(ogrp);
							log.Debug("Removed actuator: " + actuator.Name + " from SecZone: " + ogrp.Name);
						}
					}
				}
			}
		}
		/// <summary>
		/// Iterates over a copy of act.Groups because removal can change it. Removing the hardware
		/// links fires ActuatorHardware_Removed, which unlinks both sides; it finds the actuator
		/// only while it is still in Actuators, so the actuator is removed after its links.
		/// </summary>
		public void RemoveActuator(Actuator act)
		{
			// The unassigned state is left alone, so the actuator does not end up in the
			// Unassigned group on its way out.
			foreach (Group grp in act.Groups.ToList())
			{
				grp.RemoveActuator(act, false);
			}

			List<ActuatorHardware> acthwlist = this.ActuatorHardware.Where(ah => ah.ActuatorID == act.ID).ToList();
			foreach (ActuatorHardware acthw in acthwlist)
			{
				this.ActuatorHardware.Remove(acthw);
			}
			// Removed from Actuators only after its hardware pairs are gone.
			this.Actuators.Remove(act);

			// Created lazily because the constructor leaves this collection null.
			if (this.RemovedActuators == null)
			{
				this.RemovedActuators = new ObservableCollection<Actuator>();
			}
			this.RemovedActuators.Add(act);
			log.Debug("Removed actuator: " + act.Name);
		}

		/// <summary>
		/// Only actuators already in the group are removed; the others are skipped.
		/// </summary>
		public void RemoveActuatorsFromGroup(IEnumerable<Actuator> actuators, Group group)
		{
			foreach (Actuator actuator in actuators)
			{
				if (group.Actuators.Contains(actuator))
				{
					group.RemoveActuator(actuator, true);
					log.Debug("Removed actuator: " + actuator.Name + " from group: " + group.Name);
				}
			}
		}

		/// <summary>
		/// Starts from the stored NextFunctionExecuteID, or 1 when missing, and moves up past any
		/// InternalID already in use. Passes repeat until one finds no clash. With stored 5 and IDs
		/// 5 and 6 in use, it returns 7 and stores 8. A non-numeric stored value throws.
		/// </summary>
		public int GenerateExecuteID()
		{
			int nextID = Int32.Parse(this.GetParameter("NextFunctionExecuteID", "1"));
			bool OK;
			do
			{
				OK = true;
				foreach (FunctionExecute ex in this.Functions.SelectMany(ex => ex.ExecuteList).ToList())
				{
					if (ex.IsInternalIDSet && ex.InternalID == nextID)
					{
						OK = false;
						nextID++;
					}
				}
			} while (!OK);
			this.SetParameter("NextFunctionExecuteID", (nextID + 1).ToString());
			return nextID;
		}

		/// <summary>
		/// Returns one above the highest group address. It returns 1 when there are no groups or
		/// the maximum is negative, so addresses 0 and 4 give 5, and all -1 gives 1.
		/// </summary>
		public int GenerateGroupAddress()
		{
			int retval = -1;
			if (this.Groups.Count > 0)
			{
				retval = this.Groups.Max(g => g.Address);
			}

			if (retval >= 0)
			{
				return retval + 1;
			}
			return 1;
		}

		/// <summary>
		/// Candidates are the actuator's hardware pairs. For IO motors they are limited to hardware
		/// below IOMaxPairedNodes and sorted by AverageRSSI. The winner has the fewest actuators on
		/// its hardware, with hardware missing counted as Int32.MaxValue. Returns false when no
		/// candidate exists.
		/// </summary>
		public bool AssignHardware(Actuator act)
		{
			IEnumerable<ActuatorHardware> ahs = this.ActuatorHardware.Where(ah => ah.ActuatorID == act.ID);

			if (act.MotorType == ActuatorMotorType.IO_Motor)
			{
				// Only take the hardware that can handle more actuators (ActuatorHardware closest to 0)
				ahs = ahs.Where(a => a.Hardware != null &&
					a.Hardware.Actuators.Count < a.Hardware.IOMaxPairedNodes)
					.OrderBy(ah => ah.AverageRSSI);
			}


			ActuatorHardware retah = ahs.FirstOrDefault();
			if (retah == null)
			{
				return false;
			}

			int minNumActs = retah.Hardware != null ? retah.Hardware.Actuators.Count : System.Int32.MaxValue;

			foreach (ActuatorHardware ah in ahs)
			{
				int numActs = ah.Hardware != null ? ah.Hardware.Actuators.Count : System.Int32.MaxValue;
				// The strict comparison keeps the earliest candidate on a tie, so for IO motors
				// the RSSI order breaks ties.
				if (numActs < minNumActs)
				{
					minNumActs = numActs;
					retah = ah;

				}
			}
			act.HardwareID = retah.HardwareID;
			log.Info("Analyse;AssignHardware;assign actuator " + act.ID + " to " + act.HardwareID);
			return true;
		}

		/// <summary>
		/// Each function found using one of the sensors is removed from Functions, which also
		/// removes it from its owner group through Functions_Removed.
		/// </summary>
		public void RemoveAssociatedFunctions(IEnumerable<Sensor> sensors)
		{
			foreach (Sensor s in sensors)
			{
				// A snapshot is needed because matching functions are removed from the collection
				// during the loop.
				foreach (Function func in this.Functions.ToList())
				{
					if (func.IsUsingSensor(s))
					{
						this.Functions.Remove(func);
					}
				}
			}
		}

		/// <summary>
		/// First script whose ScriptType matches the remote's, or null.
		/// </summary>
		public Script GetDefaultRemoteScript(Remote remote)
		{
			return this.Scripts.FirstOrDefault(s => s.ScriptType == remote.ScriptType);
		}

		/// <summary>
		/// Blocks the Building group with a security block, passing PositionStop for both
		/// positions.
		/// </summary>
		public void LockBuilding(IBuCoController controller)
		{
			controller.Block(this.BuildingGroup, ClientBlockType.SecurityBlock, Actuator.PositionStop, Actuator.PositionStop);
		}

		/// <summary>
		/// The actuator is taken through the Actuators indexer by ID, and the group by ID, which
		/// may be null.
		/// </summary>
		public Function GetFunctionForCommandState(CommandState state)
		{
			Actuator actuator = this.Actuators[state.ActuatorID];
			Group group = this.Groups.FirstOrDefault(g => g.ID == state.GroupID);
			return GetFunction(actuator, group, state.LineNo, state.FuncOwner, state.Priority, state.Type);
		}

		/// <summary>
		/// Maps a command state to a function name first. Block commands from owners starting with
		/// "PC_Client" compare their priority with the fixed DEFAULT_PC_* constants, so 3000 gives
		/// "PC Building Lock" and 5000 gives "PC Security Zone Lock". KEYLOCK and FIRE alarms and
		/// errors are building-wide. When no name results, as for other types or other alarm
		/// owners, the function is found by execute line number.
		/// </summary>
		public Function GetFunction(Actuator actuator, Group group, int lineno, string owner, int priority, CommandStateType type)
		{
			string funcName = null;
			bool buildingFunc = false;
			if (type == CommandStateType.Block)
			{
				if (owner.StartsWith("PC_Client"))
				{
					if (priority == DEFAULT_PC_BUILDING_LOCK_PRIORITY)
					{
						funcName = "PC Building Lock";
					}
					else if (priority == DEFAULT_PC_SECURITY_LOCK_PRIORITY)
					{
						funcName = "PC Security Zone Lock";
					}
					else
					{
						funcName = "Local PC Command";
					}
				}
				else
				{
					funcName = "External Command";
				}
			}
			else if (type == CommandStateType.Local)
			{
				funcName = "Local Command";
			}
			else if (type == CommandStateType.Alarm)
			{
				if (owner == "KEYLOCK")
				{
					funcName = KeyLockFunctionName;
					buildingFunc = true;
				}
				else if (owner == "FIRE")
				{
					funcName = MajorAlarmFunctionName;
					buildingFunc = true;
				}
			}
			else if (type == CommandStateType.Error)
			{
				funcName = MajorErrorFunctionName;
				buildingFunc = true;
			}

			if (funcName != null)
			{
				Function retfunc;
				// Building-wide names, or a Building group, are searched across all security
				// groups only when there is no actuator security zone; otherwise the actuator's
				// zone below is used.
				if (buildingFunc || (group != null && group.Type == GroupType.Building))
				{
					// Find this function in our securityzones
					if (actuator == null || actuator.SecurityZone == null)
					{
						foreach (SecurityGroup sec in this.SecurityGroups)
						{
							Function func = sec.Functions.FirstOrDefault(fu => fu.Name == funcName);
							if (func != null)
							{
								retfunc = func;
								return retfunc;
							}
						}
						return null;
					}
				}
				// An actuator takes precedence over the group: only its own security zone is
				// searched.
				if (actuator != null)
				{
					//find the function inside the sec-zone
					if (actuator.SecurityZone == null)
					{
						return null;
					}
					return actuator.SecurityZone.Functions.FirstOrDefault(f => f.Name == funcName);
				}
				else if (group != null)
				{
					// For a facade, the first of its security zones holding the name wins; other
					// groups match functions by owner ID and name.
					if (group is Facade)
					{
						Facade fGrp = (Facade)group;
						foreach (SecurityGroup sec in fGrp.SecurityZones)
						{
							Function func = sec.Functions.FirstOrDefault(fu => fu.Name == funcName);
							if (func != null)
							{
								retfunc = func;
								return retfunc;
							}
						}
					}
					else
					{
						return Functions.FirstOrDefault(f => f.Owner == group.ID && f.Name == funcName);
					}
				}
			}
			else
			{
				// find in functionexecute - maxprio should be priority
				var executeFunction = this.Functions.SelectMany(f => f.ExecuteList).FirstOrDefault(fe => fe.InternalID == lineno);
				if (executeFunction == null)
				{
					return null;
				}
				return executeFunction.Function;
			}
			return null;
		}



		/// <summary>
		/// Removes every group not named Unassigned, each passing through Groups_Removed. It makes
		/// sure the Unassigned group holds a clone of the Default function when the library has
		/// one, then creates a fresh Building group.
		/// </summary>
		public void ResetGroups()
		{
			// clean up groups
			foreach (Group group in this.Groups.ToList().Where(g => g.Name != UnassignedGroupName))
			{
				this.Groups.Remove(group);
			}

			// Make unassigned functions available
			if (!this.UnassingedGroup.Functions.Any(f => f.Name == DefaultFunctionName))
			{
				Function defaultFunc = this.DefaultFunction;
				if (defaultFunc != null)
					this.UnassingedGroup.Functions.Add(defaultFunc.Clone());
			}
			this.CreateGroup(BuildingGroupName, GroupType.Building, null);
		}

		public void NameConfigurationObjects()
		{
			// IPIOs without a name get "BuCo" when their ID is empty, and otherwise a unique "IPIO
			// n" name.
			foreach (IPIO ipio in IPIOs)
			{
				if (ipio.Name == null)
				{
					if (ipio.ID == "")
						ipio.Name = "BuCo";
					else
						ipio.Name = this.IPIOs.GetUniqueID(n => "IPIO " + n, (o, n) => o.Name == n);
				}
				foreach (Hardware hw in ipio.Hardware)
				{
					// Hardware counts as unnamed when its name is empty or equal to its ID; it
					// then gets a unique name by kind, such as "IO Interface n".
					if (string.IsNullOrEmpty(hw.Name) || hw.Name == hw.ID)
					{
						if (hw.IsSensorBox)
						{
							if (!hw.IsElsnerSensorbox)
							{
								hw.Name = this.Hardware.GetUniqueID(n => "Sensorbox " + n, (o, n) => o.Name == n);
							}
							else
							{
								hw.Name = this.Hardware.GetUniqueID(n => "Compact sensorbox " + n, (o, n) => o.Name == n);
							}
						}
						else if (hw.IsIOInterface)
						{
							hw.Name = this.Hardware.GetUniqueID(n => "IO Interface " + n, (o, n) => o.Name == n);
						}
						else if (hw.IsSDNInterface)
						{
							hw.Name = this.Hardware.GetUniqueID(n => "SDN Interface " + n, (o, n) => o.Name == n);
						}
						else
						{
							hw.Name = this.Hardware.GetUniqueID(n => hw.Type + " " + n, (o, n) => o.Name == n);
						}
					}
				}
			}
			// Sensors are visited in Index order, so automatic numbers follow the sensor index on
			// each box.
			foreach (Hardware h in this.Sensorboxes)
			{
				foreach (Sensor sensor in h.Sensors.OrderBy(s => s.Index))
				{
					if (string.IsNullOrEmpty(sensor.Name) || sensor.Name == sensor.ID)
					{
						switch (sensor.Type)
						{
							case SensorType.Sun:
								sensor.Name = this.Sensors.GetUniqueID(n => "Sun " + n, (o, n) => o.Name == n);
								break;
							case SensorType.Temp:
								sensor.Name = this.Sensors.GetUniqueID(n => "Temperature " + n, (o, n) => o.Name == n);
								break;
							case SensorType.Switch:
								sensor.Name = this.Sensors.GetUniqueID(n => "Switch " + n, (o, n) => o.Name == n);
								break;
							case SensorType.WindSpeed:
								sensor.Name = this.Sensors.GetUniqueID(n => "Wind speed " + n, (o, n) => o.Name == n);
								break;
							case SensorType.WindDir:
								sensor.Name = this.Sensors.GetUniqueID(n => "Wind direction " + n, (o, n) => o.Name == n);
								break;
							case SensorType.Rain:
								sensor.Name = this.Sensors.GetUniqueID(n => "Rain " + n, (o, n) => o.Name == n);
								break;
							default:
								sensor.Name = this.Sensors.GetUniqueID(n => sensor.Type + " " + n, (o, n) => o.Name == n);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Order matters here. The pairs for the IPIO's hardware are removed first, so
		/// AssignHardware cannot pick that hardware, while the hardware is still in Hardware so
		/// both sides get unlinked. Actuators with no other candidate are taken out of Actuators
		/// directly, not through RemoveActuator.
		/// </summary>
		public void RemoveIPIO(IPIO ipio)
		{
			foreach (Hardware hw in ipio.Hardware.ToList())
			{
				foreach (ActuatorHardware ah in this.ActuatorHardware.Where(ah => ah.HardwareID == hw.ID).ToList())
				{
					this.ActuatorHardware.Remove(ah);
				}
			}
			List<Actuator> noActuators = this.Actuators.Where(a => a.Hardware != null && a.Hardware.IPIO_ID == ipio.ID).ToList();
			foreach (Actuator a in noActuators)
			{
				if (!this.AssignHardware(a))
				{
					this.Actuators.Remove(a);
				}
			}
			// Functions using the box sensors are removed before the sensors themselves.
			var allSensors = ipio.Hardware.Where(h => h.IsSensorBox).SelectMany(hw => hw.Sensors).ToList();
			this.RemoveAssociatedFunctions(allSensors);
			foreach (Sensor s in allSensors)
			{
				this.Sensors.Remove(s);
			}
			foreach (Hardware hw in ipio.Hardware.ToList())
			{
				this.Hardware.Remove(hw);
			}
			this.IPIOs.Remove(ipio);

		}

		/* TELLS if this actuator is unassigned (and keeps it's value). It also has side effects! */
		public bool IsActuatorUnassigned(Actuator act)
		{
			// An actuator stays unassigned only while it is also unused, and once the flag is
			// cleared this method never sets it back.
			bool retval = act.IsUnassigned && !act.IsUsed;
			act.IsUnassigned = retval;
			return retval;
		}

		/// <summary>
		/// Notifies ActuatorGroupChange subscribers of one actuator-group change; nothing happens
		/// without subscribers.
		/// </summary>
		public void OnActuatorGroupChange(Actuator act, Group grp, ActuatorGroupEventArg.ActuatorGroupAction action)
		{
			if (this.ActuatorGroupChange != null)
			{
				this.ActuatorGroupChange(this, new ActuatorGroupEventArg { Actuator = act, Group = grp, Action = action });
			}
		}

		/// <summary>
		/// A group being checked counts itself once, so only a second match with the same address
		/// is a duplicate.
		/// </summary>
		private bool CheckForDuplicateGroupAddress(int address)
		{
			int number = 0;
			foreach (Group g in this.Groups)
			{
				if (g.Address == address)
				{
					number++;
					if (number > 1)
					{
						return true;
					}
				}
			}
			return false;
		}


		/** Will make sure that at least the groups that should exist are in the 
		 * model. */
		private void CleanConfiguration()
		{
			// REMOVE local groups without remotes
			foreach (var local in this.Groups.Where(g => g.Type == GroupType.Local).ToList().Cast<LocalGroup>())
			{
				// First pass keeps a local group only if some remote refers to the group object
				// itself.
				if (!this.Remotes.Any(r => r.LocalGroup == local))
				{
					this.Groups.Remove(local);
				}
			}
			foreach (var local in this.Groups.Where(g => g.Type == GroupType.Local).ToList().Cast<LocalGroup>())
			{
				// Second pass also requires a remote whose LocalGroupID equals the group ID, so a
				// group must pass both checks to stay. Cast throws if a Local-typed group is not a
				// LocalGroup.
				if (!this.Remotes.Any(r => r.LocalGroupID == local.ID))
				{
					this.Groups.Remove(local);
				}
			}

			// Add unassigned group if not found
			var dummy = this.UnassingedGroup;


			// Hardware that names an IPIO_ID without a matching IPIO gets a placeholder IPIO, one
			// per distinct ID.
			foreach (string ipioId in this.Hardware.Where(hw => !string.IsNullOrEmpty(hw.IPIO_ID) && hw.IPIO == null)
				.Select(h => h.IPIO_ID).Distinct())
			{
				this.IPIOs.Add(new IPIO(this) { ID = ipioId });
			}
		}
		#endregion

		/// <summary>
		/// Falls through to the typed overload; a non-BuCo argument becomes null there and compares
		/// unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as BuCo);
		}

		/// <summary>
		/// Compares only IPIOs, Groups, Actuators, ActuatorGroups, Hardware and Sensors, in order
		/// and element by element. Parameters, functions, remotes and users are not compared.
		/// </summary>
		public bool Equals(BuCo obj)
		{
			// If parameter is null, return false.
			if (Object.ReferenceEquals(this, obj)) return true;
			if (Object.ReferenceEquals(obj, null)) return false;

			if (!this.IPIOs.SequenceEqual(obj.IPIOs)) { return false; }
			if (!this.Groups.SequenceEqual(obj.Groups)) { return false; }
			if (!this.Actuators.SequenceEqual(obj.Actuators)) { return false; }
			if (!this.ActuatorGroups.SequenceEqual(obj.ActuatorGroups)) { return false; }
			if (!this.Hardware.SequenceEqual(obj.Hardware)) { return false; }
			if (!this.Sensors.SequenceEqual(obj.Sensors)) { return false; }

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Short summary with the IPIO, actuator and group counts only.
		/// </summary>
		public override string ToString()
		{
			return "IPIOs: " + this.IPIOs.Count + " " +
				"Actuators: " + this.Actuators.Count + " " +
				"Groups: " + this.Groups.Count;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The handler is copied to a local first, so the null check and the call use the same
		/// delegate.
		/// </summary>
		private void Changed(string property)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(property));
		}

	}
}
