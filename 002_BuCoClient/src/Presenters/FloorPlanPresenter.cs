/*
 * Shows the controller's floor plans and keeps them in step with the configuration being edited.
 * The presenter takes a FloorPlanManager from the App container and hands it to the view, and it
 * does this again on each configuration change before calling Load. Load downloads the floor-plan
 * XML on a worker thread and marshals the result back through the view's BeginDispatch, where the
 * manager is filled with the BuCo's actuators and remotes as drawing locations. The manager is
 * read-only outside Configuration mode, and remote associations made on the plan are passed to the
 * main remotes presenter.
 */
using System;
using Unity;
using System.Linq;
using System.Xml.Linq;
using BuCoClient.EventHandlers;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Sydera.Milania.FloorPlans;
using System.Threading;

namespace BuCoClient.Presenters
{
    class FloorPlanPresenter : PresenterBase<IFloorPlanView>
    {
        public FloorPlanManager FloorPlanManager { get; set; }
        private BuCo buco
        {
            get
            {
                return Configuration.BuCo;
            }
        }


        /// <summary>
        /// The initial read-only state comes from the mode current at construction; later switches
        /// arrive through ApplicationModeChanged.
        /// </summary>
        public FloorPlanPresenter(IFloorPlanView view, SelectionEvents selectionevents)
            : base(view)
        {
            FloorPlanManager = App.Container.Resolve<FloorPlanManager>();
            View.FloorPlanManager = FloorPlanManager;
            View.FloorPlanManager.ReadOnly = (selectionevents.ApplicationMode != ApplicationMode.Configuration);
            selectionevents.ApplicationModeChanged += selectionevents_ApplicationModeChanged;
            View.RemoteAssociation = RemoteAssociated;
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Configuration = Configuration;

            FloorPlanManager = App.Container.Resolve<FloorPlanManager>();
            View.FloorPlanManager = FloorPlanManager;
            View.Controller = Configuration.Controller;

            // Load returns once the worker thread has started, so the line below picks the first
            // plan the manager holds now; the dispatched callback in Load sets the current plan
            // again after the download.
            Load();
            if (FloorPlanManager != null)
            {
                View.CurrentFloorPlan = FloorPlanManager.FloorPlans.FirstOrDefault();
            }
        }

        public void Load()
        {
            if (FloorPlanManager != null)
            {
                // Set before the thread starts and cleared on the UI thread on both the success
                // path and the failure path.
                View.IsDownloading = true;
                Thread t = new Thread(
                    () =>
                    {
                        XElement fp;
                        try
                        {
                            // Any exception from the download ends the thread after the
                            // downloading flag is cleared; nothing is loaded and the exception is
                            // not passed on.
                            fp = Configuration.Controller.DownloadFloorplans();
                        }
                        catch (Exception)
                        {
                            ((Views.ViewBase)View).BeginDispatch(
                                () =>
                                {
                                    View.IsDownloading = false;
                                });
                            return;
                        }
                        ((Views.ViewBase)View).BeginDispatch(
                            () =>
                            {
                                // Runs on the view's dispatcher; actuators come first, then
                                // remotes, and every item must cast to IDrawingLocation or Cast
                                // throws when the sequence is enumerated.
                                FloorPlanManager.Load(
                                    fp,
                                    (from act
                                    in buco.Actuators.Cast<IDrawingLocation>()
                                    select act).Concat(
                                from rem
                                in buco.Remotes.Cast<IDrawingLocation>()
                                select rem));
                                View.IsDownloading = false;
                                View.CurrentFloorPlan = FloorPlanManager.FloorPlans.FirstOrDefault();
                            });
                        buco.Floorplans = null;
                    });

                t.SetApartmentState(ApartmentState.STA);
                t.Name = "FloorplanDownloadThread";
                t.Start();
            }
            else
                throw new Exception("FloorplanManager not set");
        }

        void selectionevents_ApplicationModeChanged(ApplicationMode mode)
        {
            // Uses whichever manager the last configuration change resolved.
            FloorPlanManager.ReadOnly = (mode != ApplicationMode.Configuration);
        }

        public bool RemoteAssociated(Remote remote, IModelObject actuatororgroup, bool justMerge)
        {
            // There is already a remote presenter 
            // We need to use that one to avoid spawning
            // 2 presenters that will generate double updates
            // and double dialogs to the user.
                        
            // This is a bit hacky - we can do remote configuration from within Actuator presenter and from within the Floorplan presenter
            // (and the remote list presenter). Ideally these should be centralized in a RemotePresenter, which was not
            // in existence when the Actuator presenter was written

            RemotesConfigPresenter remotesPrez = App.MainPresenter.RemotesPresenter;
            // Returns the remotes presenter's answer after that presenter's window has been shown
            // for the remote.
            bool result = remotesPrez.RemoteAssociated(remote, actuatororgroup, justMerge);
            remotesPrez.Show(App.MainPresenter.View, remote);

            return result;
        }
    }
}
