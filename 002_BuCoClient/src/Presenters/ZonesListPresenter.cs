/*
 * Binds the zones list to the current configuration and switches the BuCo it shows with the
 * application mode: the controller's running configuration in Operation mode and the edited
 * configuration's BuCo in Configuration mode.
 */
using BuCoClient.EventHandlers;


namespace BuCoClient.Presenters
{
    class ZonesListPresenter : PresenterBase<Views.Interfaces.IZonesListView>
    {
        SelectionEvents events;

        public ZonesListPresenter(Views.Interfaces.IZonesListView view, SelectionEvents events)
            : base(view)
        {
            this.events = events;
            this.events.ApplicationModeChanged += events_ApplicationModeChanged;
        }

        public override void OnConfigurationChanged(ZalnoTo.DomainModel.Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Controller = Configuration.Controller;
            View.BuCo = Configuration.BuCo;
            // Each configuration change rebinds the view to the edited BuCo whatever the current
            // mode, and creates a fresh drop handler tied to the new configuration.
            View.DropHandler = new ModelObjectDropHandler() { Configuration = Configuration };
        }

        void events_ApplicationModeChanged(ApplicationMode mode)
        {
            // Other modes leave the bound BuCo unchanged.
            switch (mode)
            {
                case ApplicationMode.Operation:
                    View.BuCo = Configuration.Controller.RunningConfig;
                    break;

                case ApplicationMode.Configuration:
                    View.BuCo = Configuration.BuCo;
                    break;

                default:
                    System.Diagnostics.Debugger.Break();
                    break;
            }

        }

        void view_DeleteZoneClicked(object sender, Views.Interfaces.GroupEventArgs e)
        {

        }
    }
}
