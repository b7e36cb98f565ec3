/*
 * Runs the controller's discovery on a background thread, reports its progress and keeps the
 * result for Next. The discover button starts the thread. Progress and the final result return to
 * the view through View.Dispatch, and the dispatched end step applies the hand-entered motor
 * metadata, sets Discovered and fills the counts. While the thread field holds a live thread, Next
 * and Previous are disabled, and Cancel or Close abort the discovery. NextPressed needs a finished
 * Discovered unless the view skips discovery.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page that runs a discovery on the controller and shows what was found. With ShowDiff the counts are
    /// taken against OldConfiguration. Next load-balances the IO motors of the result over their hardware and stores
    /// it on the controller; LoadBalanceMerge, when set, then merges it into OldConfiguration.
    /// </summary>
    public class DiscoverPressenter : WizardPagePresenterBase<IDiscoverView>
    {
        /// <summary>
        /// Set when a discovery starts and cleared inside the dispatched end step; IsDiscovering
        /// reads it.
        /// </summary>
        private Thread discoverThread;

        public IBuCoController Controller { get; set; }
        public BuCo OldConfiguration { get; set; }
        public Action<BuCo, BuCo, IWizardView, bool> LoadBalanceMerge { get; set; }
        public BuCo Discovered { get; private set; }

        public bool ShowDiff { get; set; }
        public bool IgnoreOldSensorBoxes { get; set; }
        public bool ShowSkip { get; set; }
        public bool ShowRedistributeAll { get; set; }
        public bool ShowGenerateNewIOKey { get; set; }
        public bool SkipConfirmActuators { get; set; }
        public DiscoverViewStyle ViewStyle { get; set; }
        public Actuator OldActuator { get; set; }

        /// <summary>
        /// Motors entered on the DiscoverActuators page; they are discovered by their IDs and get the metadata entered.
        /// </summary>
        public List<ILTMotorMetadata> MotorMetadata { get; set; }

        public int NumNewActuators { get { return View.NumNewActuators; } }
        public int NumUnassignedActuators { get { return View.NumUnassignedActuators; } }
        public int NumSensorBoxes { get { return View.NumSensorBoxes; } }
        public int NumNewSensorBoxes { get { return View.NumNewSensorBoxes; } }
        public int NumUnusedSensorBoxes { get { return View.NumUnusedSensorBoxes; } }
        public int NumNewSensors { get { return View.NumNewSensors; } }
        public int NumUnusedSensors { get { return View.NumUnusedSensors; } }
        public int UserNumActuators { get { return View.UserNumActuators; } }

        public bool HasUndetectableInterfaces
        {
            get { return Discovered != null && Discovered.SDNAdapters.Any(); }
        }

        [InjectionConstructor]
        public DiscoverPressenter(IDiscoverView view) : base(view)
        {
            // The view can be null because the second constructor is used without one, so each use
            // of View here and in Dispose is guarded.
            if (View != null)
            {
                View.DiscoverPressed += View_DiscoverPressed;
                View.OpenHardwareViewClicked += View_OpenHardwareViewClicked;
                View.PropertyChanged += View_PropertyChanged;
            }
        }

        /// <summary>
        /// Used without a view to load-balance a discovery made elsewhere (the virgin wizard's recovery).
        /// </summary>
        public DiscoverPressenter(IDiscoverView view, IBuCoController controller) : this(view)
        {
            Controller = controller;
        }

        protected override void Dispose(bool disposing)
        {
            if (View != null)
            {
                View.DiscoverPressed -= View_DiscoverPressed;
                View.OpenHardwareViewClicked -= View_OpenHardwareViewClicked;
                View.PropertyChanged -= View_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        private bool IsDiscovering
        {
            // A thread that has ended but was not yet cleared counts as not discovering.
            get { return discoverThread != null && discoverThread.IsAlive; }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.ShowDiff = ShowDiff;
            View.ShowSkip = ShowSkip;
            View.ShowRedistributeAll = ShowRedistributeAll;
            View.ShowGenerateNewIOKey = ShowGenerateNewIOKey;
            View.SkipConfirmActuators = SkipConfirmActuators;
            View.ViewStyle = ViewStyle;
            View.OldActuator = OldActuator;

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (Wizard == null)
                return;
            // Next needs a discovery result unless the user chose to skip discovery; Previous is
            // also off on the first page.
            Wizard.NextEnabled = !IsDiscovering && (Discovered != null || View.SkipDiscover);
            Wizard.PreviousEnabled = !IsDiscovering && !Wizard.IsFirstPage;
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the SkipDiscover change affects the buttons, so other view properties are
            // ignored here.
            if (e.PropertyName == "SkipDiscover")
                UpdateButtons();
        }

        void View_OpenHardwareViewClicked(object sender, EventArgs e)
        {
            if (Discovered != null)
                App.MainPresenter.ShowHardwareView(new Configuration(Discovered, Controller));
        }

        void View_DiscoverPressed(IDiscoverView sender)
        {
            // A second press during a discovery is ignored, so at most one discovery thread runs.
            if (IsDiscovering)
                return;

            // These values are read on the calling thread before the worker starts, so the worker
            // only uses locals and reaches the view through View.Dispatch.
            bool newKey = View.GenerateNewIOKey;
            string[] manualMotorIDs = MotorMetadata == null ? null : MotorMetadata.Select(m => m.ID).ToArray();
            // ToList takes the old sensor box IDs now, not when the worker enumerates them.
            IEnumerable<string> ignoreHardware = IgnoreOldSensorBoxes && OldConfiguration != null ?
                OldConfiguration.Sensorboxes.Select(h => h.ID).ToList() : null;

            discoverThread = new Thread(() =>
            {
                BuCo result = null;
                try
                {
                    // Generating the key inside the same try means its failure is reported like a
                    // discovery failure and result stays null.
                    if (newKey)
                        Controller.GenerateIOKey2w();

                    result = Controller.Discover(DiscoverProgressChanged, manualMotorIDs, ignoreHardware);
                }
                catch (Exception ex)
                {
                    // After an exception result stays null, so Discovered keeps any earlier result
                    // and Next can still use it.
                    View.Dispatch(() => View.SetProgress(ex.Message));
                }

                View.Dispatch(() =>
                {
                    if (result != null)
                    {
                        // The metadata goes onto the result before it becomes Discovered and is
                        // counted.
                        ApplyMotorMetadata(result);
                        Discovered = result;
                        Count(result);
                    }
                    // The discover has ended, but this thread is still alive while the buttons are checked.
                    discoverThread = null;
                    UpdateButtons();
                });
            }) { IsBackground = true };

            discoverThread.Start();
            // Called right after Start, so both buttons turn off while the thread is alive.
            UpdateButtons();
        }

        private void DiscoverProgressChanged(IBuCoController sender, DiscoverProgress progress, int step, int ofstep)
        {
            // Progress callbacks arrive on the worker thread and are passed to the view through
            // Dispatch.
            View.Dispatch(() => View.SetProgress(progress, step, ofstep));
        }

        /// <summary>
        /// Gives the motors entered by hand the facade, floor, room, direction and inside flag entered with them.
        /// </summary>
        private void ApplyMotorMetadata(BuCo found)
        {
            if (MotorMetadata == null)
                return;

            foreach (ILTMotorMetadata data in MotorMetadata)
            {
                // Entries are matched by ID to the first actuator with that ID, and entries that
                // were not found are skipped. Only non-null fields overwrite, so the entry
                // "A12;;North" changes only the facade name.
                Actuator act = found.Actuators.FirstOrDefault(a => a.ID == data.ID);
                if (act == null)
                    continue;

                if (data.Facade != null)
                    act.FacadeName = data.Facade;
                if (data.Floor != null)
                    act.Floor = data.Floor;
                if (data.Room != null)
                    act.Room = data.Room;
                if (data.Dir.HasValue)
                    act.Direction = data.Dir.Value;
                if (data.IsInterior.HasValue)
                    act.IsInside = data.IsInterior.Value;
            }
        }

        /// <summary>
        /// Fills the counts of the view; the diff counts compare with OldConfiguration by ID.
        /// </summary>
        private void Count(BuCo found)
        {
            View.NumActuators = found.Actuators.Count;
            // IPIOs flagged IsBuCo are left out of the count.
            View.NumIPIOs = found.IPIOs.Count(i => !i.IsBuCo);
            View.NumSensorBoxes = found.Sensorboxes.Count();
            View.NumSensors = found.Sensors.Count;
            View.SDNInterfacesFound = found.SDNAdapters.Any();

            // Without an old configuration only the totals are set, and the diff counts of the
            // view are left as they were.
            if (OldConfiguration == null)
                return;

            BuCo old = OldConfiguration;
            // If the old actuators are A and B and the discovery found B and C, one actuator (C)
            // is new.
            View.NumNewActuators = found.Actuators.Count(a => !old.Actuators.Any(o => o.ID == a.ID));
            // Counts old actuators that were found again and are both unassigned and unused.
            View.NumUnassignedActuators = old.Actuators.Count(o => found.Actuators.Any(a => a.ID == o.ID) && o.IsUnassigned && !o.IsUsed);
            View.NumNewSensorBoxes = found.Sensorboxes.Count(h => !old.Sensorboxes.Any(o => o.ID == h.ID));
            View.NumUnusedSensorBoxes = old.Sensorboxes.Count(o => !o.Use && found.Sensorboxes.Any(h => h.ID == o.ID));
            View.NumNewSensors = found.Sensors.Count(s => !old.Sensors.Any(o => o.ID == s.ID));
            View.NumUnusedSensors = old.Sensors.Count(o => !o.Use && found.Sensors.Any(s => s.ID == o.ID));
        }

        public override bool NextPressed()
        {
            // Skipping bypasses every check below, the load balancing and the merge.
            if (View.SkipDiscover)
                return true;

            if (Discovered == null || IsDiscovering)
                return false;

            // Checked only outside diff mode, unless confirmation is skipped or the user chose to
            // ignore a wrong count. With 12 found and 10 entered, the "too many" message is shown.
            // With 8 found, Next is refused with no message from here.
            if (!ShowDiff && !SkipConfirmActuators && View.NumActuators != View.UserNumActuators && !View.IgnoreWrongActuatorNum)
            {
                if (View.NumActuators > View.UserNumActuators)
                    View.ShowNumActuatorsHighMessage();
                return false;
            }

            if (OldConfiguration != null)
            {
                // Asks once for each non-BuCo IPIO of the old configuration that the discovery did
                // not find; any refusal keeps the wizard on this page.
                foreach (IPIO ipio in OldConfiguration.IPIOs.Where(i => !i.IsBuCo && !Discovered.IPIOs.Any(d => d.ID == i.ID)))
                {
                    if (!View.Ask2ContinueWithoutIPIO(Wizard, ipio.NameOrID))
                        return false;
                }
            }

            // Load balancing comes before the merge, so LoadBalanceMerge gets the discovery with
            // its motors already assigned.
            if (!LoadBalanceIOMotors(Discovered))
                return false;

            if (LoadBalanceMerge != null && OldConfiguration != null)
                LoadBalanceMerge(OldConfiguration, Discovered, Wizard, View.RedistributeAll);

            return true;
        }

        public override bool PreviousPressed()
        {
            return !IsDiscovering;
        }

        public override void CancelPressed()
        {
            // Aborting only asks the controller to stop, and the worker then ends through its
            // normal dispatched end step.
            if (IsDiscovering)
                Controller.AbortDiscover();
        }

        public override void Close()
        {
            if (IsDiscovering)
                Controller.AbortDiscover();
        }

        /// <summary>
        /// Puts every IO motor of discovered on the hardware with room for it (BuCo.AssignHardware) and commits the
        /// result on the controller (the protocol uploads to the temporary database only). Returns false when a motor
        /// found no room or the upload failed. Works without a view.
        /// </summary>
        public bool LoadBalanceIOMotors(BuCo discovered)
        {
            var failed = new List<Actuator>();
            foreach (Actuator act in discovered.Actuators.Where(a => a.MotorType == ActuatorMotorType.IO_Motor).ToList())
            {
                // Every IO motor is tried even after one fails, so failed collects all the motors
                // that found no room.
                if (!discovered.AssignHardware(act))
                    failed.Add(act);
            }

            if (failed.Any())
            {
                if (View != null)
                {
                    // The message uses the paired-node limit of the first IO adapter; without any
                    // IO adapter a general failure message is shown.
                    Hardware full = discovered.IOAdapters.FirstOrDefault();
                    if (full != null)
                        View.Dispatch(() => View.ShowHardwareFullMessage(failed, full.IOMaxPairedNodes));
                    else
                        View.Dispatch(() => View.ShowHardwareAssignFailed());
                }
                return false;
            }

            // If the upload fails, the commit is not attempted; both use the temporary database,
            // and either failure returns false.
            if (!Controller.UploadConfig(discovered, ConfigDatabase.Temporary, false, false) || !Controller.CommitConfig(ConfigDatabase.Temporary, false))
            {
                if (View != null)
                    View.Dispatch(() => View.ShowUploadFailed());
                return false;
            }

            return true;
        }
    }
}
