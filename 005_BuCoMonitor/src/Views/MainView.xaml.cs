/*
 * Main monitor window that binds its own properties to the XAML layout and shows the state of a
 * BuCo model obtained through an IBuCoController. Setting BuCo fills the actuator grid, sensor
 * source list and group/actuator pickers, and setting Controller rebuilds the window's command
 * bindings. Command states are filtered into an observable list that is patched in place, so the
 * bound view keeps unchanged rows. Background threads accept syslog text over TCP, append each
 * line to a file and post filtered lines to the UI through the Dispatcher. A demo thread feeds
 * cycling values to emulated sensors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AnimeoGUIControls;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoMonitor.Properties;
using BuCoMonitor.Views.Interfaces;
using Microsoft.Win32;
using Utilities;

namespace BuCoMonitor.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : Window, IMainView, INotifyPropertyChanged, ISelection
	{
		private Group commandGroup;
		private Actuator commandActuator;
		private bool commandActive;
		private bool commandWrongPos;
		private CompositeCollection groups;
		private CompositeCollection actuators;
		private IEnumerable<CommandState> commandStates;
		private IEnumerable<Block> blocks;
		private IEnumerable<IPIO> subCos;
		private Thread demoThread;
		private List<UIActuator> uiactuators = new List<UIActuator>();
		/// <summary>
		/// Cookie returned by GetApplicationLog; 0 means no log has been loaded since the last
		/// clear.
		/// </summary>
		private ulong logsCookie;
		private BuCo buCo;
		private IBuCoController controller;
		private ObservableCollection<SyslogLine> syslogLines = new ObservableCollection<SyslogLine>();
		private List<string> syslogFilterList = new List<string>();
		private string syslogFilter = "";
		/// <summary>
		/// Longest kept syslog line, 65536 characters; extra characters are read and dropped.
		/// </summary>
		private const int MaxSyslogLineLength = 64 * 1024;

		public ObservableCollection<SyslogLine> SyslogLines { get { return syslogLines; } }

		public string SyslogFilter
		{
			get
			{
				return syslogFilter;
			}
			set
			{
				syslogFilter = value;
				// Receive threads read this list under the same lock, so it is rebuilt while they
				// are held off. Example: "foo  bar" yields ["foo", "bar"], since empty entries are
				// removed.
				lock (syslogFilterList)
				{
					syslogFilterList.Clear();
					if (!string.IsNullOrEmpty(syslogFilter))
					{
						foreach (var f in syslogFilter.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries))
						{
							syslogFilterList.Add(f);
						}
					}
				}
				this.Changed("SyslogFilter");
			}
		}

		private ObservableCollection<CommandState> filterCommandStates = new ObservableCollection<CommandState>();

		public MainView()
		{
			InitializeComponent();
			// Bindings in the layout resolve against this window's own properties.
			this.LayoutRoot.DataContext = this;
			if (Settings.Default.UseSysLog)
			{
				new Thread(() => SyslogListen()) { IsBackground = true }.Start();
			}
			// Goes through the Demo setter, so the demo thread starts here when the setting is on.
			this.Demo = Settings.Default.Demo;
		}

		#region Bound properties

		public object CommandGroupObj
		{
			get
			{
				return commandGroup;
			}
			set
			{
				// The pickers list a "-- All --" string ahead of the groups; the cast turns it
				// into null, which switches the group filter off.
				commandGroup = value as Group;
				Changed("CommandGroup");
				// Reassigning the same sequence reruns the filter with the new criteria.
				CommandStates = commandStates;
			}
		}

		public Group CommandGroup
		{
			get
			{
				return commandGroup;
			}
			set
			{
				commandGroup = value;
				Changed("CommandGroup");
				CommandStates = commandStates;
			}
		}

		public Actuator CommandActuator
		{
			get
			{
				return commandActuator;
			}
			set
			{
				commandActuator = value;
				Changed("CommandActuator");
				CommandStates = commandStates;
			}
		}

		public object CommandActuatorObj
		{
			get
			{
				return commandActuator;
			}
			set
			{
				commandActuator = value as Actuator;
				Changed("CommandActuator");
				CommandStates = commandStates;
			}
		}


		public bool CommandActive
		{
			get
			{
				return commandActive;
			}
			set
			{
				commandActive = value;
				Changed("CommandActive");
				this.CommandStates = commandStates;
			}
		}

		public bool CommandWrongPos
		{
			get
			{
				return commandWrongPos;
			}
			set
			{
				commandWrongPos = value;
				Changed("CommandWrongPos");
				this.CommandStates = commandStates;
			}
		}

		public CompositeCollection Groups
		{
			get { return groups; }
		}

		public CompositeCollection Actuators
		{
			get { return actuators; }
		}

		public ObservableCollection<CommandState> FilterCommandStates
		{
			get
			{
				return filterCommandStates;
			}
		}

		public IEnumerable<CommandState> CommandStates
		{
			get
			{
				return commandStates;
			}
			set
			{
				commandStates = value;
				// A state is kept only if it has a time after MinValue and passes every enabled
				// filter: active only, wrong position, group ID and actuator ID.
				var list = commandStates.Where(c =>
				{
					if (c.Time <= DateTime.MinValue)
					{
						return false;
					}
					if (this.CommandActive && !c.IsActive)
					{
						return false;
					}
					if (this.CommandWrongPos)
					{
						// Under the wrong-position filter a state is hidden when it reached its
						// target, or when the target is the secure position and it is up.
						if (c.Position == c.CurrentPosition || (c.Position == Actuator.PositionSecure && c.CurrentPosition == Actuator.PositionUp))
						{
							return false;
						}
					}
					if (this.CommandGroup != null && c.GroupID != this.CommandGroup.ID)
					{
						return false;
					}
					if (this.CommandActuator != null && c.ActuatorID != this.CommandActuator.ID)
					{
						return false;
					}
					return true;
				}).ToList();

				// Removals are done before additions, and rows in both lists are left alone, so
				// the bound view does not rebuild from scratch.
				foreach (var remove in this.filterCommandStates.ToList().Except(list).ToList())
				{
					this.filterCommandStates.Remove(remove);
				}
				foreach (var add in list.Except(this.filterCommandStates).ToList())
				{
					this.filterCommandStates.Add(add);
				}
				CommandStateView.ReSort();

				Changed("CommandStates");
			}
		}

		public IEnumerable<Block> Blocks
		{
			get
			{
				return blocks;
			}
			set
			{
				blocks = value;
				Changed("Blocks");
			}
		}

		public IEnumerable<IPIO> SubCos
		{
			get
			{
				return subCos;
			}
			set
			{
				subCos = value;
				Changed("SubCos");
			}
		}

		public bool Demo
		{
			get
			{
				return Settings.Default.Demo;
			}
			set
			{
				Settings.Default.Demo = value;
				Changed("Demo");
				if (Settings.Default.Demo && demoThread == null)
				{
					// Background thread, so it does not keep the process alive on exit.
					demoThread = new Thread(() => DemoMode());
					demoThread.IsBackground = true;
					demoThread.Start();
				}
				else if (demoThread != null)
				{
					demoThread.Abort();
					demoThread = null;
				}
			}
		}

		#endregion

		#region Event handling

		void Cell_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (!(sender is System.Windows.FrameworkElement))
			{
				return;
			}
			// Cells carry their UIActuator in Tag; any other sender is ignored.
			var actuator = ((System.Windows.FrameworkElement)sender).Tag as UIActuator;
			if (actuator == null)
			{
				return;
			}
			actuator.Selected = !actuator.Selected;
			// SelectedActuators is computed from the Selected flags, so bindings are told to read
			// it again.
			Changed("SelectedActuators");
		}

		private void Cell_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!(sender is System.Windows.FrameworkElement))
			{
				return;
			}
			var actuator = ((System.Windows.FrameworkElement)sender).Tag as UIActuator;
			if (actuator == null)
			{
				return;
			}
			actuator.Hovering = true;
		}

		private void Cell_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!(sender is System.Windows.FrameworkElement))
			{
				return;
			}
			var actuator = ((System.Windows.FrameworkElement)sender).Tag as UIActuator;
			if (actuator == null)
			{
				return;
			}
			actuator.Hovering = false;
		}
		#endregion

		#region UI event

		private class SensorSource
		{
			public string Name { get; set; }

			public Hardware Hardware { get; set; }

			public SensorType? SensorType { get; set; }
		}

		private void SensorBoxCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count <= 0)
			{
				return;
			}
			var source = (SensorSource)e.AddedItems[0];
			IEnumerable<Sensor> sensors;
			if (source.Hardware != null)
			{
				// The "-- All --" entry has neither Hardware nor SensorType and falls through to
				// all sensors.
				sensors = buCo.Sensors.Where(s => s.HardwareID == source.Hardware.ID);
			}
			else if (source.SensorType != null)
			{
				sensors = buCo.Sensors.Where(s => s.Type == source.SensorType.Value);
			}
			else
			{
				sensors = buCo.Sensors;
			}
			var sensorsList = new List<UISensor>();
			foreach (var sensor in sensors)
			{
				sensorsList.Add(new UISensor()
				{
					Sensor = sensor,
					Controller = this.Controller
				});
			}
			SensorsCtrl.Sensors = sensorsList;
		}

		private void UpdateBlocksButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Blocks = Controller.GetBlockList();
		}

		private void MonitorWindowButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			new MonitorWindow(new MonitorWindowPressenter(Controller)) { Owner = this }.Show();
		}

		#region Log

		private ObservableCollection<LogLine> logs = new ObservableCollection<LogLine>();
		private DateTime logsFrom = DateTime.Now;

		public ObservableCollection<LogLine> Logs
		{
			get
			{
				return logs;
			}
		}

		private void SaveLogsButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var dialog = new SaveFileDialog()
			{
				AddExtension = true,
				CheckPathExists = true,
				Filter = BuCoMonitor.Properties.Resources.SaveLogsFilter,
				OverwritePrompt = true,
				Title = BuCoMonitor.Properties.Resources.SaveLogTitle,
			};
			var r = dialog.ShowDialog();
			if (r == null || r.Value == false)
			{
				return;
			}
			// File.Create replaces an existing file.
			var f = File.Create(dialog.FileName);
			StreamWriter w = new StreamWriter(f);
			foreach (var line in this.logs)
			{
				// Each line is written as date, time and ID, then optional " g:", " f:" and " a:"
				// parts, then four spaces and the parameters.
				String txt = String.Format("{0} {1} {2}", line.Time.ToShortDateString(), line.Time.ToShortTimeString(), line.ID);
				if (line.GroupName != null)
				{
					txt += String.Format(" g:{0}", line.GroupName);
				}
				if (line.Function != null)
				{
					txt += String.Format(" f:{0}", line.FunctionNameAndAlias);
				}
				if (line.ActuatorName != null)
				{
					txt += String.Format(" a:{0}", line.ActuatorName);
				}
				w.WriteLine(txt + "    " + line.ParameterString);
			}
			w.Flush();
			f.Close();
		}

		private void ClearLogsButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.logs.Clear();
			// With the cookie reset, the next incremental load starts 60 seconds back instead of
			// at logsFrom.
			logsCookie = 0;
		}

		private void LoadLogsButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var from = logsFrom;
			// Index 0 continues from the last load; 1 to 4 clear the list and reload from 1 hour,
			// 24 hours, 7 days back or a fixed early date. Any other index keeps logsFrom.
			switch (LoadLogType.SelectedIndex)
			{
				case 0:
					if (logsCookie > 0)
					{
						from = logsFrom;
					}
					else
					{
						from = DateTime.Now - TimeSpan.FromSeconds(60);
					}
					break;
				case 1:
					logs.Clear();
					logsCookie = 0;
					from = DateTime.Now - TimeSpan.FromHours(1);
					break;
				case 2:
					logs.Clear();
					logsCookie = 0;
					from = DateTime.Now - TimeSpan.FromHours(24);
					break;
				case 3:
					logs.Clear();
					logsCookie = 0;
					from = DateTime.Now - TimeSpan.FromDays(7);
					break;
				case 4:
					logs.Clear();
					logsCookie = 0;
					from = new DateTime(1979, 3, 14);
					break;
			}
			ulong temp;
			var to = DateTime.Now;
			// GetApplicationLog updates the cookie by reference; the loop keeps fetching while it
			// changes, and each batch's To becomes the next start time.
			do
			{
				temp = logsCookie;
				var newLog = Controller.GetApplicationLog(from, to, ref logsCookie);
				if (temp != logsCookie)
				{
					this.logsFrom = from = newLog.To;
					foreach (var line in newLog.Lines)
					{
						line.UpdateClientParameters();
						// Each line is inserted at the front, so later lines end up above earlier
						// ones.
						this.logs.Insert(0, line);
					}
				}
			} while (temp != logsCookie);
		}

		private void SyslogClear_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.syslogLines.Clear();
		}
		#endregion

		#endregion

		private void FillSensorBoxCombo()
		{
			this.SensorBoxCombo.Items.Clear();

			this.SensorBoxCombo.Items.Add(new SensorSource() { Name = "-- All --" });
			// Hardware gets an entry only if at least one sensor refers to it by ID.
			foreach (var hw in this.BuCo.Hardware)
			{
				if (this.buCo.Sensors.FirstOrDefault(s => s.HardwareID == hw.ID) != null)
				{
					this.SensorBoxCombo.Items.Add(new SensorSource() { Name = "Sensors on " + hw.Name, Hardware = hw });
				}
			}
			// Every SensorType name gets an entry, even those with no sensors.
			foreach (var p in Enum.GetNames(typeof(SensorType)))
			{
				this.SensorBoxCombo.Items.Add(new SensorSource() { Name = p + " sensors", SensorType = (SensorType)(Enum.Parse(typeof(SensorType), p)) });
			}
			SensorBoxCombo.SelectedIndex = 0;
		}

		private void SyslogListen()
		{
			// Listens on TCP port 514 on all interfaces; each accepted connection is read on its
			// own background thread.
			TcpListener l = new TcpListener(IPAddress.Any, 514);
			l.Start();
			FileStream fs = File.OpenWrite("syslog.log");
			// Each line reaches the file at once; the writer is never closed.
			StreamWriter sw = new StreamWriter(fs) { AutoFlush = true };
			while (true)
			{
				Socket socket = l.AcceptSocket();
				// All connections share one writer; SyslogReceive locks on it around each write.
				new Thread(() => SyslogReceive(socket, sw)) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// Reads one line ending in "\n", "\r" or "\r\n". Example: "ab\r\ncd" then end of stream
		/// gives "ab", then "cd", then null. Null comes only at end of stream with nothing
		/// buffered.
		/// </summary>
		private static string ReadSyslogLine(StreamReader reader, int maxLength)
		{
			var sb = new StringBuilder();
			int c;
			while ((c = reader.Read()) != -1)
			{
				if (c == '\n')
				{
					return sb.ToString();
				}
				if (c == '\r')
				{
					if (reader.Peek() == '\n')
					{
						reader.Read();
					}
					return sb.ToString();
				}
				// Characters past maxLength are dropped, but reading continues to the line end so
				// the next call starts on a new line.
				if (sb.Length < maxLength)
				{
					sb.Append((char)c);
				}
			}
			return sb.Length > 0 ? sb.ToString() : null;
		}

		private void SyslogReceive(Socket socket, StreamWriter sw)
		{
			{
				try
				{
					if (socket.Connected)
					{
						NetworkStream ns = new NetworkStream(socket);
						StreamReader sr = new StreamReader(ns);
						while (socket.Connected)
						{
							string line = ReadSyslogLine(sr, MaxSyslogLineLength);
							// Null means the peer closed the stream.
							if (line == null)
							{
								break;
							}
							var newLine = new SyslogLine()
							{
								Time = DateTime.Now,
								Message = line
							};
							// Every line goes to the file, filtered or not.
							lock (sw)
							{
								sw.WriteLine(line);
							}
							bool add = false;
							lock (syslogFilterList)
							{
								// A line is shown only if it contains every filter term; with no
								// terms every line is shown.
								foreach (var filter in syslogFilterList)
								{
									if (!line.Contains(filter))
									{
										add = true;
									}
								}
							}
							if (!add)
							{
								// The collection is bound to the UI, so it is changed on the UI
								// thread; Invoke waits for that.
								this.Dispatcher.Invoke(() =>
								{
									this.syslogLines.Add(newLine);
									// Keeps at most 4000 lines by dropping the oldest.
									while (this.syslogLines.Count > 4000)
									{
										this.syslogLines.RemoveAt(0);
									}
								});
							}
						}
					}
					socket.Close();
				}
				catch
				{
					socket.Close();
				}
			}
		}

		public class SyslogLine : INotifyPropertyChanged
		{
			public DateTime Time { get; set; }

			public string Message { get; set; }

			public event PropertyChangedEventHandler PropertyChanged;

			private void Changed(string property)
			{
				var changed = this.PropertyChanged;
				if (changed == null)
				{
					return;
				}
				changed(this, new PropertyChangedEventArgs(property));
			}
		}

		private void DemoMode()
		{
			var sunValues = new List<int>();
			// Sun values rise 0 to 64000 and fall 65000 to 1000 in steps of 1000, 130 values in
			// all.
			for (int i = 0; i < 65; i++)
			{
				sunValues.Add(i * 1000);
			}
			for (int i = 65; i > 0; i--)
			{
				sunValues.Add(i * 1000);
			}
			var windValues = new List<int>();
			// Wind values rise 0 to 59 and fall 60 to 1, 120 values in all.
			for (int i = 0; i < 60; i++)
			{
				windValues.Add(i);
			}
			for (int i = 60; i > 0; i--)
			{
				windValues.Add(i);
			}
			int sunValuePos = 0;
			int windValuePos = 0;
			// Waits until a sensor list has been set through the combo box.
			while (SensorsCtrl.Sensors == null)
			{
				Thread.Sleep(500);
			}
			while (true)
			{
				foreach (var s in SensorsCtrl.Sensors)
				{
					// Sensors of one kind share one position, so two emulated sun sensors get
					// successive values.
					if (s.Emulated && s.Sensor.IsOSBSun)
					{
						// Values are bound to the UI, so they are set on the UI thread; each
						// update is followed by a 500 ms pause.
						this.Dispatcher.Invoke(() => { s.Value = sunValues[sunValuePos]; });
						sunValuePos++;
						if (sunValuePos >= sunValues.Count)
						{
							sunValuePos = 0;
						}
						Thread.Sleep(500);
					}
					else if (s.Emulated && s.Sensor.Type == SensorType.WindSpeed)
					{
						this.Dispatcher.Invoke(() => { s.Value = windValues[windValuePos]; });
						windValuePos++;
						if (windValuePos >= windValues.Count)
						{
							windValuePos = 0;
						}
						Thread.Sleep(500);
					}
				}
				Thread.Sleep(1000);
			}
		}

		#region IMainview

		void IMainView.Show()
		{
			this.Show();
		}

		public List<Actuator> SelectedActuators
		{
			get
			{
				// Built from the Selected flags of the grid cells, so it is a new list on each
				// read.
				var all = new List<Actuator>();
				foreach (var v in this.uiactuators)
				{
					if (v.Selected)
					{
						all.Add(v.Actuator);
					}
				}
				return all;
			}
		}

		public BuCo BuCo
		{
			get
			{
				return buCo;
			}
			set
			{
				buCo = value;
				// Lays the actuators out ten to a row.
				uiactuators = this.ActuatorView.SetActuators(buCo.Actuators.ToList(), 10);
				// Integer division: 25 actuators give 2 * 120 = 240; fewer than 20 give the 120
				// minimum.
				this.ActuatorView.Height = Math.Max(120, buCo.Actuators.Count / 10 * 120);
				FillSensorBoxCombo();
				groups = new CompositeCollection();
				// A "-- All --" string heads each picker; the *Obj setters turn it into null,
				// which clears that filter.
				groups.Add(new CollectionContainer() { Collection = new[] { "-- All --" } });
				groups.Add(new CollectionContainer() { Collection = buCo.Groups });
				actuators = new CompositeCollection();
				actuators.Add(new CollectionContainer() { Collection = new[] { "-- All --" } });
				actuators.Add(new CollectionContainer() { Collection = buCo.Actuators });
				Changed("Groups");
				Changed("Actuators");
				Changed("SelectedActuators");
				Changed("BuCo");
			}
		}
		public IBuCoController Controller
		{
			get
			{
				return controller;
			}
			set
			{
				controller = value;
				// Bindings built for the previous controller are dropped before the new ones are
				// added.
				this.CommandBindings.Clear();
				this.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(this.Controller, this));
				Changed("Controller");
			}
		}

		public void Dispatch(System.Action act)
		{
			// Runs inline on the UI thread; from other threads Invoke blocks until the action has
			// run.
			if (this.Dispatcher.CheckAccess())
			{
				act();
				return;
			}
			this.Dispatcher.Invoke(act);
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void Changed(String property)
		{
			var changed = PropertyChanged;
			if (changed == null)
			{
				return;
			}
			changed(this, new PropertyChangedEventArgs(property));
		}
		#endregion

		public IEnumerable<IModelObject> SelectedItems
		{
			get
			{
				// Exposes the selection to ISelection consumers as model objects.
				return this.SelectedActuators.Cast<IModelObject>();
			}
		}
	}
}
