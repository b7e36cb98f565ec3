/*
 * Keeps the facade list view in step with the current configuration and sends its user actions to
 * the model. On a configuration change the view gets the BuCo's facades, or an empty list when
 * there is no BuCo, plus the controller. Clicking a facade opens it in the main presenter's facade
 * configuration. Merging and deleting act directly on the facade objects.
 */
using System.Collections.Generic;
using BuCoClient.EventHandlers;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Presenters
{
    public class FacadesPresenter : PresenterBase<IFacadesView>
    {
        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            if (Configuration.BuCo != null)
            {
                View.Facades = Configuration.BuCo.Facades;
            }
            else
            {
                View.Facades = new List<Facade>();
            }
            View.Controller = Configuration.Controller;
        }
        public FacadesPresenter(IFacadesView view)
            : base(view)
        {
            // Wiring the handlers and showing the view go through the view's Dispatch instead of
            // running directly in the constructor.
            view.Dispatch(() =>
            {
                view.FacadeClicked += view_FacadeClicked;
                view.MergeFacades += view_MergeFacades;
                view.FacadeDeleted += view_FacadeDeleted;
                view.Visible = true;
            });
        }

        void view_FacadeClicked(IFacadesView sender, Facade facade)
        {
            App.MainPresenter.ConfigureFacade(facade);
        }

        void view_MergeFacades(IFacadesView sender, Facade facade, Facade intoFacade, MergeAlignment alignment)
        {
            // The dragged facade is merged into intoFacade, which calls Merge with the given
            // alignment.
            intoFacade.Merge(facade, alignment);
        }

        void view_FacadeDeleted(IFacadesView sender, Facade facade)
        {
            facade.Delete();
        }
        /// <summary>
        /// Hides the view but leaves its event handlers subscribed.
        /// </summary>
        public void Close()
        {
            View.Visible = false;
        }
    }
}
