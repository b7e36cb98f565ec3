/*
 * Runs the wizard step that works out which motor drives which opening of a facade. Show collects
 * the candidate motors, builds a numbered grid of openings with a fresh finder, and subscribes to
 * the state monitor. Each AltNext press feeds the openings the user marked as moved into the
 * finder and drives a new subset of motors to the state-min position while the rest go up. Once
 * every opening is determined, the actuators are assigned and two check rounds move the
 * odd-placed, then the even-placed motors; any mismatch clears the assignments and starts over.
 * Monitor events report blocked, failing and timed-out motors and wake MoveAllActuators when it
 * waits, and Close removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Presenters.Wizard
    {
    public class FindMotorsStateMinPressenter : WizardPagePresenterBase<IFindMotorsStateMinView>
        {
        #region Constants

        /// <summary>
        /// Size threshold at or below which either item dimension makes the wizard maximize; e.g. a
        /// 55×80 item qualifies because its width is at most 60.
        /// </summary>
        const int MinItemWidthFullScreen = 60;
        const int MinItemHeightFullScreen = 60;
        #endregion

        #region Properties

        public IBuCoController Controller
            {
            get;
            set;
            }

        public Facade Facade
            {
            get;
            set;
            }

        public FindActuatorMethod Method
            {
            get;
            set;
            }

        private bool FirstNextClick
            {
            get;
            set;
            }
        #endregion

        #region Fields

        /// <summary>
        /// Built anew by BuildUIFacade from the current openings and candidate motors; it takes
        /// each round's results through SubmitResults and suggests the next motors to activate
        /// until AllDetermined reports true.
        /// </summary>
        private ObjectStateFinder<UIOpening, Actuator> finder;
        /// <summary>
        /// Flat list of every UI opening across all floors, in the order the finder received them;
        /// selections are read from and cleared on these objects.
        /// </summary>
        private List<UIOpening> openings;
        /// <summary>
        /// Motors driven to state-min in the current round; null means none, which MoveAllActuators
        /// treats as an empty set so every candidate goes to the inactive position.
        /// </summary>
        private List<Actuator> active;
        /// <summary>
        /// Current step of the search: StateMin, then Test2, TestDone and Done, and back to
        /// StateMin on a test mismatch or restart.
        /// </summary>
        StateMinState state = StateMinState.StateMin;
        List<UIOpening> testErrorActuators;

        List<UIOpening> testEmptySelected;

        /// <summary>
        /// Candidate motors set in Show: the BuCo's unused, unreleased motors plus the facade's own
        /// actuators. Every block command and every wait covers this whole set.
        /// </summary>
        IEnumerable<Actuator> actuators;

        /// <summary>
        /// Lock object pairing the Pulse in Monitor_ActuatorsUpdated with the timed Wait in
        /// MoveAllActuators.
        /// </summary>
        object actuatorUpdateSignal = new object();

        bool allowAutoResize = false;
        /// <summary>
        /// True after an actuator update reported at least one error, so the first error-free
        /// update afterwards can re-enable AltNext and resend the positions.
        /// </summary>
        bool hadErrorBefore = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Monitor handlers are attached in Show and removed in Close, so they fire only while the
        /// page is displayed.
        /// </summary>
        public FindMotorsStateMinPressenter(IFindMotorsStateMinView view) : base(view)
            {
            View.NextClicked += new FindMotorsStateMinAction(View_NextClicked);
            View.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(View_PropertyChanged);
            View.RestartClicked += new FindMotorsStateMinAction(View_RestartClicked);
            }
        #endregion

        #region Desstructors

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (View != null)
                {
                View.NextClicked -= new FindMotorsStateMinAction(View_NextClicked);
                View.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(View_PropertyChanged);
                View.RestartClicked -= new FindMotorsStateMinAction(View_RestartClicked);
                }
            base.Dispose(disposing);
            }
        #endregion

        #region Methods


        void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
            switch (e.PropertyName)
                {
                case "MinItemSize":
                    {
                    var size = View.MinItemSize;
                    if (this.allowAutoResize && size != System.Windows.Size.Empty)
                        {
                        // The flag is cleared first so that at most one size report per Show can
                        // maximize the wizard.
                        allowAutoResize = false;

                        //if the items are too small, set the window in max mode
                        if (size.Width <= MinItemWidthFullScreen || size.Height <= MinItemHeightFullScreen)
                            {
                            this.Wizard.IsMaximized = true;
                            }
                        }
                    }
                    break;
                }
            }

        /// <summary>
        /// Counts openings across all floors. When only some already carry an actuator (e.g. 4 of
        /// 6), the partial assignment is cleared without a warning; with 0 or all 6 assigned
        /// nothing is removed. It then acts as a press of AltNext.
        /// </summary>
        void View_NextClicked(IFindMotorsStateMinView sender)
            {
            var count = Facade.Floors.SelectMany(f => f.Openings);
            int orginalCount = count.Count(o => o.HasActuator);
            if (orginalCount > 0 && orginalCount < count.Count())
                {
                RestartStateMin(false);
                }
            
            Wizard.AltNextEnabled = true;
            AltNextPressed();


            }


        /// <summary>
        /// Unlike RestartStateMin, this path asks the user first, leaves AltNext disabled after
        /// moving all motors up, and resets the facade's dirset parameter to "0".
        /// </summary>
        void View_RestartClicked(IFindMotorsStateMinView sender)
            {

            // Declining the warning leaves the assignments and the state untouched.
            if (!View.ShowRestartClearWarning())
                {
                return;
                }

            //start from the beginning, by removing all actuators from the facade and redetermining the statemin
            foreach (Actuator actuator in Facade.Actuators.ToList())
                {
                // ToList takes a snapshot first, because iterating the live collection while
                // RemoveActuator shrinks it would throw.
                Facade.RemoveActuator(actuator, true);
                }

            state = StateMinState.StateMin;
            active = null;
            this.FirstNextClick = true;
            MoveAllActuators(active, Actuator.PositionUp, Actuator.PositionUp, false);
            Wizard.NextEnabled = false;
            this.Wizard.AltNextVisible = true;
            this.Wizard.AltNextEnabled = false;
            View.Facade = BuildUIFacade(Facade);
            View.ShowReStart();

            Facade.BuCo.SetParameter($"WIZ.{Facade.ID}.dirset", "0");
			}

        /// <summary>
        /// Only while the search runs: counts candidates that are neither manual nor local and are
        /// held by an active function, and collects the distinct function names. E.g. two motors
        /// under function A and one under B give names {A, B} and count 3. Any name shows the
        /// blocked notice; none clears it.
        /// </summary>
        void Monitor_CommandStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
            {

            if (state != StateMinState.Done)
                {
                List<string> functionNames = new List<string>();

                int count = 0;

                foreach (Actuator act in actuators)
                    {
                    if (act.State != null && !act.State.IsManu && !act.State.IsLocal)
                        {
                        Function func = act.State.ActiveFunction;
                        if (func != null)
                            {
                            if (!functionNames.Contains(func.Name))
                                {
                                functionNames.Add(func.Name);
                                }

                            count++;
                            }
                        }
                    }


                if (functionNames.Count > 0)
                    {
                    View.SetActuatorsBlocked(functionNames, count);
                    }
                else
                    {
                    View.UnsetActuatorsBlocked();
                    }
                }
            }

        /// <summary>
        /// While the search runs, each motor with an error counts once and its status is gathered
        /// without duplicates. Motors whose status is ActuatorNoResult are also set aside as timed
        /// out.
        /// </summary>
        void Monitor_ActuatorsUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
            {

            if (state != StateMinState.Done)
                {
                var errors = new List<ActuatorStatus>();
                var timeoutActuators = new List<Actuator>();
                var actuators_with_error = 0;
                foreach (Actuator actuator in actuators)
                    {
                    if (actuator.State.HasError)
                        {
                        if (actuator.State.Status == ActuatorStatus.ActuatorNoResult)
                            {
                            timeoutActuators.Add(actuator);
                            }
                        actuators_with_error++;
                        if (!errors.Contains(actuator.State.Status))
                            {
                            errors.Add(actuator.State.Status);
                            }
                        }

                    }

                // The lists are new on each call, so the dispatched closure is not affected by
                // later events.
                View.Dispatch(() => View.SetActuatorsError(errors, actuators_with_error));




                
                
                    // The first error-free update after a faulty one re-enables AltNext and
                    // resends the current positions without waiting. While errors persist, AltNext
                    // stays disabled.
                    if (this.hadErrorBefore && actuators_with_error <= 0)
                    {
                        this.hadErrorBefore = false;
                        this.Wizard.AltNextEnabled = true;
                        MoveAllActuators(this.active, Actuator.PositionStateMin, Actuator.PositionUp, false);
                    }
                    else if (actuators_with_error > 0)
                    {
                        this.hadErrorBefore = true;

                        this.Wizard.AltNextEnabled = false;
                    }

                
                


                //lock all actuators with a timeout in motor min state!
                foreach (Actuator actuator in timeoutActuators)
                    {
                    // Timed-out motors outside the active set go to the secure position. Active
                    // ones are held at state-min with secure as the second position, matching what
                    // MoveAllActuators requests.
                    if (this.active == null || !this.active.Contains(actuator))
                        {
                        Controller.Block(actuator, ClientBlockType.WizardBlock, Actuator.PositionSecure, Actuator.PositionSecure);
                        }
                    else
                        {
                        Controller.Block(actuator, ClientBlockType.WizardBlock, Actuator.PositionStateMin, Actuator.PositionSecure);
                        }
                    }
                }
            // Pulsed on every update, even once Done, to release a MoveAllActuators call that is
            // waiting for an actuator report.
            lock (this.actuatorUpdateSignal)
                {
                System.Threading.Monitor.Pulse(this.actuatorUpdateSignal);
                }
            }

        void Monitor_IPIOStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
            {
            // The Where runs inside the queued action, so ipios is enumerated when the dispatcher
            // executes it rather than when the event is raised.
            this.Wizard.BeginDispatch(() =>
                {
                // Lists every IPIO that is not a BuCo and not Ok (lost), and passes them to the
                // view.
                var errorList = ipios.Where(i => !i.IsBuCo && i.State != IPIOState.Ok);

                View.SetIpioError(errorList);
				});
            }


        /// <summary>
        /// Resets the per-visit flags, then rebuilds the candidate set before BuildUIFacade runs,
        /// because that method reads actuators to create the finder.
        /// </summary>
        public override void Show(IWizardView wizard)
            {
            this.allowAutoResize = false;
            this.hadErrorBefore = false;
            base.Show(wizard);
            Wizard.View = View;
            View.Method = Method;
            Wizard.Header = View.Header;
            state = StateMinState.StateMin;
            // Union and Distinct keep a motor that is both an unused BuCo motor and a facade
            // actuator only once.
            actuators = Facade.BuCo.Actuators.Where(a => a.IsMotor && !a.IsUsed && !a.IsReleased).Union(Facade.Actuators).Distinct().ToList();

            View.Facade = BuildUIFacade(Facade);
            View.FacadeName = Facade.Name;
            // If every opening already has an actuator, the view opens in its finished state;
            // otherwise the facade's dirset parameter is reset to "0" and the start screen is
            // shown.
            if (Facade.Floors.SelectMany(f => f.Openings).All(o => o.HasActuator))
            {
            View.Show(true);
            }
            else
            {
                Facade.BuCo.SetParameter("WIZ." + Facade.ID  + ".dirset", "0");
                View.Show(false);
                View.ShowStart();
            }
            active = null;

            // Any actuator already on the facade marks the step Done and hides AltNext;
            // View_NextClicked later clears a partial assignment. With none, AltNext is shown but
            // disabled until View_NextClicked enables it and runs the first round.
            Wizard.NextEnabled = Facade.Actuators.Count() > 0;
            if (Wizard.NextEnabled)
                {
                state = StateMinState.Done;
                this.Wizard.AltNextVisible = false;
                }
            else
                {
                this.Wizard.AltNextVisible = true;
                this.Wizard.AltNextEnabled = false;
                }
            this.FirstNextClick = true;


            // Close removes these handlers; calling Show again without Close would add them a
            // second time.
            Controller.Monitor.CommandStatesUpdated += new BuCoStateMonitorEvent(Monitor_CommandStatesUpdated);
            Controller.Monitor.ActuatorsUpdated += new BuCoStateMonitorEvent(Monitor_ActuatorsUpdated);
            Controller.Monitor.IPIOStatesUpdated += new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);
            }

        public override void Close()
            {
            Controller.Monitor.ActuatorsUpdated -= new BuCoStateMonitorEvent(Monitor_ActuatorsUpdated);
            Controller.Monitor.CommandStatesUpdated -= new BuCoStateMonitorEvent(Monitor_CommandStatesUpdated);
            Controller.Monitor.IPIOStatesUpdated -= new BuCoStateMonitorIPIOEvent(Monitor_IPIOStatesUpdated);
            this.Wizard.AltNextVisible = false;
            base.Close();
            }

        /// <summary>
        /// Reads the openings the user marked as moved in the last round, advances the state
        /// machine once and clears all marks for the next round. The first press after Show or a
        /// restart carries no results, so an empty selection passes without the warning.
        /// </summary>
        public override void AltNextPressed()
            {
            var selected = openings.Where(o => o.Selected).ToList();
            
            if (!FirstNextClick && selected.Count <= 0)
                {
                bool next = View.ShowNoActuatorsSelectedWarning();
                if (!next)
                    {
                    return;
                    }
                }
            FirstNextClick = false;
            
            
            // The active field is passed by reference and becomes the set of motors moved in the
            // round this call starts.
            state = HandleStateMinState(state, selected, ref active);

            // Finishing moves every candidate up: active is null, so no motor is treated as
            // active.
            if (state == StateMinState.Done)
                {
                //jobb done!
                this.Wizard.AltNextVisible = false;
                Wizard.NextEnabled = true;
                active = null;
                MoveAllActuators(active, Actuator.PositionUp, Actuator.PositionUp, false);
                View.ShowDone();
                }

            foreach (var item in openings)
                {
                item.Selected = false;
                }
            }

        /// <summary>
        /// One step of the search per call. In StateMin, the previous round's marks are submitted
        /// for the motors that were active. Once the finder has everything, actuators are assigned
        /// and Test1 runs at once through a recursive call, so one press ends the search and starts
        /// the first check. Test2 and TestDone compare the marks with the motors checked in that
        /// round: a mismatch restarts, otherwise Test2 runs the even check and TestDone finishes.
        /// </summary>
        private StateMinState HandleStateMinState(StateMinState currentState, List<UIOpening> selectedOpenings, ref List<Actuator> activeActuators)
            {
            StateMinState nextState = currentState;

            switch (currentState)
                {
                case StateMinState.StateMin:
                    // Null on the first round after a start or restart, when no motors have moved
                    // and there is nothing to submit.
                    if (activeActuators != null)
                        {
                        finder.SubmitResults(activeActuators, selectedOpenings);
                        }

                    if (finder.AllDetermined())
                        {
                        SubmitFinderSesults();
                        nextState = StateMinState.Test1;
                        activeActuators = null;
                        this.testErrorActuators = new List<UIOpening>();
                        this.testEmptySelected = new List<UIOpening>();
                        View.ShowTestsStart();
                        nextState = HandleStateMinState(StateMinState.Test1, selectedOpenings, ref activeActuators);
                        }
                    else
                        {
                        // Sets both the field and the ref parameter. AltNext is disabled while the
                        // block commands are sent and awaited, then enabled again.
                        active = activeActuators = finder.SuggestActiveObjects();
                        View.IterationStarted();
                        Wizard.AltNextEnabled = false;
                        MoveAllActuators(active, Actuator.PositionStateMin, Actuator.PositionUp, true);
                        Wizard.AltNextEnabled = true;
                        View.IterationMoving();
                        // Returns at once; the background wait reports IterationDone to the view
                        // when motion stops.
                        WaitForAllActuators();
                        }
                    break;
                case StateMinState.Test1:
                    // The returned list becomes the active set whose openings the user must mark
                    // before the next press.
                    activeActuators = ExecuteTest(true);
                    nextState = StateMinState.Test2;
                    break;
                case StateMinState.Test2:
                case StateMinState.TestDone:
                    List<Actuator> errorActuators;
                    List<UIOpening> emptySelected;
                    GetTestErrors(activeActuators, selectedOpenings, out errorActuators, out emptySelected);
                    if (errorActuators.Count > 0 || emptySelected.Count > 0)
                        {
                        // Any motor whose opening was missed or wrongly marked, or any marked
                        // opening with no actuator, throws away all assignments.
                        RestartStateMin(true);
                        nextState = StateMinState.StateMin;
                        }
                    else if (currentState == StateMinState.Test2)
                        {
                        activeActuators = ExecuteTest(false);
                        nextState = StateMinState.TestDone;
                        }
                    else
                        {
                        nextState = StateMinState.Done;
                        }

                    break;
                case StateMinState.Done:
                    break;
                }
            return nextState;
            }

        /// <summary>
        /// Clears every actuator from the facade, resets the state, moves all candidates up and
        /// rebuilds the grid. The rebuild also creates a new finder, so the search starts again
        /// from nothing.
        /// </summary>
        private void RestartStateMin(bool notifyUser)
            {
            //start from the beginning, by removing all actuators from the facade and redetermining the statemin
            foreach (Actuator actuator in Facade.Actuators.ToList())
                {
                Facade.RemoveActuator(actuator, true);
                }

            state = StateMinState.StateMin;
            active = null;
            this.FirstNextClick = true;
            this.Wizard.AltNextEnabled = false;
            this.Wizard.AltNextVisible = true;
            // AltNext is disabled while the move runs and enabled after it, so the user can start
            // the next round straight away.
            MoveAllActuators(active, Actuator.PositionUp, Actuator.PositionUp, false);
            this.Wizard.AltNextEnabled = true;
            this.Wizard.NextEnabled = false;
            View.Facade = BuildUIFacade(Facade);
            View.ShowReStart();
            }

        /// <summary>
        /// Picks alternate facade actuators by position: with five actuators, true selects the 1st,
        /// 3rd and 5th, and false the 2nd and 4th. These become active and go to state-min while
        /// all other candidates go up.
        /// </summary>
        private List<Actuator> ExecuteTest(bool oddMotors)
            {
            List<Actuator> list = new List<Actuator>();
            bool odd = oddMotors;
            foreach (Actuator act in Facade.Actuators)
                {
                if (odd)
                    {
                    list.Add(act);
                    }
                odd = !odd;
                }
            active = list;
            View.IterationStarted();
            Wizard.AltNextEnabled = false;
            MoveAllActuators(active, Actuator.PositionStateMin, Actuator.PositionUp, true);
            Wizard.AltNextEnabled = true;
            View.IterationMoving();
            WaitForAllActuators();

            return list;
            }

        /// <summary>
        /// Maps the active motors to their openings, then takes the symmetric difference with the
        /// marked openings: openings that should have moved but were not marked, and marked ones
        /// that should not have moved. E.g. active openings {1, 3} and marked {1, 2} give {2, 3},
        /// and those with an actuator yield errorActuators. Marked openings without an actuator are
        /// reported separately in emptySelected.
        /// </summary>
        private void GetTestErrors(List<Actuator> activeActuators, List<UIOpening> selectedOpenings, out List<Actuator> errorActuators, out List<UIOpening> emptySelected)
            {
            //get all active openings
            List<UIOpening> activeOpenings = new List<UIOpening>();
            // Nested loop, so an actuator linked to several openings contributes each of them.
            foreach (var item in activeActuators)
                {
                foreach (var opening in openings)
                    {
                    if (opening.Opening.Actuator == item)
                        {
                        activeOpenings.Add(opening);
                        }
                    }
                }
            errorActuators = activeOpenings.Except(selectedOpenings).Union(selectedOpenings.Except(activeOpenings)).Where(o => o.Opening.Actuator != null).Distinct().Select(op => op.Opening.Actuator).ToList();
            emptySelected = selectedOpenings.Where(u => u.Opening == null || u.Opening.Actuator == null).Distinct().ToList();
            }



        /// <summary>
        /// For each opening the finder reports as determined with at least one actuator, the first
        /// actuator is assigned to the opening and added to the facade. If that actuator is already
        /// on the facade, the opening's floor number and column are also recorded as a linked
        /// opening, so one motor can serve several openings.
        /// </summary>
        private void SubmitFinderSesults()
            {
            var determined = this.finder.GetObjectsForStates();
            foreach (var state in determined)
                {
                if (this.finder.IsDetermined(state.Key) && state.Value != null && state.Value.Count >= 1)
                    {
                    Actuator act = state.Value[0];
                    if (this.Facade.Actuators.Contains(act))
                        {
                        act.AddLinkedOpening(state.Key.Opening.Floor.Number, state.Key.Opening.Column);
                        }

                    state.Key.Opening.Actuator = act;

                    this.Facade.AddActuator(act, true);
                    }
                }
            }

        /// <summary>
        /// Runs inside ShowProgress. It blocks the active motors at activePosition and every other
        /// candidate at inactivePosition, both with the secure position as the second value. A
        /// failed block sets the result to false and leaves the delegate before any wait.
        /// Exceptions from the block calls are swallowed and the wait still runs. With
        /// waitForUpdate, it waits up to 10 seconds for Monitor_ActuatorsUpdated to pulse, and a
        /// timeout makes the result false.
        /// </summary>
        private bool MoveAllActuators(List<Actuator> activeActuators, int activePosition, int inactivePosition, bool waitForUpdate)
            {
            bool res = true;
            App.MainPresenter.ShowProgress(View, new System.Threading.ThreadStart(() =>
            {
            try
                {

                if (activeActuators == null)
                    {
                    activeActuators = new List<Actuator>();
                    }

                if (!Controller.Block(ClientBlockType.WizardBlock, activePosition, Actuator.PositionSecure, activeActuators.Cast<IModelObject>()))
                    {
                    res = false;
                    return;
                    }
                if (!Controller.Block(ClientBlockType.WizardBlock, inactivePosition, Actuator.PositionSecure, actuators.Except(activeActuators).Cast<IModelObject>()))
                    {
                    res = false;
                    return;
                    }

                }
            catch
                {
                }
            // Monitor.Wait releases the lock while it waits, which lets the handler's Pulse
            // acquire it.
            if (waitForUpdate)
                {
                lock (this.actuatorUpdateSignal)
                    {
                    res = System.Threading.Monitor.Wait(this.actuatorUpdateSignal, 10000);
                    }
                }
            }));
            return res;
            }


        /// <summary>
        /// Starts a background thread and returns at once. The thread polls a snapshot of the
        /// candidates, dropping each whose status is no longer Moving, until none remain or five
        /// minutes pass. Even if the loop throws, it then dispatches IterationDone to the view.
        /// </summary>
        private void WaitForAllActuators()
            {
            var waitActuators = actuators.ToList();
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                try
                    {
                    DateTime timeout = DateTime.Now.AddMinutes(5);
                    while (waitActuators.Count > 0 && timeout > DateTime.Now)
                        {
                        foreach (Actuator act in waitActuators.ToList())
                            {
                            if (act.State.Status != ActuatorStatus.Moving)
                                {
                                waitActuators.Remove(act);
                                }
                            }
                        }
                    }
                catch
                    {
                    }
                View.Dispatch(() =>
                    {
                    View.IterationDone();
                    });
                }));
            thread.IsBackground = true;
            thread.Start();
            }

        /// <summary>
        /// Wraps each opening for the view, numbering them from 1 across floors in facade order,
        /// and marks those that already have an actuator as determined. E.g. two floors of three
        /// give 1–3 and 4–6; with the Inside method, each floor is displayed as 3, 2, 1 and 6, 5, 4
        /// but the numbers stay. It also replaces finder and openings, so every rebuild discards
        /// earlier search progress.
        /// </summary>
        private List<List<UIOpening>> BuildUIFacade(Facade facade)
            {
            List<List<UIOpening>> floors = new List<List<UIOpening>>();
            List<UIOpening> storedOpenings = new List<UIOpening>();
            int i = 1;
            foreach (Floor floor in facade.Floors)
                {
                List<UIOpening> floorOpenings = new List<UIOpening>();
                foreach (Opening open in floor.Openings)
                    {
                    UIOpening uiopening = new UIOpening(open);
                    uiopening.OpeningNbr = i;
                    i++;
                    floorOpenings.Add(uiopening);
                    storedOpenings.Add(uiopening);
                    uiopening.Determined = open.Actuator != null;
                    }

                if (Method == FindActuatorMethod.Inside)
                    {
                    floorOpenings.Reverse();
                    }
                floors.Add(floorOpenings);
                }

            List<Actuator> storedActuators = new List<Actuator>();
            foreach (Actuator act in this.actuators)
                {
                storedActuators.Add(act);
                }

            finder = new ObjectStateFinder<UIOpening, Actuator>(storedOpenings, storedActuators, StateDeterminationType.DominateObjects);
            this.openings = storedOpenings;

            return floors;
            }
        #endregion


        /// <summary>
        /// StateMin repeats until the finder is done. Test1 is reached only through the recursive
        /// call and never stored, because that call returns Test2.
        /// </summary>
        private enum StateMinState
            {
            StateMin,
            Test1,
            Test2,
            TestDone,
            Done
            }
        }
    }
