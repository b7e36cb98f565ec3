/*
 * Shows the presenter's actuators as floors in the Facade control and keeps a map from each
 * Actuator to its UIActuator cell. A System.Threading.Timer polls one actuator per tick, round
 * robin, and pushes the state onto the UI thread. Manual control buttons send a block command to
 * every selected cell that holds an actuator. ActuatorsUpdated rebuilds the floors and the map.
 * Closing the window disposes the timer. The floors are built before the timer starts because the
 * first tick reads the map.
 */
using AnimeoGUIControls;
using AnimeoGUIControls.CustomControls;
using ZalnoTo;
using ZalnoTo.DomainModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace BuCoMonitor.Views
{
    public partial class MonitorWindow : Window
    {
        /// <summary>
        /// Used both as the timer period and as the extra pause taken after each full round of
        /// actuators.
        /// </summary>
        const int TIMER_WAIT = 1000;
        Timer timer;

        /// <summary>
        /// Rebuilt by every SetupFloors. TimerCallback needs an entry for each actuator it visits.
        /// </summary>
        Dictionary<Actuator, UIActuator> actuatorLookup;
        /// <summary>
        /// Keeps its position between ticks, so each tick advances to the next actuator.
        /// </summary>
        IEnumerator<Actuator> timerQueue;

        public MonitorWindowPressenter Pressenter { get; private set; }

        public MonitorWindow(MonitorWindowPressenter pressenter)
        {
            this.Pressenter = pressenter;

            this.DataContext = this;

            InitializeComponent();

            Facade.Floors = SetupFloors();

            // A due time of 0 fires the first tick at once. Callbacks run on thread-pool threads,
            // not the UI thread.
            timer = new Timer(TimerCallback, null, 0, TIMER_WAIT);
            Pressenter.ActuatorsUpdated += Pressenter_ActuatorsUpdated;
        }

        void Pressenter_ActuatorsUpdated(MonitorWindowPressenter sender)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Disposes the timer when the window is closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (timer != null)
            {
                Timer temp = timer;
                // The field is cleared before Dispose so the timer is disposed only once even if
                // Closed fires again.
                timer = null;
                temp.Dispose();
            }
        }

        /// <summary>
        /// Queries the state of the next actuator.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void TimerCallback(object obj)
        {
            if (timerQueue == null)
            {
                timerQueue = Pressenter.Actuators.GetEnumerator();
            }

            // Once past the end, List<T>'s enumerator reports Current as null, which marks the end
            // of a round.
            timerQueue.MoveNext();

            if (timerQueue.Current == null)
            {
                // With actuators A, B and C, the ticks update A, B and C; the fourth tick pauses
                // TIMER_WAIT, restarts and updates A.
                Thread.Sleep(TIMER_WAIT);
                timerQueue = Pressenter.Actuators.GetEnumerator();
                timerQueue.MoveNext();

                if (timerQueue.Current == null)
                {
                    // An empty actuator list leaves this tick with nothing to update.
                    return;
                }
            }

            UpdateUIActuator(actuatorLookup[timerQueue.Current], Pressenter.Controller.GetActivateState(timerQueue.Current));
        }

        void RemoteControl_Pressed(ManualControl sender, ManualControl.Button button)
        {
            // Up is level 100, My the middle level 50, Down 0; unknown buttons go up.
            int level;
            switch (button)
            {
                case ManualControl.Button.Up:
                    level = 100;
                    break;

                case ManualControl.Button.My:
                    level = 50;
                    break;

                case ManualControl.Button.Down:
                    level = 0;
                    break;

                default:
                    level = 100;
                    break;
            }

            var act = Facade.Selected;

            foreach (var actuator in act)
            {
                // Cells on a floor that have no actuator assigned are skipped.
                if (actuator.Actuator != null)
                {
                    Pressenter.Controller.Block(actuator.Actuator, ClientBlockType.ManualCommand, level, -2);
                }
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void UpdateLayout()
        {
            Facade.Floors = SetupFloors();
        }

        /// <summary>
        /// Setups the floors.
        /// </summary>
        /// <returns></returns>
        private List<UIFloor> SetupFloors()
        {
            // Three actuators give floors of 2 and 1. Twelve give 3 floors of 4. Forty give 4
            // floors of 10, because 3 floors would need 14 per floor.
            int num = Pressenter.Actuators.Count;

            var result = new List<UIFloor>();

            if (num > 0)
            {
                int numFloors = 0;

                int numPerFloor = 0;

                if (num < 3)
                {
                    numFloors = 1;
                    numPerFloor = num;
                }
                else if (num < 5)
                {
                    numFloors = 2;
                    numPerFloor = 2;
                }
                else
                {
                    numFloors = 2;
                    do
                    {
                        // numFloors is incremented before dividing, so the first try is 3 floors.
                        // Floors are added until no floor needs more than 10 cells.
                        numPerFloor = (int)Math.Ceiling((double)num / (double)++numFloors);
                    }
                    while (numPerFloor > 10);
                }


                var floorSizes = new int[numFloors];

                for (int i = 0; i < numFloors; i++)
                {
                    // The last floor takes the remainder: 7 actuators give 3, 3, 1. The sizes
                    // always sum to the actuator count.
                    floorSizes[i] = (numPerFloor > num) ? num : numPerFloor;

                    num -= floorSizes[i];
                }


                var enu = Pressenter.Actuators.GetEnumerator();

                actuatorLookup = new Dictionary<Actuator, UIActuator>();

                // Levels count down from numFloors minus 1 to 0. The first actuators in the list
                // land on the floor with the highest level number.
                int floorLevel = floorSizes.Count();
                foreach (var floorSize in floorSizes)
                {
                    var uiFloor = new UIFloor(--floorLevel, floorSize, UIActuatorDisplayMode.State);

                    for (int i = 0; i < floorSize; ++i)
                    {
                        // Because the floor sizes sum to the count, MoveNext never runs past the
                        // list here.
                        enu.MoveNext();
                        uiFloor.Actuators[i].Actuator = enu.Current;
                        // Dictionary.Add throws if the same Actuator key appears twice.
                        actuatorLookup.Add(enu.Current, uiFloor.Actuators[i]);
                    }

                    result.Add(uiFloor);
                }
            }

            return result;
        }

        private void UpdateView()
        {
            var states = Pressenter.GetActuatorStates();

            foreach (var state in states)
            {
            }
        }

        private void UpdateUIActuator(UIActuator uiact, ActuatorState state)
        {
            Action action = () =>
            {
                uiact.ActuatorState = state;
            };

            // Timer ticks arrive off the UI thread. Dispatcher.Invoke blocks that thread until the
            // state is applied.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
