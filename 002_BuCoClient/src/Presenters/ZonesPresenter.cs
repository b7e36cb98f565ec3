using System;
using BuCoClient.EventHandlers;
using BuCoClient.Views.Interfaces;
using Utilities;
using ZalnoTo.DomainModel;
using Unity;

namespace BuCoClient.Presenters
{
    /// <summary>
    /// Binds the zones diagram to the current configuration. Creating and deleting zones is done by the view's drop
    /// handler, which asks for the names.
    /// </summary>
    public class ZonesPresenter : PresenterBase<IZonesView>
    {
        public ZonesPresenter(IZonesView view)
            : base(view)
        {
            View.CreateSecurityZoneClicked += View_CreateSecurityZoneClicked;
            View.CreateComfortZoneClicked += View_CreateComfortZoneClicked;
            View.ZoneDoubleClicked += View_ZoneDoubleClicked;
            View.ActuatorDoubleClicked += View_ActuatorDoubleClicked;
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Configuration = Configuration;
            View.DropHandler = new ModelObjectDropHandler() { Configuration = Configuration };
        }

        void View_CreateSecurityZoneClicked(object sender, EventArgs e)
        {
            View.DropHandler.CreateSecurityZone();
        }

        void View_CreateComfortZoneClicked(object sender, GroupEventArgs e)
        {
            View.DropHandler.CreateComfortZone(e.Group);
        }

        /// <summary>
        /// A double-clicked zone opens the dialog for editing its functions.
        /// </summary>
        void View_ZoneDoubleClicked(object sender, GroupEventArgs e)
        {
            FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
            p.ShowEditFunctionsDialog(App.MainPresenter.View, e.Group);
        }

        /// <summary>
        /// A double-clicked actuator opens its motor properties.
        /// </summary>
        void View_ActuatorDoubleClicked(object sender, GenericEventArgs<Actuator> e)
        {
            var presenter = App.Container.Resolve<MotorsPresenter>();
            presenter.Show(App.MainPresenter.View, e.Object);
        }
    }
}
