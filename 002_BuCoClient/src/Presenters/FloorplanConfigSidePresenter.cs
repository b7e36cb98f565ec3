/*
 * Feeds the floor-plan side panel with the actuators of the current BuCo and with the remotes not
 * yet placed on a plan, and refreshes the panel's filter when a local actuator group changes.
 */
using System;
using System.Collections.Generic;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Presenters
{
    public class FloorplanConfigSidePresenter : PresenterBase<IFloorplanConfigSideView>
    {
        private IEnumerable<Remote> remotes;
        /// <summary>
        /// Null while no configuration is set, which is why callers check it.
        /// </summary>
        private BuCo buco
        {
            get
            {
                if (Configuration == null)
                    return null;
                else
                    return Configuration.BuCo;
            }
        }

        public FloorplanConfigSidePresenter(IFloorplanConfigSideView view)
            : base(view)
        {
        }

        ~FloorplanConfigSidePresenter()
        {
            if (buco != null)
                buco.ActuatorGroupChange -= buco_ActuatorGroupChange;
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            // Detach from the old BuCo before the base call replaces Configuration, because buco
            // reads through it.
            if (buco != null)
                buco.ActuatorGroupChange -= buco_ActuatorGroupChange;

            base.OnConfigurationChanged(conf);

            if (buco != null)
            {
                View.Actuators = buco.Actuators;
                remotes = buco.Remotes;
                // Keeps remotes whose OnFloorPlan is false, and passes that property name along
                // with the filter.
                View.Remotes = new BindableQueryCollection<Remote>(remotes, (remote) => !remote.OnFloorPlan, "OnFloorPlan");
                buco.ActuatorGroupChange += buco_ActuatorGroupChange;
            }

            View.Controller = Configuration.Controller;
        }

        void buco_ActuatorGroupChange(object sender, ActuatorGroupEventArg e)
        {
            // Changes to groups of any other type leave the filter as it is.
            if (e.Group.Type == GroupType.Local)
                View.UpdateFilter();
        }
    }
}
