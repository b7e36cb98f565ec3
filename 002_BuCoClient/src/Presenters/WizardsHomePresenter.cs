/*
 * The home screen's presenter routes the view's navigation events either to the main presenter or
 * to presenters resolved from the container. It also mirrors the configuration's state into the
 * view's warning flags. On each configuration change it unhooks the anomaly handler from the
 * previous configuration, which it finds through View.Configuration, then hooks the new one and
 * recomputes the flags. Anomaly changes recompute IsErrors and post the value to the view through
 * BeginDispatch. Closing the view disposes the presenter, which removes every subscription and
 * clears Configuration and View.
 */
using System;
using System.Linq;
using BuCoClient.Presenters;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Unity;
using System.Collections.Specialized;
namespace BuCoClient.Presenters
{
    public class WizardsHomePresenter : PresenterBase<IWizardsHomeView>
    {
        public WizardsHomePresenter(IWizardsHomeView view)
            : base(view)
        {
            // Each handler added here is removed again in Dispose, so a new event needs lines in
            // both places.
            View.EditProjectClick += new GoToAction(View_EditProjectClick);
            View.LoadProjectClick += new GoToAction(View_LoadProjectClick);
            View.MakeProjectClick += new GoToAction(View_MakeProjectClick);
            View.ShowConnectClick += new GoToAction(View_ShowConnectClick);
            View.ShowSystemLogs += new GoToAction(View_ShowSystemLogs);
            View.ShowSensorLogs += new GoToAction(View_ShowSensorLogs);
            View.ShowManageRemotes += new GoToAction(View_ShowManageRemotes);
            View.ShowReplaceRemote += new GoToAction(View_ShowReplaceRemote);
            View.ShowAddRemote += new GoToAction(View_ShowAddRemote);
            View.ShowAddSensor += new GoToAction(View_ShowAddSensor);
            View.ShowManageSensors += new GoToAction(View_ShowManageSensors);
            View.Closed += new EventHandler(View_Closed);
        }
        public override void OnConfigurationChanged(Configuration conf)
        {
            // Must run before View.Configuration is reassigned, because it locates the old anomaly
            // collection through View.Configuration.
            UnsubscribeAnomalies();
            base.OnConfigurationChanged(conf);
            // View.Configuration holds the current configuration, and UnsubscribeAnomalies uses it
            // at the next change or on dispose.
            View.Configuration = this.Configuration;

            UpdateViewConfigStatus();
            
            if (conf!=null && conf.Controller.Monitor != null)
            {
                // Only collections that raise change notifications are hooked; for any other
                // collection, IsErrors keeps whatever UpdateViewConfigStatus left.
                var collection = conf.Controller.Monitor.Anomalies as INotifyCollectionChanged;
                if (collection != null)
                {
                    collection.CollectionChanged += new NotifyCollectionChangedEventHandler(Anomalies_CollectionChanged);
                    // A direct call computes the initial IsErrors value; the handler ignores its
                    // sender and arguments.
                    Anomalies_CollectionChanged(null, null);
                }

            }
        }

        private void UnsubscribeAnomalies()
        {
            if (View.Configuration != null && View.Configuration.Controller.Monitor != null)
            {
                var collection = View.Configuration.Controller.Monitor.Anomalies as INotifyCollectionChanged;
                if (collection != null)
                {
                    // Removing with a new delegate instance works because delegates compare equal
                    // by their target and method.
                    collection.CollectionChanged -= new NotifyCollectionChangedEventHandler(Anomalies_CollectionChanged);
                }
            }
        }

        private void Anomalies_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.Configuration != null && this.View != null && this.View.Configuration != null && this.View.Configuration.Controller.Monitor != null)
            {
                // Only an active Error-severity anomaly counts; for example, an inactive Error
                // plus an active warning gives false. The value is computed on the raising thread,
                // and only the view assignment is posted to the view's dispatcher.
                bool IsError = Configuration.Controller.Monitor.Anomalies.Any(a => a.Severity == AnomalySeverity.Error && a.IsStillActive); ;                
                ((WindowBase)View).BeginDispatch(() =>
                {
                    View.IsErrors = IsError;
                });
            }
        }

        void View_ShowConnectClick(IWizardsHomeView view)
        {
            // Hides the home window around the connect call and then restores it; both visibility
            // changes are posted, not run inline.
            MinimizeView();
            App.MainPresenter.ShowConnect(true);
            NormalizeView();
        }

        void View_MakeProjectClick(IWizardsHomeView view)
        {
            // AskDeleteOldConfig is asked only when the configuration is not virgin, so a fresh
            // configuration skips the prompt.
            if (Configuration.Virgin || View.AskDeleteOldConfig())
            {
                MinimizeView();
                App.MainPresenter.MakeNewProject();
                App.MainPresenter.ShowVirginWizard();
                NormalizeView();
            }
        }

        void View_LoadProjectClick(IWizardsHomeView view)
        {
            App.MainPresenter.LoadProject();
        }

        void View_EditProjectClick(IWizardsHomeView view)
        {
            App.MainPresenter.EditProject();
        }

        void View_ShowSensorLogs(IWizardsHomeView view)
        {
            LogsPresenter presenter = App.Container.Resolve<LogsPresenter>();
            // The second argument is the only difference between the two log handlers: false here,
            // true for system logs.
            presenter.Show(View, false);
        }

        void View_ShowSystemLogs(IWizardsHomeView view)
        {
            LogsPresenter presenter = App.Container.Resolve<LogsPresenter>();
            presenter.Show(View, true);
        }


        void View_ShowManageRemotes(IWizardsHomeView view)
        {
            RemotesConfigPresenter presenter = App.MainPresenter.RemotesPresenter;
            presenter.ShowDialog(View);
        }

        void View_ShowManageSensors(IWizardsHomeView view)
        {
            SensorsPresenter presenter = App.Container.Resolve<SensorsPresenter>();
            presenter.ShowDialog(View);
        }

        void View_ShowAddSensor(IWizardsHomeView view)
        {
            // Adding a sensor takes the same path as editing the project.
            App.MainPresenter.EditProject();
        }

        void View_ShowAddRemote(IWizardsHomeView view)
        {
            // Needs admin level; if the elevation is refused, nothing else happens.
            if (!App.MainPresenter.ElevateUserLevel(UserLevel.Admin))
                return;
            
            BuCoClient.Presenters.Wizard.RemoteWizardPresenter presenter = App.Container.Resolve<BuCoClient.Presenters.Wizard.RemoteWizardPresenter>();
            // A null result means no remote was created; only a returned remote is added to the
            // configuration and opened in the remotes presenter.
            Remote theNewRemote = presenter.ShowDialog(View);
            if (theNewRemote != null)
            {
                Configuration.BuCo.Remotes.Add(theNewRemote);
                RemotesConfigPresenter remotesPresenter = App.MainPresenter.RemotesPresenter;
                remotesPresenter.Show(view, theNewRemote);
            }
        }

        void View_ShowReplaceRemote(IWizardsHomeView view)
        {
            if (!App.MainPresenter.ElevateUserLevel(UserLevel.Admin))
                return;

            BuCoClient.Presenters.Wizard.ReplaceWizardPresenter presenter = App.Container.Resolve<BuCoClient.Presenters.Wizard.ReplaceWizardPresenter>();
            presenter.ShowDialogReplaceRemote(View, null);
        }

        void View_Closed(object sender, EventArgs e)
        {
            // Unhooks itself before Dispose, so the handler cannot run again on a disposed
            // presenter.
            View.Closed -= new EventHandler(View_Closed);
            Dispose();
        }

        public void ShowDialog(BuCoClient.Views.Interfaces.IView owner)
        {
            View.Show(owner);
        }

        public void MinimizeView()
        {
            ((WindowBase)View).BeginDispatch(() => 
            {
                View.Visible = false;
            });
        }

        public void NormalizeView()
        {
            // View is null after Dispose, so a late restore is skipped.
            if (View != null)
            {
                ((WindowBase)View).BeginDispatch(() =>
                {
                    View.Visible = true;
                    View.NormalizeView();
                });
            }
        }

        private void UpdateViewConfigStatus()
        {
            // Without a configuration only the not-connected flag is raised; every other flag is
            // false.
            if (Configuration == null)
            {
                View.IsLocal = false;
                View.IsNotConnected = true;
                View.IsVirgin = false;
                View.IsServiceExpire = false;
                View.IsServiceAlreadyExpired = false;
                View.IsErrors = false;
                View.IsNoSensors = false;
                View.IsUnassignedMotors = false;
                View.IsNoGroups = false;
                View.IsUnassignedMotorsGroupBased = false;
                View.IsNoRemotes = false;
            }
            else
            {
                View.IsNotConnected = !Configuration.IsConnected;
                if (!View.IsNotConnected)
                {
                    View.IsLocal = Configuration.IsLocal;
                    View.IsVirgin = Configuration.Virgin;
                    View.IsServiceAlreadyExpired = Configuration.BuCo.License.ExpiredAny();
                    // The expiring-soon warning is suppressed once anything has expired; for
                    // example, expiry in 20 days sets only this flag, and a past expiry sets only
                    // IsServiceAlreadyExpired.
                    View.IsServiceExpire = Configuration.BuCo.License.ExpiresAnySoon(TimeSpan.FromDays(30)) && !Configuration.BuCo.License.ExpiredAny();
                    View.IsNoSensors = !Configuration.BuCo.Sensors.Any();
                    // Unassigned actuators count for facade-based configurations here, and for
                    // group-based ones two lines below.
                    View.IsUnassignedMotors = Configuration.Type == ConfigurationType.FacadeBased && Configuration.BuCo.UnassingedGroup.Actuators.Any();
                    View.IsNoGroups = Configuration.Type == ConfigurationType.GroupBased && !Configuration.BuCo.SecurityGroups.Any();
                    View.IsUnassignedMotorsGroupBased = Configuration.Type == ConfigurationType.GroupBased && (Configuration.BuCo.UnassingedGroup.Actuators.Any());
                    View.IsNoRemotes = !Configuration.BuCo.Remotes.Any();
                }
                else
                {
                    View.IsLocal = false;
                    View.IsNotConnected = true;
                    View.IsVirgin = false;
                    View.IsServiceExpire = false;
                    View.IsServiceAlreadyExpired = false;
                    View.IsErrors = false;
                    View.IsNoSensors = false;
                    View.IsUnassignedMotors = false;
                    View.IsNoGroups = false;
                    View.IsUnassignedMotorsGroupBased = false;
                    View.IsNoRemotes = false;
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs before View is nulled, because it reaches the collection through
            // View.Configuration.
            UnsubscribeAnomalies();
            View.EditProjectClick -= new GoToAction(View_EditProjectClick);
            View.LoadProjectClick -= new GoToAction(View_LoadProjectClick);
            View.MakeProjectClick -= new GoToAction(View_MakeProjectClick);
            View.ShowConnectClick -= new GoToAction(View_ShowConnectClick);
            View.ShowSystemLogs -= new GoToAction(View_ShowSystemLogs);
            View.ShowSensorLogs -= new GoToAction(View_ShowSensorLogs);
            View.ShowManageRemotes -= new GoToAction(View_ShowManageRemotes);
            View.ShowReplaceRemote -= new GoToAction(View_ShowReplaceRemote);
            View.ShowAddRemote -= new GoToAction(View_ShowAddRemote);
            View.ShowAddSensor -= new GoToAction(View_ShowAddSensor);
            View.ShowManageSensors -= new GoToAction(View_ShowManageSensors);
            this.Configuration = null;
            this.View = null;
        }
    }
}
