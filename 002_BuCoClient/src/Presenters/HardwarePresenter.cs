/*
 * Backs the hardware window. It binds the view to the configuration's BuCo, lets a user at one
 * particular level assign hardware to an actuator, and copies IPIO status updates from the BuCo's
 * monitor into the BuCo's IPIO list. The monitor subscription follows the BuCo across
 * configuration changes, and the presenter disposes itself when the window closes.
 */
using System;
using System.Collections.Generic;
using Utilities;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using ZalnoTo;

namespace BuCoClient.Presenters
{
    public class HardwarePresenter : PresenterBase<IHardwareView>
    {
        public HardwarePresenter(IHardwareView view) : base(view)
        {
            View.Closed += new EventHandler(View_Closed);
            View.AssignHardvare += new EventHandler<GenericEventArgs<ActuatorHardware>>(View_AssignHardvare);
        }

        void View_AssignHardvare(object sender, GenericEventArgs<ActuatorHardware> e)
        {
            // The assignment is ignored for every other user level, and also when either side of
            // the pair is missing.
            if (SelectionEvents.UserLevel == ZalnoTo.UserLevel.Sydera)
            {
                Actuator act = e.Object.Actuator;
                Hardware hw = e.Object.Hardware;

                if (act != null && hw != null)
                {
                    hw.AssignActuator(act);
                }
            }
        }

        void View_Closed(object sender, EventArgs e)
        {
            // The presenter's lifetime ends with the window's.
            View.Closed -= View_Closed;
            Dispose();
        }

        private void Monitor_IPIOStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
        {
            if (View.BuCo == null)
                return;

            // Incoming IPIOs are paired with existing ones by ID, and the listed status fields are
            // copied from the incoming record onto the existing one.
            View.BuCo.IPIOs.UpdateData(
                ipios,
                (IPIO ip1, IPIO ip2) => ip1.ID == ip2.ID,
                (i1, i2) =>
                {
                    i1.Address = i2.Address;
                    i1.Host = i2.Host;
                    i1.Port = i2.Port;
                    i1.LastUptime = i2.LastUptime;
                    i1.RebootCount = i2.RebootCount;
                    i1.RestartCount = i2.RestartCount;
                    i1.SoftwareVersion = i2.SoftwareVersion;
                });
        }

        public void Show(IView owner)
        {
            View.Show(owner);
        }

        public void Show(IView owner, IModelObject selectedobject)
        {
            Actuator act = selectedobject as Actuator;
            if (act != null)
            {
                // Swaps in the actuator with the same ID from the view's BuCo, so the view selects
                // the instance from the BuCo it is bound to.
                selectedobject = View.BuCo.Actuators[act.ID];
            }
            View.Show(owner, selectedobject);
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            if (View != null)
            {
                // Detach from the old BuCo's monitor before switching; otherwise updates would
                // keep arriving from it.
                if (View.BuCo != null && View.BuCo.Monitor != null)
                    View.BuCo.Monitor.IPIOStatesUpdated -= Monitor_IPIOStatesUpdated;
                base.OnConfigurationChanged(conf);
                View.BuCo = conf.BuCo;
                if (View.BuCo != null && View.BuCo.Monitor != null)
                    View.BuCo.Monitor.IPIOStatesUpdated += Monitor_IPIOStatesUpdated;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Runs before View is set to null, because the subscription is reached through
            // View.BuCo.
            if (View.BuCo != null && View.BuCo.Monitor != null)
                View.BuCo.Monitor.IPIOStatesUpdated -= Monitor_IPIOStatesUpdated;

            View = null;
        }
    }
}
