/*
 * Wizard page that drives the discovered motors to a test position and waits for each to report Ok
 * again, then lets the user confirm the result. A test runs on a worker thread that blocks the
 * motors through the controller and polls their states. Finished motors are removed from an
 * observable list that the view shows, and every change is marshalled through View.Dispatch. While
 * the page is shown, it watches the state monitor and shows an info box when any non-BuCo IPIO is
 * not Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Wizard.Interfaces;
using System.Collections.ObjectModel;
using ZalnoTo;
using System.Threading;
using AnimeoGUIControls;
using Utilities;
using SystemWindows = System.Windows;

namespace BuCoClient.Presenters.Wizard
{
    class TestActuatorsPressenter : WizardPagePresenterBase<ITestActuatorsView>
    {
        /// <summary>
        /// The view shows this list as the motors still moving. It is changed only inside
        /// View.Dispatch callbacks, while the worker thread reads its Count and copies it.
        /// </summary>
        ObservableCollection<Actuator> runningActuators = new ObservableCollection<Actuator>();

        public IEnumerable<Actuator> Discovered { get; set; }
        public IBuCoController Controller { get; set; }

        private InfoBox ipioLostBox = null;

        /// <summary>
        /// The abort button sets this event and the test loop polls it without waiting. Each run
        /// resets it first, so an earlier abort does not end the next run.
        /// </summary>
        ManualResetEvent abortTest = new ManualResetEvent(false);

        public TestActuatorsPressenter(ITestActuatorsView view)
            : base(view) 
        {
            View.NoChecked += new TestActuatorsAction(View_NoChecked);
            View.NoContinueChecked += new TestActuatorsAction(View_NoContinueChecked);
            View.YesChecked += new TestActuatorsAction(View_YesChecked);
            View.TestClicked += new TestActuatorsAction(View_TestClicked);
            View.AbortTestClicked += new TestActuatorsAction(View_AbortTestClicked);

            View.TestHasBeenRun = false;
        }

        void View_AbortTestClicked(ITestActuatorsView sender)
        {
            abortTest.Set();
        }

        /// <summary>
        /// Removing a handler through a new delegate instance works because delegate equality
        /// compares the target and the method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Controller != null && Controller.Monitor != null)
            {
                Controller.Monitor.IPIOStatesUpdated -= new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);
            }
            View.NoChecked -= new TestActuatorsAction(View_NoChecked);
            View.NoContinueChecked -= new TestActuatorsAction(View_NoContinueChecked);
            View.YesChecked -= new TestActuatorsAction(View_YesChecked);
            View.TestClicked -= new TestActuatorsAction(View_TestClicked);
            View.AbortTestClicked -= new TestActuatorsAction(View_AbortTestClicked);
            
            base.Dispose(disposing);
        }

        void View_TestClicked(ITestActuatorsView sender)
        {
            TestActuators();
        }

        void View_YesChecked(ITestActuatorsView sender)
        {
            Wizard.NextEnabled = true;
        }

        void View_NoContinueChecked(ITestActuatorsView sender)
        {
            Wizard.NextEnabled = true;
        }

        void View_NoChecked(ITestActuatorsView sender)
        {
            Wizard.NextEnabled = false;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);

            Wizard.View = View;
            Wizard.Header = View.Header;

            View.TestRunning = false;
            // Handlers subscribed here are removed in NextPressed, PreviousPressed and Dispose, so each Show must
            // be matched by one of them.
            Controller.Monitor.IPIOStatesUpdated += new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);
            Wizard.NextEnabled = false;


        }

        public override bool NextPressed()
        {
            Controller.Monitor.IPIOStatesUpdated -= new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);

            // The up-position block runs on its own thread, so NextPressed returns without waiting
            // for the controller.
            Thread run = new Thread(new ThreadStart(() => {
                Controller.Block(ClientBlockType.WizardBlock, Actuator.PositionUp, Actuator.PositionSecure, Discovered.Where( a => a.IsMotor).ToList(), null);
            }));

            run.Start();

            return base.NextPressed();
        }

        public override bool PreviousPressed()
        {
            Controller.Monitor.IPIOStatesUpdated -= new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);
            // Monitor threads started by a test run are paused when going back.
            if (Controller.Monitor.IsMonitoring)
            {
                Controller.Monitor.PauseThreads();
            }
            return base.PreviousPressed();
        }

        public void TestActuators()
        {
            View.TestRunning = true;
            // Next stays disabled during a run, and only the Yes or No-continue choices enable it
            // again.
            Wizard.NextEnabled = false;
            View.RunningActuators = runningActuators;
            Thread run = new Thread(new ThreadStart(() => {
                abortTest.Reset();
                List<Actuator> motors = Discovered.Where(a => a.IsMotor).ToList();
                bool res = TestActuators(motors, Actuator.PositionTest);
                // TestErrors becomes true when the block failed, the deadline passed with motors
                // still listed, or the user aborted.
                View.Dispatch(() =>
                {
                    View.TestRunning = false;
                    View.TestHasBeenRun = true;
                    View.TestErrors = !res;
                });
            }));

            run.Start();
        }

        void Monitor_IPIOStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
        {
            // BeginDispatch queues the work on the wizard instead of running it inline, so the
            // InfoBox is created and closed there.
            Wizard.BeginDispatch(() => {
                var lost = ipios.Where(i => !i.IsBuCo && i.State != IPIOState.Ok);

                if (lost.Any())
                {
                    // Only one box is kept open. Later updates just refocus it, and its text stays
                    // as first built even if the set of lost units changes.
                    if (ipioLostBox == null)
                    {
                        ipioLostBox = new InfoBox();
                        ipioLostBox.Text = string.Format(lost.Count() > 1 ? Properties.Resources.strSubcosNotResponding : Properties.Resources.strOneSubcoNotResponding,
                            lost.ToString(i => string.Format(Properties.Resources.strLostSubcoFormat, i.Address, i.Host, i.State), "\n"));
                        ipioLostBox.Title = Properties.Resources.strPleaseWaitTitle;

                        ipioLostBox.Closed += new EventHandler(ipioLostBox_Closed);

                        ipioLostBox.Owner = (SystemWindows.Window)this.Wizard;
                        ipioLostBox.Show();
                    }
                    ipioLostBox.Focus();
                }
                else
                {
                    if (ipioLostBox != null)
                    {
                        // Closing fires ipioLostBox_Closed, which clears the field so a later loss
                        // builds a new box.
                        ipioLostBox.Close();
                    }
                }
            });
        }

        /// <summary>
        /// This also runs when the user closes the box, so the next bad update opens a fresh one.
        /// </summary>
        void ipioLostBox_Closed(object sender, EventArgs e)
        {
            ipioLostBox.Closed -= new EventHandler(ipioLostBox_Closed);
            ipioLostBox = null;
        }

        /// <summary>
        /// Returns false when Block reports failure, the user aborts, or motors remain listed at
        /// the deadline. An exception from Block is swallowed and the wait goes ahead anyway.
        /// </summary>
        private bool TestActuators(List<Actuator> actuators, int position)
        {
            try
            {
                if (!Controller.Block(ClientBlockType.WizardBlock, position, 0, actuators, null))
                {
                    return false;
                }
            }
            catch
            {
            }
            Controller.Monitor.StartThreads();
            // This static flag is set only for the wait and cleared on both the abort and the
            // normal exit path.
            BuCoStateMonitor.UseUncachedActuatorState = true;
            View.Dispatch(() =>
            {
                runningActuators.Clear();
                runningActuators.MergeIn(actuators);
            });
            // The first check comes four seconds after the block. A motor that is Ok by then
            // counts as finished.
            Thread.Sleep(4000);
            // The deadline is counted from after that pause, so a setting of 60 allows up to 64
            // seconds in all.
            DateTime timeout = DateTime.Now.AddSeconds(Settings.Default.TestActuatorTimeout);
            while (runningActuators.Count > 0 && timeout > DateTime.Now)
            {
                if (abortTest.WaitOne(0))
                {
                    BuCoStateMonitor.UseUncachedActuatorState = false;
                    return false;
                }

                foreach (Actuator act in actuators)
                {
                    // A motor counts as done once its status is Ok again.
                    if (act.State.Status == ActuatorStatus.Ok)
                    {
                        View.Dispatch(() =>
                        {
                            runningActuators.Remove(act);
                        });
                    }
                }
                // Polls every half second, and skips the sleep once the list is empty so the loop
                // ends at once.
                if (runningActuators.Count > 0) Thread.Sleep(500);
                // The next round checks only the motors still listed as running.
                actuators = runningActuators.ToList();
            }

            BuCoStateMonitor.UseUncachedActuatorState = false;
           
            if (runningActuators.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocks actuators one at a time to the given position and returns false at the first one
        /// the controller rejects, leaving the rest unsent.
        /// </summary>
        private bool RunActuators(List<Actuator> actuators, int position)
        {
            foreach (Actuator act in actuators)
            {
                if (!Controller.Block(act, ClientBlockType.WizardBlock, position, Actuator.PositionSecure))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
