using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page that checks the turn direction of the motors of a facade: all motors are driven up and the
    /// installer answers whether they all went up. If not, he marks the openings that went down, their motors get the
    /// other turn direction and all are driven up again. The answer is kept in the facade's "dirset" parameter,
    /// which FindMotorsStateMin clears when the motors are found again.
    /// </summary>
    public class TurnDirectionPresenter : WizardPagePresenterBase<ITurnDirectionView>
    {
        private const int UpPosition = Actuator.PositionUp;

        private List<UIOpening> openings;

        public Facade Facade { get; set; }

        public FindActuatorMethod Method { get; set; }

        private IBuCoController Controller
        {
            get { return Configuration.Controller; }
        }

        private string DirSetParameter
        {
            get { return "WIZ." + Facade.ID + ".dirset"; }
        }

        public TurnDirectionPresenter(ITurnDirectionView view) : base(view)
        {
            View.NextClicked += View_NextClicked;
            View.AllUpClicked += View_AllUpClicked;
            View.SomeDownClicked += View_SomeDownClicked;
        }

        protected override void Dispose(bool disposing)
        {
            if (View != null)
            {
                View.NextClicked -= View_NextClicked;
                View.AllUpClicked -= View_AllUpClicked;
                View.SomeDownClicked -= View_SomeDownClicked;
            }
            base.Dispose(disposing);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.Method = Method;
            View.FacadeName = Facade.Name;
            View.Facade = BuildUIFacade(Facade);
            View.ShowTurnDirSet = false;

            // Removed in Close; Show and Close stay paired.
            Controller.Monitor.CommandStatesUpdated += Monitor_CommandStatesUpdated;
            Controller.Monitor.ActuatorsUpdated += Monitor_ActuatorsUpdated;

            if (Facade.BuCo.GetParameter(DirSetParameter) == "1")
            {
                View.ShowTurnDirQ = false;
                View.ShowDone();
                Wizard.NextEnabled = true;
            }
            else
            {
                Wizard.NextEnabled = false;
                MoveAllUp();
                View.ShowTurnDirQ = true;
            }
        }

        public override void Close()
        {
            Controller.Monitor.CommandStatesUpdated -= Monitor_CommandStatesUpdated;
            Controller.Monitor.ActuatorsUpdated -= Monitor_ActuatorsUpdated;
            base.Close();
        }

        void View_AllUpClicked(ITurnDirectionView sender)
        {
            Facade.BuCo.SetParameter(DirSetParameter, "1");
            View.ShowTurnDirQ = false;
            View.ShowTurnDirSet = false;
            View.ShowDone();
            Wizard.NextEnabled = true;
        }

        void View_SomeDownClicked(ITurnDirectionView sender)
        {
            View.ShowTurnDirQ = false;
            View.ShowTurnDirSet = true;
        }

        /// <summary>
        /// The marked openings' motors turned the wrong way: each gets the other turn direction, then all are driven
        /// up again and the question is asked again.
        /// </summary>
        void View_NextClicked(ITurnDirectionView sender)
        {
            var selected = openings.Where(o => o.Selected && o.Opening.Actuator != null).Select(o => o.Opening.Actuator).Distinct().ToList();
            if (selected.Count == 0 && !View.ShowNoActuatorsSelectedWarning())
                return;

            foreach (Actuator actuator in selected)
            {
                if (actuator.SetTurnDirection(!actuator.TurnDirection, Controller))
                    actuator.TurnDirection = !actuator.TurnDirection;
            }

            foreach (var opening in openings)
                opening.Selected = false;

            View.ShowTurnDirSet = false;
            View.ShowRestart();
            MoveAllUp();
            View.ShowTurnDirQ = true;
        }

        /// <summary>
        /// Drives every motor of the facade up, then waits on a background thread until none moves any more (at
        /// most 5 minutes) before the view is told the round is over.
        /// </summary>
        private void MoveAllUp()
        {
            var actuators = Facade.Actuators.ToList();
            View.IterationStarted();
            App.MainPresenter.ShowProgress(View, new ThreadStart(() =>
            {
                try
                {
                    Controller.Block(ClientBlockType.WizardBlock, UpPosition, Actuator.PositionSecure, actuators.Cast<IModelObject>());
                }
                catch
                {
                }
            }));

            var thread = new Thread(() =>
            {
                Thread.Sleep(1000);
                DateTime timeout = DateTime.Now.AddMinutes(5);
                while (timeout > DateTime.Now && actuators.Any(a => a.State != null && a.State.Status == ActuatorStatus.Moving))
                    Thread.Sleep(500);
                View.Dispatch(() => View.IterationDone());
            }) { IsBackground = true };
            thread.Start();
        }

        void Monitor_CommandStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            var functionNames = new List<string>();
            int count = 0;
            foreach (Actuator act in Facade.Actuators)
            {
                if (act.State != null && !act.State.IsManu && !act.State.IsLocal && act.State.ActiveFunction != null)
                {
                    if (!functionNames.Contains(act.State.ActiveFunction.Name))
                        functionNames.Add(act.State.ActiveFunction.Name);
                    count++;
                }
            }

            View.Dispatch(() =>
            {
                if (functionNames.Count > 0)
                    View.SetActuatorsBlocked(functionNames, count);
                else
                    View.UnsetActuatorsBlocked();
            });
        }

        void Monitor_ActuatorsUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            var withError = Facade.Actuators.Where(a => a.State != null && a.State.HasError).ToList();
            var errors = withError.Select(a => a.State.Status).Distinct().ToList();
            View.Dispatch(() => View.SetActuatorsError(errors, withError.Count));
        }

        /// <summary>
        /// The opening grid of the facade, floor by floor; seen from inside the openings of a floor run the other way.
        /// </summary>
        private List<List<UIOpening>> BuildUIFacade(Facade facade)
        {
            var floors = new List<List<UIOpening>>();
            openings = new List<UIOpening>();
            int nbr = 1;
            foreach (Floor floor in facade.Floors)
            {
                var floorOpenings = new List<UIOpening>();
                foreach (Opening open in floor.Openings)
                {
                    var uiopening = new UIOpening(open) { OpeningNbr = nbr++ };
                    floorOpenings.Add(uiopening);
                    openings.Add(uiopening);
                }

                if (Method == FindActuatorMethod.Inside)
                    floorOpenings.Reverse();
                floors.Add(floorOpenings);
            }
            return floors;
        }
    }
}
