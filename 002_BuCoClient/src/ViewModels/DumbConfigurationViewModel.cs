/*
 * Turns a spreadsheet-style CSV of motors into rows of XML elements, lists the distinct group
 * addresses found in them as remotes, and drives a connected controller to discover, block,
 * program, jog and release those motors. Import builds the Actuators rows, and each later
 * operation reads the row's id, group, ip, name and limit children. Per-motor progress goes back
 * into hidden IsProgrammed and Status children on the same rows. The controller arrives through
 * the ConfigurationSelected event, and every programming command is enabled only while it is
 * connected and not local. Long steps run inside ProgressIndicator2.ShowDuring, with fixed sleeps
 * between controller calls.
 */
using AnimeoGUIControls;
using AnimeoGUIControls.Properties;
using BuCoClient.EventHandlers;
using BuCoClient.ViewModels;
using ZalnoTo;
using ZalnoTo.DomainModel;
using I18n;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Utilities;

namespace BuCoClient.ViewModels
{
    public class DumbConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Wires the commands and subscribes to configuration selection. The jog commands take a
        /// Row, so they bind to the XElement overload of CanProgram and need only a connection, not
        /// a non-empty selection.
        /// </summary>
        public DumbConfigurationViewModel()
        {
            ImportCommand = new RelayCommand(p => Import());
            SaveCommand = new RelayCommand(p => Save());
            ProgramCommand = new RelayCommand<IList>(Program, CanProgram);
            ProgramRemotesCommand = new RelayCommand<IList>(ProgramRemotes, CanProgram);
            SendMotorsUpCommand = new RelayCommand<IList>(SendMotorsUp, CanProgram);
            JogUpCommand = new RelayCommand<Row>(JogUp, CanProgram);
            JogDownCommand = new RelayCommand<Row>(JogDown, CanProgram);
            // Actuators stays null until the first import. Save checks for this and returns early.
            this.actuators = null;
            this.remotes = new ObservableCollection<XElement>();
            SelectionEvents.ConfigurationSelected += SelectionEvents_ConfigurationSelected;
        }

        private ObservableCollection<Row> actuators;
        public ObservableCollection<Row> Actuators
        {
            get { return this.actuators; }
            private set
            {
                this.actuators = value;
                OnPropertyChanged(() => Actuators);
            }
        }

        private IEnumerable<XElement> remotes;
        public IEnumerable<XElement> Remotes
        {
            get
            {
                return this.remotes;
            }
            private set
            {
                this.remotes = value;
                OnPropertyChanged(() => Remotes);
            }
        }

        /// <summary>
        /// The setter casts its value, so anything assigned through Controller must be a
        /// BuCoController or null. Jog and ProgramRemotes rely on that concrete type.
        /// </summary>
        public BuCoController controller;
        public IBuCoController Controller
        {
            get { return controller; }
            set { controller = (BuCoController)value; }
        }

        /// <summary>
        /// Replaced with a fresh instance on every import. ProgramRemotes passes it to FindRemote,
        /// so it is null until something has been imported.
        /// </summary>
        BuCo BuCo { get; set; }

        public ICommand ImportCommand { get; private set; }
        public ICommand ProgramCommand { get; private set; }
        public ICommand SendMotorsUpCommand { get; private set; }
        public ICommand ProgramRemotesCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand JogUpCommand { get; private set; }
        public ICommand JogDownCommand { get; private set; }

        /// <summary>
        /// Reads the chosen CSV line by line, splitting on comma, semicolon or tab. Each data line
        /// becomes a Row with one child per mapped column plus hidden IsProgrammed, UpLimitAdjust
        /// and Status children. Actuators is replaced only after the whole file has been read, so a
        /// failed import leaves the previous rows in place.
        /// </summary>
        void Import()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = string.Format("{0} (*.csv)|*.csv|{1} (*.*)|*.*",
                                AnimeoGUIControls.Properties.Resources.strCommaSeparatedFileFilter,
                                AnimeoGUIControls.Properties.Resources.strAllFilesFilter);
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog().GetValueOrDefault() == true)
            {
                ProgressIndicator2.ShowDuring(() =>
                {
                    if (File.Exists(dlg.FileName))
                    {
                        bool first = true;
                        ILookup<ColType, int> cols = null;
                        StreamReader sr = null;
                        string[] headers = null;

                        try
                        {
                            sr = new StreamReader(dlg.FileName);
                        }
                        catch (Exception x)
                        {
                            MessageBox.Show(x.Message, AnimeoGUIControls.Properties.Resources.strImportFailureTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        ObservableCollection<Row> actuators = new ObservableCollection<Row>();
                        BuCo = new BuCo(null);
                        try
                        {
                            while (sr.Peek() > -1)
                            {
                                string line = sr.ReadLine();
                                string[] cs = line.Split(new[] { ',', ';', '\t' });
                                if (cs.Length > 0)
                                {
                                    // While first is still true, each line is tested as a header.
                                    // A line that fails the test leaves cols as the positional
                                    // fallback and is parsed as data, and the next line is tested
                                    // again.
                                    if (first && GetColumnHeaders(out cols, cs))
                                    {
                                        headers = cs;
                                        first = false;
                                        continue;
                                    }

                                    try
                                    {
                                        Row element = new Row("Actuator");
                                        foreach (IGrouping<ColType, int> type in cols)
                                        {
                                            foreach (int i in type)
                                            {
                                                // In header mode the child keeps the original header
                                                // text as orgname, and columns with an empty header
                                                // are skipped. In positional mode the enum name is
                                                // used instead. Unknown columns are kept too, as
                                                // children named unknown.
                                                var orgname = headers != null ? headers[i] : type.Key.ToString();
                                                if (!string.IsNullOrEmpty(orgname))
                                                    element.Add(new XElement(type.Key.ToString(), new XAttribute("orgname", orgname), cs[i]));
                                            }
                                        }

                                        // These hidden children hold programming state. Program,
                                        // ProgramMotors, SetEndLimits and Jog read and overwrite
                                        // them.
                                        element.Add(new XElement("IsProgrammed", false, new XAttribute("orgname", "Programmed"), new XAttribute("hidden", true)));
                                        element.Add(new XElement("UpLimitAdjust", true, new XAttribute("orgname", "UpLimitAdjust"), new XAttribute("hidden", true)));
                                        element.Add(new XElement("Status", "", new XAttribute("orgname", "Status"), new XAttribute("hidden", true)));
                                        actuators.Add(element);
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                }
                            }

                            TypeDescriptor.GetProperties(actuators.FirstOrDefault());

                            Actuators = actuators;
                            UpdateRemotes();
                        }
                        catch (Exception x)
                        {
                            MessageBox.Show(x.Message, AnimeoGUIControls.Properties.Resources.strImportFailureTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            // Shows the error and then rethrows, so the exception leaves the
                            // ShowDuring action instead of being swallowed.
                            throw;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Gathers every group child of every row and removes duplicates with GroupComparer.
        /// Distinct keeps the first occurrence and is lazy, so the sequence is re-evaluated
        /// whenever it is enumerated.
        /// </summary>
        void UpdateRemotes()
        {
            this.Remotes = Actuators.SelectMany(a => a.Elements("group")).Distinct(new GroupComparer());
            OnPropertyChanged(() => Remotes);
        }

        /// <summary>
        /// The declaration order matters. In the positional fallback each value's ordinal is its
        /// column index: unknown is 0, id is 1, up to downlimit at 6.
        /// </summary>
        enum ColType
        {
            unknown,
            id,
            name,
            group,
            ip,
            uplimit,
            downlimit
        }

        /// <summary>
        /// Maps each column index to its type. ToLookup enumerates the cells in order, so i++ gives
        /// each cell its own index. Count is the number of distinct types, with unknown counted as
        /// one. For example, "Address,Name,Grp1,Grp2,IP1" gives id {0}, name {1}, group {2,3} and
        /// ip {4}, a count of 4, so it is a header. "id,foo,bar" gives only id and unknown, a count
        /// of 2, so it falls back.
        /// </summary>
        static bool GetColumnHeaders(out ILookup<ColType, int> columns, string[] cols)
        {
            int i = 0;
            columns = cols.ToLookup(col => GetColType(col), t => i++);

            if (columns.Count < 3)
            {
                // The fallback lookup maps every ColType to the column at its own ordinal, and
                // false tells Import to treat the line as data.
                columns = Enum.GetValues(typeof(ColType)).Cast<ColType>().ToLookup(c => c, t => (int)t);
                return false;
            }

            return true;
        }

        static ColType GetColType(string col)
        {
            // Exact names are matched after lower-casing. Group and ip columns are matched below
            // by prefix instead, so "Grp2" or "IP position 1" still map, and several columns can
            // share one type.
            switch (col.ToLowerInvariant())
            {
                case "id":
                case "address":
                    return ColType.id;
                case "name":
                case "motor":
                case "label":
                case "node label":
                case "node-label":
                    return ColType.name;
                case "startlimit":
                case "start limit":
                case "uplimit":
                case "up limit":
                case "upperlimit":
                case "upper limit":
                case "toplimit":
                case "top limit":
                    return ColType.uplimit;
                case "downlimit":
                case "down limit":
                case "endlimit":
                case "end limit":
                case "bottomlimit":
                case "bottom limit":
                    return ColType.downlimit;
                default:
                    break;
            }

            if (col.StartsWith("grp", StringComparison.CurrentCultureIgnoreCase) ||
                col.StartsWith("group", StringComparison.CurrentCultureIgnoreCase))
                return ColType.group;

            if (col.StartsWith("ip", StringComparison.CurrentCultureIgnoreCase))
                return ColType.ip;

            return ColType.unknown;
        }

        /// <summary>
        /// Runs only the discovery and blocking part of programming. The configuration filled into
        /// ret is discarded.
        /// </summary>
        void SendMotorsUp(IList selectedItems)
        {
            BuCo ret = new BuCo(null);
            IEnumerable<XElement> selectedMotors = selectedItems.Cast<XElement>();
            ProgressIndicator2.ShowDuring(() => DiscoverMotors(selectedMotors, ref ret));
        }

        void JogUp(Row item)
        {
            // JogUp passes negative pulses and JogDown positive ones. The value becomes the
            // jogPulses offset given to SetEndLimits.
            Jog(item, -10);
        }

        void JogDown(Row item)
        {
            Jog(item, 10);
        }

        void Jog(Row item, int pulses)
        {
            // The row's id is converted with Hexadecimal(6), the same way as everywhere else the
            // controller is addressed.
            string id = item.Element("id").Value.Hexadecimal(6);
            var actstate = this.controller.GetActivateState(id, true);
            if (actstate.Status == ActuatorStatus.RetiredMotor)
            {
                controller.BlockActuators(ClientBlockType.WizardBlock, 0, 0, id);
            }
            // SetEndLimits returns true on success and also when the row has no downlimit value.
            // In both cases the row gets the manual-adjust status.
            var notInSync = SetEndLimits(id, item, pulses);
            if (notInSync)
                item.SetElementValue("Status", "Top limit manually adjusted (IP postions may not be valid)");
            // The wizard block is released on every path, including when the limits were not set.
            controller.BlockReset(null, ClientBlockType.WizardBlock, false);
        }

        /// <summary>
        /// Returns false and does nothing further when the running configuration has a
        /// Configuration.Tool parameter or any hardware. That holds whether or not the user agrees
        /// to MakeVirgin, so the user must start again. Otherwise it returns true even if detection
        /// or download failed.
        /// </summary>
        bool DiscoverMotors(IEnumerable<XElement> selectedMotors, ref BuCo ret)
        {
            var existing = controller.RunningConfig;
            if (existing != null)
            {
                if (!string.IsNullOrEmpty(existing.GetParameter("Configuration.Tool")) ||
                    existing.Hardware.Count > 0)
                {
                    if (MessageBox.Show(
                        "The BuCo is not virgin. To proceed we need to clear all its data. Do you want to continue? (You have to press the program button again afterwards)",
                        "Not virgin",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        controller.MakeVirgin(false);
                    }
                    return false;
                }
            }

            // ret is passed by ref because DownloadConfig fills it in. The second download, after
            // each SDN adapter has been discovered, lets ret include what discovery found. Program
            // later looks up motor ids in ret.Actuators.
            if (controller.DetectHardware() && controller.DownloadConfig(ref ret, ConfigDatabase.Running))
            {
                foreach (Hardware hardware in ret.SDNAdapters)
                {
                    controller.DiscoverHardware(hardware);
                }

                controller.DownloadConfig(ref ret, ConfigDatabase.Running);
            }

            // Blocks the selected motors with a wizard block and then waits a fixed three seconds
            // before returning.
            controller.BlockActuators(ClientBlockType.WizardBlock,
                                        3,
                                        0,
                                        selectedMotors.Select(e => e.GetElementValue("id").Hexadecimal(6)).ToArray());

            Thread.Sleep(3000);
            return true;
        }

        /// <summary>
        /// Resets all selected rows to not programmed and labels the first one "Discovering motors"
        /// and the rest "Pending". It then discovers the motors, blocks them again with zero
        /// arguments, waits, and programs them. After a second wait it retries only the rows still
        /// marked not programmed. For example, with 5 selected, 3 succeeding in the first pass and
        /// 1 of the remaining 2 in the retry, the summary reads "4 Motors programmed successfully,
        /// 1 failed".
        /// </summary>
        void Program(IList selectedItems)
        {
            BuCo ret = new BuCo(null);
            var selectedMotors = selectedItems.Cast<XElement>();
            int succeeded = 0;
            int first = 0;
            foreach (var i in selectedItems)
            {
                XElement item = (XElement)i;
                item.SetElementValue("IsProgrammed", false);
                if (first != 0)
                {
                    item.SetElementValue("Status", "Pending");
                }
                else
                {
                    first = 1;
                    item.SetElementValue("Status", "Discovering motors");
                }
            }

            ProgressIndicator2.ShowDuring(() =>
            {
                if (DiscoverMotors(selectedMotors, ref ret))
                {
                    controller.BlockActuators(ClientBlockType.WizardBlock,
                                               0,
                                               0,
                                               selectedMotors.Select(e => e.GetElementValue("id").Hexadecimal(6)).ToArray());

                    Thread.Sleep(10000);
                    succeeded = ProgramMotors(selectedMotors, ret);
                    if (selectedItems.Count - succeeded > 0)
                    {
                        Thread.Sleep(10000);
                        // The Where filter reads IsProgrammed when it runs, so it sees the values
                        // written during the first pass.
                        succeeded += ProgramMotors(selectedMotors.Where(e => !(bool)e.Element("IsProgrammed")), ret);
                    }

                    // The block is released only when discovery returned true. If discovery
                    // stopped early, the rows keep the statuses set above.
                    controller.BlockReset(null, ClientBlockType.WizardBlock, false);

                    MessageBox.Show(String.Format("{0} Motors programmed successfully, {1} failed", succeeded, selectedItems.Count - succeeded),
                                        "Programming finished", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });
        }

        /// <summary>
        /// Runs each motor through a fixed chain: it must be found, then end limits, groups, label
        /// and IP positions are set in that order. The first failing step writes its status and the
        /// chain stops. Only rows that reach the end are counted as succeeded and marked
        /// IsProgrammed.
        /// </summary>
        int ProgramMotors(IEnumerable<XElement> selectedItems, BuCo ret)
        {
            int succeeded = 0;
            foreach (XElement item in selectedItems)
            {
                item.SetElementValue("IsProgrammed", false);
                item.SetElementValue("Status", "Programming");
                string id = item.Element("id").Value.Hexadecimal(6);
                // The motor counts as present if the downloaded configuration lists its id,
                // compared ignoring case, or if FindActuator finds it directly.
                if (ret.Actuators.Any(a => a.ID.Equals(id, StringComparison.InvariantCultureIgnoreCase)) ||
                    controller.FindActuator(id, true))
                {
                    // There is no else branch here because SetEndLimits writes its own failure
                    // status. The exception is a timeout with some other actuator state, where the
                    // last status written stays.
                    if (SetEndLimits(id, item))
                    {
                        if (controller.HardCodeGroups2Actuator(id, item.Elements("group").Select(g => g.Value.Hexadecimal(6))))
                        {
                            var name = item.GetElementValue("name");
                            // A row without a name skips labelling. SetNodeLabel takes the name by
                            // ref.
                            if (string.IsNullOrEmpty(name) || controller.SetNodeLabel(id, ref name))
                            {
                                // IP values must be integers, and a non-numeric one makes
                                // int.Parse throw out of this method. Zero values are dropped, and
                                // IP positions are sent only if at least one value remains.
                                var ips = item.Elements("ip").Select(e => int.Parse(e.Value)).Where(ip => ip != 0);
                                if (ips.Count() > 0 && !controller.SetIpPositions(id, ips))
                                {
                                    item.SetElementValue("Status", "Ip positions cannot be set");
                                }
                                else
                                {
                                    item.SetElementValue("IsProgrammed", true);
                                    // SetEndLimits puts the AutoAdjustedTopLimit attribute on the
                                    // Status element when it had to retry with jog pulses.
                                    if (item.Element("Status").GetBoolAttribute("AutoAdjustedTopLimit"))
                                        item.SetElementValue("Status", "Success! (Top limit automatically adjusted)");
                                    else
                                        item.SetElementValue("Status", "Success!");
                                    succeeded++;
                                }
                            }
                            else
                            {
                                item.SetElementValue("Status", "Label cannot be set");
                            }
                        }
                        else
                        {
                            item.SetElementValue("Status", "Failed to program groups into motor");
                        }
                    }
                }
                else
                {
                    item.SetElementValue("Status", "Motor not responding");
                }
            }

            return succeeded;
        }

        /// <summary>
        /// Returns true without contacting the motor when downlimit is empty, and false with a
        /// status when it is not an integer. Otherwise it polls the actuator state once a second,
        /// up to 60 times. When the state is RetiredMotor and the position is 0, it sends the
        /// limits with jogPulses. A non-zero position means the motor is still moving, so it waits,
        /// and those waits count toward the 60 polls.
        /// </summary>
        bool SetEndLimits(string id, XElement act, int jogPulses = 0)
        {
            int downLimit = 0;
            string dnLmt = act.GetElementValue("downlimit");
            if (!string.IsNullOrEmpty(dnLmt))
            {
                if (int.TryParse(dnLmt, out downLimit))
                {
                    ActuatorState st = null;
                    for (int i = 0; i < 60; i++)
                    {
                        st = controller.GetActivateState(id, true);
                        if (st.Status == ActuatorStatus.RetiredMotor)
                        {
                            if (st.CurrentPosition != 0)
                            {
                                act.SetElementValue("Status", "Waiting, Motor still moving..");
                                Thread.Sleep(1000);
                                continue;
                            }

                            var ret = controller.SetEndLimits(id, downLimit, jogPulses);
                            if (!ret)
                                act.SetElementValue("Status", "Setting end limits failed motor still moving");
                            return ret;
                        }
                        Thread.Sleep(1000);
                    }
                    // After 60 polls without a usable state, only the NotConfigured and NoResult
                    // states get a retry. The existing limits are deleted and sent again, with 10
                    // pulses when the caller passed 0. Any other state ends in false.
                    if (st.Status == ActuatorStatus.ActuatorNotConfigured || st.Status == ActuatorStatus.ActuatorNoResult)
                    {
                        act.SetElementValue("Status", "Motor cannot reach top limit!");
                        controller.DeleteEndLimits(id);
                        if (jogPulses == 0)
                            jogPulses = 10;

                        var ret = controller.SetEndLimits(id, downLimit, jogPulses);
                        if (ret)
                        {
                            if (jogPulses != 0)
                                act.Element("Status").SetAttributeValue("AutoAdjustedTopLimit", true);
                        }
                        else
                        {
                            act.SetElementValue("Status", "Setting end limits failed");
                        }
                        return ret;
                    }
                }
                else
                {
                    act.SetElementValue("Status", "Lower end limit not in valid format");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Programs each selected remote after hardware detection. The remote address is the
        /// element's text, and the result is stored as an IsProgrammed attribute on that element
        /// rather than as a child as for motors. Remotes that cannot be found or reconfigured stay
        /// at false.
        /// </summary>
        void ProgramRemotes(IList selectedItems)
        {
            ProgressIndicator2.ShowDuring(() =>
            {
                if (Controller.DetectHardware())
                {
                    Remote remote;
                    foreach (XElement remoteElem in selectedItems)
                    {
                        remoteElem.SetAttributeValue("IsProgrammed", false);
                        if (Controller.FindRemote(remoteElem.Value.Hexadecimal(6), BuCo, out remote))
                        {
                            if (((BuCoController)Controller).ReconfigureRemote(remote))
                                remoteElem.SetAttributeValue("IsProgrammed", true);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Writes a header line from Actuators.DumbFieldNames followed by one line per row. The
        /// writer disposes the stream returned by dlg.OpenFile.
        /// </summary>
        void Save()
        {
            if (Actuators == null)
                return;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = string.Format("{0} (*.csv)|*.csv|{1} (*.*)|*.*",
                                AnimeoGUIControls.Properties.Resources.strCommaSeparatedFileFilter,
                                AnimeoGUIControls.Properties.Resources.strAllFilesFilter);
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog().GetValueOrDefault() == true)
            {
                using (StreamWriter writer = new StreamWriter(dlg.OpenFile()))
                {
                    writer.WriteLine(Actuators.DumbFieldNames());
                    foreach (Row act in Actuators)
                    {
                        writer.WriteLine(act.ToDumbConfString());
                    }
                }
            }
        }


        bool IsConnected()
        {
            // Programming needs a controller that is set, not local, and connected.
            return Controller != null && !Controller.Local && Controller.Connected;
        }

        bool CanProgram(IList selectedItems)
        {
            return IsConnected() && selectedItems != null && selectedItems.Count > 0;
        }

        /// <summary>
        /// The argument is ignored, so the jog commands depend only on the connection.
        /// </summary>
        bool CanProgram(XElement selectedItems)
        {
            return IsConnected();
        }

        void SelectionEvents_ConfigurationSelected(BuCoClient.Views.Interfaces.IView view, ZalnoTo.DomainModel.Configuration configuration)
        {
            // The selected configuration's controller goes through the casting Controller setter.
            Controller = configuration.Controller;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unsubscribes the handler added in the constructor, so the event stops calling into
            // this instance and no longer holds a reference to it.
            SelectionEvents.ConfigurationSelected -= SelectionEvents_ConfigurationSelected;
        }
    }

    /// <summary>
    /// Two group elements are equal when both are non-null and their text matches ignoring case. A
    /// null never equals anything, not even another null.
    /// </summary>
    public class GroupComparer : IEqualityComparer<XElement>
    {
        public bool Equals(XElement e1, XElement e2)
        {
            return e1 != null && e2 != null && e1.Value.Equals(e2.Value, StringComparison.InvariantCultureIgnoreCase);
        }

        public int GetHashCode(XElement e)
        {
            return e.Value.GetHashCode();
        }
    }

    public class ColumnTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Every descriptor request for a Row is answered by a RowTypeDescriptor built around that
        /// instance.
        /// </summary>
        public override System.ComponentModel.ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new RowTypeDescriptor(instance);
        }
    }

    /// <summary>
    /// A Row is an XElement that carries this attribute, so TypeDescriptor goes through
    /// ColumnTypeDescriptionProvider for it. The constructor passes its name and content straight
    /// to XElement.
    /// </summary>
    [TypeDescriptionProvider(typeof(ColumnTypeDescriptionProvider))]
    public class Row : XElement
    {
        public Row(XName name, params object[] content)
            : base(name, content)
        {

        }
    }
}
