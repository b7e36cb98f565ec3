/*
 * Backs the motors window: it binds the window to the configuration's actuators and controller and
 * handles its replace and delete requests. Whether group-based properties are shown is recomputed
 * on each configuration change and on each application mode change.
 */
using System;
using System.Linq;
using Utilities;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using ZalnoTo;

namespace BuCoClient.Presenters
{
    public class MotorsPresenter : PresenterBase<IMotorsView>
    {
        public MotorsPresenter(IMotorsView view) : base(view)
        {
            View.ReplaceMotor += new EventHandler(View_ReplaceMotor);
            View.DeleteMotor += new EventHandler(View_DeleteMotor);
            SelectionEvents.ApplicationModeChanged += new EventHandlers.SelectionEvents.ApplicationModeEvent(SelectionEvents_ApplicationModeChanged);
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Motors = Configuration.BuCo.Actuators;
            View.Controller = Configuration.Controller;
            UpdateShowGroupBasedProperties();
        }

        private void UpdateShowGroupBasedProperties()
        {
            // True only outside Operation mode, at Admin level or above, and for a group-based
            // configuration; a change of user level alone does not trigger a recompute.
            View.ShowGroupBasedProperties = (SelectionEvents.ApplicationMode != ApplicationMode.Operation) &&
                                             (SelectionEvents.UserLevel >= UserLevel.Admin) &&
                                             (Configuration.Type == ConfigurationType.GroupBased);
        }

        void SelectionEvents_ApplicationModeChanged(ApplicationMode mode)
        {
            UpdateShowGroupBasedProperties();
        }

        void View_DeleteMotor(object sender, EventArgs e)
        {
            Actuator act = View.SelectedMotor;
            if (act == null) return;

            // The selected motor is looked up again by ID in the current BuCo, and only that
            // instance is confirmed and removed.
            Actuator deleteAct = Configuration.BuCo.Actuators.FirstOrDefault((a) => a.ID == act.ID);
            if (deleteAct == null) return;

            if (!View.ConfirmDelete(deleteAct))
                return;

            Configuration.BuCo.RemoveActuator(deleteAct);
            // The window closes only after a confirmed delete; declining leaves it open.
            View.Close();
        }

        void View_ReplaceMotor(object sender, EventArgs e)
        {
            var newAct = App.MainPresenter.ReplaceActuator(View, View.SelectedMotor);
            // A null result leaves the current selection unchanged.
            if (newAct != null)
                View.SelectedMotor = newAct;
        }

        public void Show(IView owner)
        {
            // Opens the window with no motor selected.
            Show(owner, null);
        }

        public void Show(IView owner, Actuator selectedMotor)
        {
            View.SelectedMotor = selectedMotor;
            View.Show(owner);
        }
    }
}
