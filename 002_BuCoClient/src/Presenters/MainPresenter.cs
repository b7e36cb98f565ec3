/*
 * Drives the main window. It holds the current controller and the Configuration being edited
 * against it, routes view events to dialogs and wizards, and keeps the tab list of main views in
 * step with that configuration. SetController is the hub: it moves the monitor event subscriptions
 * to the new controller, rebuilds the configuration through ReloadConfig and SetConfiguration, and
 * starts the crash-dump and firmware update checks. Edits reach the controller through
 * UploadConfiguration, which stages them in the temporary database and then commits them.
 * SetApplicationMode switches between Operation and Configuration mode, guarding unsaved edits,
 * claiming the controller's config mode and starting or stopping auto-save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using AnimeoGUIControls;
using BuCoClient.AnimeoServiceReference;
using BuCoClient.Data;
using BuCoClient.Presenters.Wizard;
using BuCoClient.Properties;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;
using Format;
using Format.Tokenizers;
using Ionic.Zip;
using log4net;
using Unity;
using Microsoft.Win32;
using Sydera.Milania.FloorPlans;
using FileInfo = ZalnoTo.DomainModel.FileInfo;
using BuCo = ZalnoTo.DomainModel.BuCo;

namespace BuCoClient.Presenters
{
    /// <summary>
    /// Presents IMainView. The Configuration used throughout is replaced by SetConfiguration and
    /// PreLayoutFacade. The application mode and user level are kept in the static SelectionEvents,
    /// so other presenters see the same values.
    /// </summary>
    public class MainPresenter : PresenterBase<IMainView>
    {
        public const string COMMISSIONING = "Commissioning";
        public const string BEFORE_COMMISSIONING = "BeforeCommissioning";
        /// <summary>
        /// UPLOADBACKUP and AUTOSAVE are used as copy names for SaveLocalCopy, which combines them
        /// with the building name through App.GetBuCoBackupPath. LoadLocalCopy takes the same kind
        /// of name to read a copy back.
        /// </summary>
        public const string UPLOADBACKUP = "UploadBackup";
        public const string AUTOSAVE = "AutoSave";

        /// <summary>
        /// Signature that this client wrote into Controller.ConfigModeString when it claimed config
        /// mode. Comparing the controller's string with this one is how the code tells its own
        /// config-mode session from another client's.
        /// </summary>
        private string lastConfigModeString;
        private static readonly ILog log = LogManager.GetLogger(typeof(MainPresenter));

        #region Properties
        public IBuCoController Controller { get; private set; }
        public StatusSidePresenter StatusView { get; private set; }
        public FacadeConfigSidePresenter FacadeConfigSide { get; private set; }

        /// <summary>
        /// Gets the BuCoClient's root tab items
        /// </summary>
        public ObservableCollection<MainViewContainer> MainViews { get; private set; }

        private FacadesPresenter FacadesView { get; set; }
        private FacadeConfigPresenter FacadesConfigView { get; set; }

        private FunctionsPresenter functionsPresenter;
        private MotorsPresenter motorsPresenter;
        private RemotesConfigPresenter remotesPresenter;
        private PeriodsPresenter periodsPresenter;
        private PositionGenericCreatePresenter positionsPresenter;
        private HardwarePresenter hardwarePresenter;


        public Version BuCoPackageVersion { get; private set; }
        public String BuCoQualityLevel { get; private set; }
        public string BuCoPlatform { get; private set; }

        /// <summary>
        /// Each access builds a fresh AnimeoServiceClient and attaches the client certificate
        /// loaded from an application resource stream. Callers therefore use the returned instance
        /// directly rather than keeping it, although it is also stored in the service field.
        /// </summary>
        public AnimeoServiceClient Service
        {
            get
            {
                service = new AnimeoServiceClient();

                var u = new Uri("/animeoserviceclient.pfx", UriKind.Relative);
                var srd = Application.GetResourceStream(u);
                var buf = new byte[srd.Stream.Length];
                srd.Stream.Read(buf, 0, buf.Length);

                service.ClientCredentials.ClientCertificate.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(buf);
                return service;
            }
        }

        /// <summary>
        /// The cache handler is created once in the constructor and receives every configuration
        /// passed to SetConfiguration.
        /// </summary>
        public BuCoCacheHandler Cache
        {
            get { return cache; }
        }

        /// <summary>
        /// Resolved from the container on first use. SetController(null) clears the field, so the
        /// next access after a disconnect resolves the manager again.
        /// </summary>
        public FloorPlanManager FloorPlanManager
        {
            get
            {
                if (floorPlanManager == null)
                    floorPlanManager = App.Container.Resolve<FloorPlanManager>();
                return floorPlanManager;
            }
        }
        #endregion

        #region Presenters

        private WizardsHomePresenter homeWizardPresenter;

        #endregion
        /// <summary>
        /// These three flags report true only while the matching presenter exists and its view is
        /// visible. They do not create the presenter.
        /// </summary>
        public bool IsFunctionsViewOpen { get { return functionsPresenter != null && functionsPresenter.View.Visible; } }
        public bool IsMotorsViewOpen { get { return motorsPresenter != null && motorsPresenter.View.Visible; } }
        public bool IsRemotesViewOpen { get { return remotesPresenter != null && remotesPresenter.View.Visible; } }
        /// <summary>
        /// Lazily creates the remotes presenter with a new RemotesConfigView. ShowRemoteHome and
        /// View_ItemProperties go through this getter, so the same instance is reused until it is
        /// replaced through the setter.
        /// </summary>
        public RemotesConfigPresenter RemotesPresenter
        {
            get
            {
                if (remotesPresenter == null) remotesPresenter = new RemotesConfigPresenter(new RemotesConfigView());
                return remotesPresenter;
            }
            set
            {
                remotesPresenter = value;
            }
        }
        /// <summary>
        /// Lazy in the same way as RemotesPresenter. ShowFunctionsHome checks the field first so
        /// that a hidden view is toggled rather than recreated.
        /// </summary>
        public FunctionsPresenter FunctionsPresenter
        {
            get
            {
                if (functionsPresenter == null) functionsPresenter = new FunctionsPresenter(new FunctionsView());

                return functionsPresenter;
            }
            set
            {
                functionsPresenter = value;
            }
        }

        #region Fields
        BuCoCacheHandler cache;
        AnimeoServiceClient service;
        FloorPlanManager floorPlanManager;

        /// <summary>
        /// Holds the running update-check thread. BuCoUpdateCheck starts a new check only while
        /// this is null, and the thread clears it again when it finishes.
        /// </summary>
        private Thread buCoUpdateCheckThread;
        /// <summary>
        /// The single connection-lost InfoBox. It is created on the first lost connection,
        /// refocused on further losses, and reset to null by its Closed handler.
        /// </summary>
        private AnimeoGUIControls.InfoBox connectionLostBox;
        /// <summary>
        /// Serialises configuration clears, uploads, local-copy loads and the queuing of
        /// commit-number prompts. C# lock is re-entrant, so LoadLocalCopy can call
        /// UploadConfiguration while already holding it.
        /// </summary>
        private object configurationUploadMutex = new object();
        /// <summary>
        /// Serialises the background reports of hardware info to the service, so two reports for
        /// different configurations cannot run at the same time.
        /// </summary>
        private object bucoHWInfoUpdateMutex = new object();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the MainPresenter class.
        /// </summary>
        /// <param name="view">The MainView that the presenter presents.</param>
        public MainPresenter(IMainView view)
            : base(view)
        {
            cache = new BuCoCacheHandler();
            MainViews = new ObservableCollection<MainViewContainer>();

            // The view binds to the same ObservableCollection that ShowFacades, ShowZones and
            // ShowFloorplans change, so adding or removing containers adds or removes tabs.
            View.MainViewCollection = MainViews;

            View.Closing += View_Closing;
            View.Closed += View_Closed;
            View.OpenWizardsHome += View_OpenWizardsHome;
            View.OpenRemoteView += View_OpenRemoteView;
            View.AboutClick += View_AboutClick;
            View.SaveConfigurationClick += View_SaveConfigurationClick;
            View.LoadConfigurationClick += View_LoadConfigurationClick;
            View.MakeConfigurationClick += View_MakeConfigurationClick;
            View.ExtendConfigurationClick += View_ExtendConfigurationClick;
            View.OpenLogsView += View_OpenLogsView;
            View.OpenMotorsView += new MainViewAction(View_OpenMotorsView);
            View.OpenConToBuco += new MainViewAction(View_OpenConToBuco);
            View.OpenAddRemoteWiz += new MainViewAction(view_OpenAddRemoteWiz);
            View.OpenAddSysSensorWiz += new MainViewAction(View_OpenAddSysSensorWiz);
            View.OpenFunctionsView += new MainViewAction(View_OpenFunctionsView); ;
            View.UpLoadConfiguration += new MainViewAction(View_UpLoadConfiguration);
            View.RevertRunningConfig += new MainViewAction(View_RevertRunningConfig);

            View.SetApplicationMode += View_SetApplicationMode;

            View.OpenReplaceWizard += View_OpenReplaceWizard;
            View.OpenReplaceActuatorWizard += View_OpenReplaceActuatorWizard;
            View.OpenReplaceRemoteWizard += View_OpenReplaceRemoteWizard;
            View.OpenReplaceSubCoWizard += View_OpenReplaceSubCoWizard;
            View.OpenReplaceBuCoWizard += View_OpenReplaceBuCoWizard;

            View.OpenHardwareView += View_OpenHardwareView;
            View.RecoverConfiguration += View_RecoverConfiguration;
            View.OpenCoordinatesView += View_OpenCoordinatsView;
            View.ItemProperties += View_ItemProperties;
            View.ShowBuCoUpdates += View_ShowBuCoUpdates;
            View.DisconnectBuco += View_DisconnectBuco;
            // Installs an empty configuration through SetConfiguration before any controller
            // exists, so the view, cache and selection listeners have a configuration from the
            // start.
            SetConfiguration(new Configuration(null, null));

        }

        void View_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled when ModifiedConfigurationAction returns false, that is when
            // the user cancels the save prompt or the upload they chose fails.
            e.Cancel = !ModifiedConfigurationAction(true);
        }

        void View_Closed(object sender, EventArgs e)
        {
            // The controller is disposed and cleared before the application shuts down, so its
            // monitor does not keep running during shutdown.
            if (Controller != null)
            {
                Controller.Dispose();
                Controller = null;
            }
            App.Current.Shutdown();
        }

        void View_OpenWizardsHome(IMainView sender)
        {
            ShowWizardsHome();
        }

        void View_OpenAddSysSensorWiz(IMainView sender)
        {
            ShowAddSysSensorWiz();
        }

        void View_OpenFunctionsView(IMainView sender)
        {
            ShowFunctionsHome();
        }

        void View_OpenRemoteView(IMainView sender)
        {
            ShowRemoteHome();
        }
        void view_OpenAddRemoteWiz(IMainView sender)
        {
            ShowRemoteWiz();
        }

        void View_OpenLogsView(IMainView sender)
        {
            ShowLogsHome();
        }

        void View_OpenMotorsView(IMainView sender)
        {
            ShowMotorsHome();
        }

        void View_OpenConToBuco(IMainView sender)
        {
            ShowConnect(true);
        }

        void View_DisconnectBuco(IMainView sender)
        {
            Disconnect();
        }

        void View_AboutClick(IMainView sender)
        {
            ShowAbout();
        }
        void View_UpLoadConfiguration(IMainView sender)
        {
            // A local (file-based) controller cannot be uploaded to directly. The save prompt is
            // forced with fromLocalUpload so that the user can choose to connect and upload. A
            // live controller is uploaded to with a commit-number check and then reloaded.
            if(Controller.Local)
            {
                ModifiedConfigurationAction(false, true);
            }
            else
            {
                UploadConfiguration(View, Configuration, true, true, true);
            }
        }
        void View_RevertRunningConfig(IMainView sender)
        {
            ReloadConfig();
        }
        void View_OpenCoordinatsView(IMainView sender)
        {
            // The dialog edits local copies passed by ref. The configuration is written back only
            // when ShowDialog returns true, so a cancelled dialog leaves location, time zone and
            // coordinates unchanged.
            CoordinatesPresenter coordinatesPresenter = App.Container.Resolve<CoordinatesPresenter>();
            if (Configuration != null && coordinatesPresenter != null)
            {
                string location = Configuration.Location;
                string timezone = Configuration.TimeZone;
                float longitude = Configuration.Longitude;
                float latitude = Configuration.Latitude;

                if (coordinatesPresenter.ShowDialog(sender, ref location, ref longitude, ref latitude, ref timezone))
                {
                    Configuration.Location = location;
                    Configuration.TimeZone = timezone;
                    Configuration.Longitude = longitude;
                    Configuration.Latitude = latitude;
                }
            }
        }

        void View_ShowBuCoUpdates(IMainView sender)
        {
            UpdatePresenter presenter = App.Container.Resolve<UpdatePresenter>();
            presenter.ShowDialog(View);
        }

        void View_SaveConfigurationClick(IMainView sender)
        {
            // A null path means the user dismissed the save dialog, and nothing is saved.
            string path = View.GetSavePath();
            if (path == null)
                return;

            ProgressIndicator.Show();
            // Without a BuCo there is nothing to save. The progress indicator shown just above
            // must be hidden before returning.
            if (Configuration.BuCo == null)
            {
                View.DisplayError(ClientErrorType.ErrorSaveConfigNotValid, "");
                ProgressIndicator.Hide();
                return;
            }

            try
            {
                // Floor plans are saved through the manager first, with the true flag, and then
                // the whole BuCo is written to the chosen file. Parser errors and all other
                // failures are reported under different error types.
                FloorPlanManager.Save(Configuration.BuCo.Floorplans, true);
                BuCo.SaveConfig(Configuration.BuCo, path);
            }
            catch (FormatParserException ex)
            {
                View.DisplayError(ClientErrorType.ErrorSaveConfigFormat, ex.Message);
            }
            catch (Exception ex)
            {

                View.DisplayError(ClientErrorType.ErrorSaveConfigIO, ex.Message);
            }
            ProgressIndicator.Hide();
        }

        void View_LoadConfigurationClick(IMainView sender)
        {
            LoadProject();
        }

        void View_MakeConfigurationClick(IMainView sender)
        {
            // The virgin wizard opens only if MakeNewProject succeeded, which requires that
            // Disconnect was allowed to leave Configuration mode.
            if (MakeNewProject())
            {
                ShowVirginWizard();
            }
        }

        void View_ExtendConfigurationClick(IMainView sender)
        {
            EditProject();
        }

        bool View_SetApplicationMode(IMainView sender, ApplicationMode mode)
        {
            return SetApplicationMode(mode);
        }
        #endregion

        #region Controller Event

        /// <summary>
        /// Warns only while this client is in Configuration mode and the controller reports a
        /// config-mode signature that is neither null nor the one this client wrote. This means
        /// another client has claimed config mode.
        /// </summary>
        private void Monitor_ConfigModeStringChanged(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            if (SelectionEvents.ApplicationMode == ApplicationMode.Configuration)
            {
                string currentCM = Controller.ConfigModeString;
                if (Controller.ConfigMode && currentCM != null && currentCM != lastConfigModeString)
                {
                    View.Dispatch(() =>
                    {
                        View.WarnOtherClientTakenConfigMode(currentCM);
                    });
                }
            }
        }

        private void Monitor_CommitNumberChanged(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            // The check is queued to the UI thread under the upload lock. It is skipped while a
            // replace or extend wizard is active, because those change the commit number
            // themselves. Otherwise the user may drop local edits and reload the controller's
            // running config.
            lock (configurationUploadMutex)
            {
                View.BeginDispatch(() =>
                {
                    if (Configuration.BuCo.CommitNumber != controller.CommitNumber && !isExtendWizardActive && Controller != null)
                        if (View.BuCoCommitNumberChangedReload())
                        {
                            Controller.InvalidateRunningConfig();
                            ReloadConfig();
                        }
                });
            }
        }

        private void Monitor_MaintenaceModeUpdated(IBuCoStateMonitor monitor, IBuCoController controller, bool mode, BuCoMaintenanceExitAction exitAction, String Message)
        {
            // Only a Sydera user is offered to force the other client's maintenance mode off,
            // and never while this client is upgrading firmware.
            if (mode && !SelectionEvents.FirmwareUpgradeInProgress && SelectionEvents.UserLevel == UserLevel.Sydera)
            {
                View.Dispatch(() =>
                {
                    if (View.WarnOtherClientMaintMode(Message))
                    {
                        // Forcing the other client out sets maintenance mode and then clears it,
                        // both with OpUnlocked. The controller is reconnected afterwards whether
                        // or not the user chose to force it.
                        controller.SetMaintenanceMode(true, BuCoMaintenanceExitAction.OpUnlocked, "Forced maint mode exit");
                        controller.SetMaintenanceMode(false, BuCoMaintenanceExitAction.OpUnlocked, "");
                    }

                    ReconnectController(controller);
                });
            }
        }

        private void Monitor_MajorAlarmInputStateChanged(IBuCoStateMonitor monitor, IBuCoController controller, bool isActive)
        {
            // Alarm and error state from the monitor are mirrored directly onto the view's
            // indicators.
            View.IsMajorAlarmActive = isActive;
        }

        private void Monitor_MajorErrorStateChanged(IBuCoStateMonitor monitor, IBuCoController controller, bool isActive)
        {
            View.HasError = isActive;
        }

        #endregion

        void View_OpenReplaceWizard(IMainView sender)
        {
            // The wait cursor covers only the container resolve of the wizard presenter. It is
            // reset before the modal dialog opens.
            View.WaitCursor = true;
            var presenter = App.Container.Resolve<ReplaceWizardPresenter>();
            View.WaitCursor = false;
            presenter.ShowDialog(View);
        }

        void View_OpenReplaceBuCoWizard(IMainView sender)
        {
            View.WaitCursor = true;
            var presenter = App.Container.Resolve<ReplaceWizardPresenter>();
            View.WaitCursor = false;
            presenter.ShowDialogReplaceBuCo(View);
        }

        void View_OpenReplaceSubCoWizard(IMainView sender)
        {
            View.WaitCursor = true;
            var presenter = App.Container.Resolve<ReplaceWizardPresenter>();
            View.WaitCursor = false;
            // Set around the modal SubCo replacement so that Monitor_CommitNumberChanged does not
            // offer a reload while the wizard changes the controller.
            isExtendWizardActive = true;
            presenter.ShowDialogReplaceSubCo(View);
            isExtendWizardActive = false;
        }

        void View_OpenReplaceRemoteWizard(IMainView sender)
        {
            View.WaitCursor = true;
            var presenter = App.Container.Resolve<ReplaceWizardPresenter>();
            View.WaitCursor = false;
            presenter.ShowDialogReplaceRemote(View, null);
        }

        void View_OpenReplaceActuatorWizard(IMainView sender)
        {
            ReplaceActuator(null, null);
        }

        /// <summary>
        /// True while an extend or replace wizard is open. Monitor_CommitNumberChanged reads it to
        /// suppress its reload prompt.
        /// </summary>
        private bool isExtendWizardActive = false;

        /// <summary>
        /// Opens a properties view by the runtime type of the clicked object: actuators go to a
        /// MotorsPresenter, remotes to RemotesPresenter, and groups to the functions UI. Any other
        /// type is ignored.
        /// </summary>
        void View_ItemProperties(object sender, Utilities.GenericEventArgs<IModelObject> e)
        {
            var actautor = e.Object as Actuator;
            if (actautor != null)
            {
                var presenter = App.Container.Resolve<MotorsPresenter>();
                presenter.Show(App.MainPresenter.View, actautor);
                return;
            }

            var remote = e.Object as Remote;
            if (remote != null)
            {
                RemotesPresenter.Show(App.MainPresenter.View, remote);
                return;
            }
            var group = e.Object as Group;
            if(group != null)
            {
                // SceneEnergySave groups get no dialog. In Operation mode the group is selected as
                // security zone in the functions view. In other modes the function settings dialog
                // opens for editing.
                if(group.Type != GroupType.SceneEnergySave)
                {
                    if (SelectionEvents.ApplicationMode == ApplicationMode.Operation)
                    {
                        this.FunctionsPresenter.View.SelectedSecurityZone = group;
                        this.FunctionsPresenter.View.Show(App.MainPresenter.View);
                    }
                    else
                    {
                        var presenter = App.Container.Resolve<FunctionSettingsPresenter>();
                        presenter.ShowEditFunctionsDialog(App.MainPresenter.View, group);
                    }
                }
            }

            return;
        }

        void View_OpenHardwareView(object sender, IModelObject selectedObject)
        {
            ShowHardwareView(null, selectedObject);
        }

        void View_RecoverConfiguration(IMainView sender)
        {
            LoadProject(true);
        }

        private void Monitor_ControllerConnectionStatusChanged(IBuCoStateMonitor monitor, IBuCoController controller, bool isConnected)
        {
            // Runs on the UI thread because the monitor raises this event from its own thread.
            // Online means connected to a non-local controller.
            View.Dispatch(() =>
            {
                View.IsOnline = isConnected && !controller.Local;
                if (!isConnected)
                {
                    App.Container.Resolve<VirginPresenter>().StatusMessage = Properties.Resources.strConnecting;
                    // Only one lost-connection box exists at a time. Repeated losses refocus the
                    // existing box. Reconnecting closes it, and its Closed handler then clears the
                    // field.
                    if (connectionLostBox == null)
                    {
                        connectionLostBox = new AnimeoGUIControls.InfoBox();
                        connectionLostBox.Text = Properties.Resources.strLostConnection;
                        connectionLostBox.Title = Properties.Resources.strLostConnectionTitle;
                        connectionLostBox.Closed += new EventHandler(connectionLostBox_Closed);
                        connectionLostBox.Owner = (MainView)View;
                        connectionLostBox.Show();
                    }
                    connectionLostBox.Focus();
                }
                else
                {
                    App.Container.Resolve<VirginPresenter>().Show();

                    if(connectionLostBox != null)
                    {
                        connectionLostBox.Close();
                    }
                }
            });
        }

        void connectionLostBox_Closed(object sender, EventArgs e)
        {
            // Unhooking and clearing the field lets the next lost connection create a fresh box
            // instead of focusing a closed window.
            connectionLostBox.Closed -= connectionLostBox_Closed;
            connectionLostBox = null;

        }

        #region Methods

        /// <summary>
        /// Starts a background loop that saves floor plans and an AUTOSAVE copy every
        /// AutoSaveInterval minutes. A setting of 0 or less disables auto-save. For example, an
        /// interval of 5 gives WaitOne a timeout of 5*60*1000 = 300000 ms.
        /// </summary>
        private void StartAutoSave()
        {
            if(Settings.Default.AutoSaveInterval > 0)
            {
                // The event is reset so that the new thread's WaitOne times out and saves, instead
                // of returning at once from an earlier StopAutoSave.
                AutoSaveEnabled.Reset();

                AutoSaveThread = new Thread(new ThreadStart(() =>
                    {
                        // WaitOne returns false on timeout, which triggers a save. It returns true
                        // once StopAutoSave sets the event, which ends the loop and the thread.
                        // Save failures are only logged, so the loop keeps running.
                        while (!AutoSaveEnabled.WaitOne(Settings.Default.AutoSaveInterval*60*1000))
                        {
                            try
                            {
                                FloorPlanManager.Save(Configuration.BuCo.Floorplans);
                                SaveLocalCopy(Configuration, AUTOSAVE);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Auto save failed", ex);
                            }
                        }
                    }));

                AutoSaveThread.IsBackground = true;
                AutoSaveThread.Start();
            }
        }

        private void StopAutoSave()
        {
            // Signals the auto-save loop to exit at its next wait. A save that is already in
            // progress finishes first.
            AutoSaveEnabled.Set();
        }

        public void Show()
        {
            View.Visible = true;
            // Registers a MockedBuCoController as the container's IBuCoController before any real
            // connection is made.
            App.Container.RegisterInstance<IBuCoController>(new MockedBuCoController());

            if (Settings.Default.ShowWizardsHome)
            {
                ShowWizardsHome();
            }

            if (Settings.Default.AutoConnect)
            {
                ShowConnect(false);
            }

            // The client update check runs on a background thread so the window appears without
            // waiting for the service. Any failure is only logged.
            new Thread(new ThreadStart(() =>
            {
                try
                {
                    VersionInfo newVersion;
                    if (CheckForClientUpdates(out newVersion))
                    {
                        bool update = false;
                        String url = Service.GetBuCoClientDowloadURL(newVersion);
                        if (!String.IsNullOrEmpty(url))
                        {
                            // The prompt runs on the UI thread. Its answer is written to the
                            // captured update variable and read after Dispatch returns, and the
                            // download URL is then opened with the shell.
                            View.Dispatch(() =>
                            {
                                update = View.AlertNewClientVersion(newVersion);
                            });

                            if (update)
                                System.Diagnostics.Process.Start(url);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WarnFormat("Failed to check for client update!", ex.Message);
                }
            })) { IsBackground = true }.Start();
        }

        public void ShowAbout()
        {
            View.WaitCursor = true;
            // The using block disposes the about presenter once its modal dialog closes.
            using (AboutSplashPresenter presenter = new AboutSplashPresenter(new AboutSplashView()))
            {
                View.WaitCursor = false;
                presenter.View.ShowDialog(View);
            }
        }

        /// <summary>
        /// Puts the facades tab first, replacing a facade configuration tab if one is present. The
        /// status side view is the read-only side panel. The presenters are resolved once and then
        /// kept in properties.
        /// </summary>
        public void ShowFacades()
        {
            if (StatusView == null)
                StatusView = App.Container.Resolve<StatusSidePresenter>();

            if (FacadeConfigSide == null)
                FacadeConfigSide = App.Container.Resolve<FacadeConfigSidePresenter>();

            if (FacadesView == null)
                FacadesView = App.Container.Resolve<FacadesPresenter>();

            MainViewContainer mainViewContainer = new MainViewContainer(FacadesView.View, FacadeConfigSide.View);
            mainViewContainer.ReadOnlySideView = StatusView.View;

            MainViewContainer tmp = MainViews.FirstOrDefault(a => a.Content.Equals(FacadesConfigView.View));
            if (tmp != null)
                MainViews.Remove(tmp);

            // Index 0 makes the facades tab the first tab, ahead of the zones and floor-plan tabs
            // added later by LoadViews.
            MainViews.Insert(0, mainViewContainer);

            if (View.ActiveMainView != FacadesView.View)
                View.ActiveMainView = FacadesView.View;
        }

        public void LoadViews()
        {
            // Rebuilds every tab on the UI thread. The facades tab exists only for facade-based
            // configurations. Zones and floor plans are added after it, and each of those methods
            // skips a tab whose header is already present.
            View.BeginDispatch(() =>
            {
                this.MainViews.Clear();
                if (Configuration.Type == ConfigurationType.FacadeBased)
                    ShowFacades();
                ShowZones();
                ShowFloorplans();
            });
        }

        /// <summary>
        /// The inverse of ShowFacades: it expands the facade in the side panel and swaps the
        /// facades tab at index 0 for the facade configuration tab. The swap happens only when that
        /// tab is not already active, so reopening it keeps the current facade.
        /// </summary>
        public void ConfigureFacade(Facade facade)
        {
            if (FacadeConfigSide == null)
                FacadeConfigSide = App.Container.Resolve<FacadeConfigSidePresenter>();
            FacadeConfigSide.View.ExpandFacade(facade);

            if (FacadesConfigView == null)
                FacadesConfigView = App.Container.Resolve<FacadeConfigPresenter>();

            if (View.ActiveMainView != FacadesConfigView.View)
            {
                FacadesConfigView.Facade = facade;
                MainViewContainer tmp = MainViews.FirstOrDefault(a => a.Content == FacadesView.View);
                if (tmp != null)
                    MainViews.Remove(tmp);

                // This reads StatusView.View, so StatusView has to have been set already by
                // ShowFacades, ShowZones or ShowFloorplans.
                MainViews.Insert(0, new MainViewContainer(FacadesConfigView.View, FacadeConfigSide.View) { ReadOnlySideView = StatusView.View });
                View.ActiveMainView = FacadesConfigView.View;
            }
        }

        public void ShowFloorplans()
        {
            if (StatusView == null)
                StatusView = App.Container.Resolve<StatusSidePresenter>();

            // The floor-plan tab is added only when a controller is present and its running
            // config's license has a valid "Floorplans" service license.
            if (Controller != null && Controller.RunningConfig.License.IsServiceLicenseValid("Floorplans"))
            {
                FloorPlanPresenter floorplanPresenter = App.Container.Resolve<FloorPlanPresenter>();

                FloorplanConfigSidePresenter FloorplanConfigSide = App.Container.Resolve<FloorplanConfigSidePresenter>();
                if (View.ActiveMainView != floorplanPresenter.View)
                {
                    // Registering the resolved presenters as instances makes later container
                    // resolves return these same objects, so other code works with the presenter
                    // behind the visible tab.
                    App.Container.RegisterInstance<FloorPlanPresenter>(floorplanPresenter);
                    App.Container.RegisterInstance<FloorplanConfigSidePresenter>(FloorplanConfigSide);
                }

                if (!MainViews.Any(t => t.Header == floorplanPresenter.View.Header))
                    MainViews.Add(new MainViewContainer(floorplanPresenter.View, FloorplanConfigSide.View) { ReadOnlySideView = StatusView.View });
            }
        }

        public void ShowZones()
        {
            if (StatusView == null)
                StatusView = App.Container.Resolve<StatusSidePresenter>();

            if (FacadeConfigSide == null)
                FacadeConfigSide = App.Container.Resolve<FacadeConfigSidePresenter>();

            // Both zone tabs share the facade config side panel. They are added only when no
            // existing tab has the same header, so repeated LoadViews calls do not duplicate them.
            ZonesPresenter zonespresenter = App.Container.Resolve<ZonesPresenter>();
            if (!MainViews.Any(t => t.Header == zonespresenter.View.Header))
                MainViews.Add(new MainViewContainer(zonespresenter.View, FacadeConfigSide.View) { ReadOnlySideView = StatusView.View });

            ZonesListPresenter zoneslistpresenter = App.Container.Resolve<ZonesListPresenter>();
            if (!MainViews.Any(t => t.Header == zoneslistpresenter.View.Header))
                MainViews.Add(new MainViewContainer(zoneslistpresenter.View, FacadeConfigSide.View) { ReadOnlySideView = StatusView.View });
        }

        /// <summary>
        /// Resets the controller to virgin state inside the progress dialog and under the upload
        /// lock. With loadLocally and a successful reset, the controller is installed through
        /// SetController so that the empty state is loaded into the view.
        /// </summary>
        public bool ClearConfiguration(IView view, Configuration configuration, bool loadLocally)
        {
            lock (configurationUploadMutex)
            {
                bool success = false;

                ShowProgress(view != null ? view : View, new ThreadStart(() =>
                {
                    success = configuration.Controller.MakeVirgin(true);
                }));

                if (loadLocally)
                {
                    if (success)
                    {
                        SetController(configuration.Controller);
                    }
                }

                return success;
            }
        }

        /// <summary>
        /// Writes the configuration's BuCo to the backup path for its building name and copy name.
        /// Any exception is swallowed and reported only as a false result.
        /// </summary>
        public bool SaveLocalCopy(Configuration configuration, String copyName)
        {
            try
            {
                String filePath = App.GetBuCoBackupPath(configuration.BuildingName, copyName);
                log.InfoFormat("Saving configuration backup to: {0}", filePath);
                BuCo.SaveConfig(configuration.BuCo, filePath);
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Uploads a local copy to target, the main window's controller when none is given; only
        /// the main window's controller is loaded after the upload.
        /// </summary>
        public bool LoadLocalCopy(IView view, String buildingName, String copyName, bool checkCommitNumbers, bool ignoreLocalChanges, IBuCoController target = null)
        {
            // Reads a stored copy through a LocalController and uploads its running config to
            // target. The result is loaded into the UI only when the target is the main window's
            // controller. The result of the upload is not passed back to the caller.
            lock (configurationUploadMutex)
            {
                LocalController controller = new LocalController(App.GetBuCoBackupPath(buildingName, copyName));
                Configuration configuration = new Configuration(controller.RunningConfig, target ?? Controller);
                UploadConfiguration(view, configuration, checkCommitNumbers, ignoreLocalChanges, configuration.Controller == Controller);
            }
            return true;
        }

        public bool UploadConfiguration(IView view, Configuration configuration, bool checkCommitNumbers, bool ignoreLocalChanges, bool loadConfiguration, bool saveFloorPlans = true)
        {
            lock (configurationUploadMutex)
            {
                bool success = false;
                log.Info("Uploading configuration");
                // When checking is requested, a commit-number mismatch the user does not confirm
                // aborts the upload before anything is sent.
                if (checkCommitNumbers && !CheckCommitNumbersMatch(configuration.BuCo))
                    return false;

                // Uploading the configuration currently shown saves its floor plans first, and
                // that result decides whether floor plans are uploaded. A different configuration,
                // while in Configuration mode with differing local edits, needs the user's consent
                // to discard those edits unless ignoreLocalChanges is set.
                if (configuration == Configuration)
                    saveFloorPlans = FloorPlanManager.Save(Configuration.BuCo.Floorplans);
                else if (!ignoreLocalChanges && SelectionEvents.ApplicationMode == ApplicationMode.Configuration && !Configuration.ConfigurationsEqual(Configuration, configuration) && !View.AskThrowAwayLocalChanges())
                    return false;

                ShowProgress(view != null ? view : View, new ThreadStart(() =>
                {
                    // The unassigned group must contain a function named "Default". A clone of
                    // BuCo.DefaultFunction is added when it is missing. If there is no default
                    // function either, a backup copy is saved and the upload fails.
                    if (configuration.BuCo.UnassingedGroup.Functions.Any(f => f.Name == "Default") == false)
                    {
                        if (configuration.BuCo.DefaultFunction == null)
                        {
                            log.Fatal("Default functions missing!");
                            SaveLocalCopy(configuration, UPLOADBACKUP);
                            success = false;
                            return;
                        }
                        configuration.BuCo.UnassingedGroup.Functions.Add(configuration.BuCo.DefaultFunction.Clone());
                    }

                    // The UPLOADBACKUP copy is written on a separate thread while the upload runs,
                    // and only when the current controller is a BuCoController. The thread is
                    // joined before any reload, so the backup finishes first.
                    Thread backup = new Thread(new ThreadStart(() =>
                        {
                            if (Controller is BuCoController)
                            {
                                SaveLocalCopy(configuration, UPLOADBACKUP);
                            }
                        })) { Name = "backupConfigThread" };
                    backup.Start();

                    // Monitor threads are paused for the whole upload and resumed afterwards
                    // whether or not it succeeded.
                    if (configuration.Controller.Monitor != null)
                        configuration.Controller.Monitor.PauseThreads();

                    // This is a three-step protocol: upload the BuCo to the Temporary database,
                    // upload floor plans when requested, then commit the temporary database. A
                    // failure at any step leaves success false and the commit number unchanged.
                    if (configuration.Controller.UploadConfig(configuration.BuCo, ConfigDatabase.Temporary, true, true))
                    {
                        if (!saveFloorPlans || configuration.Controller.UploadFloorplans(configuration.BuCo))
                        {
                            if (configuration.Controller.CommitConfig(ConfigDatabase.Temporary, saveFloorPlans))
                            {
                                // After a successful commit the local commit number is advanced by
                                // one. LoadProject relies on this when it lowers the number before
                                // uploading.
                                configuration.BuCo.CommitNumber += 1;
                                success = true;
                            }
                        }
                    }

                    if (configuration.Controller.Monitor != null)
                        configuration.Controller.Monitor.ResumeThreads();

                    backup.Join();
                    // Reloading runs later on the UI thread through SetController, so monitor
                    // events are reattached to the controller that was uploaded to.
                    if (loadConfiguration)
                    {
                        if (success)
                            View.BeginDispatch(() => { SetController(configuration.Controller); });
                    }
                }));
                // success is read after ShowProgress returns. A failure shows the upload-failed
                // message, and a success starts the background report of hardware info to the
                // service.
                if (!success)
                {
                    this.View.ShowUploadFailed();
                    return false;
                }
                else
                {
                    UpdateBuCoHardwareInfo(configuration);
                }
                return success;
            }
        }

        /// <summary>
        /// Reports the hardware inventory to the web service on a background thread. The mutex
        /// queues concurrent reports, and failures are only logged.
        /// </summary>
        public void UpdateBuCoHardwareInfo(Configuration configuration)
        {
            // Update the service with the new BuCo HW info
            new Thread(new ThreadStart(() =>
            {
                lock (bucoHWInfoUpdateMutex)
                {
                    BuCoInfo info = null;
                    {
                        try
                        {
                            info = CreateBuCoInfoFromConfiguration(configuration);
                            Service.UpdateBuCoHardwareInfo(configuration.BuCo.ID, info);
                        }
                        catch (Exception ex)
                        {
                            log.WarnFormat("Could not update BuCo hw info to service", ex.Message);
                        }
                    }
                }
            })) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Builds the service's BuCoInfo from a configuration. Version comes from
        /// BuCoPackageVersion, which CheckForBuCoUpdates fills in. Hardware is grouped by IPIO_ID,
        /// and each group is later attached to its SubCo or, for the empty key, to the main unit.
        /// </summary>
        public BuCoInfo CreateBuCoInfoFromConfiguration(Configuration config)
        {
            BuCoInfo buco = new BuCoInfo();
            buco.MACAddress = config.BuCo.MACAddress;
            buco.IOKey = String.Empty;
            buco.Version = BuCoPackageVersion.ToString();
            buco.ConfigType = (int)config.Type;
            buco.NumFloorPlans = config.BuCo.Floorplans.Nodes().Count();
            buco.IPV6 = config.BuCo.IPIOs.Where(i => i.IsBuCo).Select(i => i.Host).FirstOrDefault();
            buco.HasInternetConnection = false;
            buco.IsLANUsingDHCP = true;
            buco.Platform = BuCoPlatform;
            // Type is 1 when any hardware without an IPIO_ID is an IO interface, and 0 otherwise.
            // The SubCo entries below use the same rule, matching on their own ID.
            buco.Type = config.BuCo.Hardware.Any(h => string.IsNullOrEmpty(h.IPIO_ID) && h.IsIOInterface) ? 1 : 0;

            // create project info
            ProjectInfo project = new ProjectInfo();
            project.ErrorEmail = config.ErrorsEmail;
            project.InstallerEmail = config.InstallerEMail;
            project.InstallerCompany = config.InstallerCompany;
            project.InstallerContact = config.InstallerContact;
            project.InstallerPhone = config.InstallerPhone;
            project.Location = config.Location;
            project.Name = config.BuildingName;
            project.ServiceEmail = config.ServiceEmail;
            project.SystemConfiguredBy = config.ConfiguredBy;
            project.TimeZone = config.TimeZone;
            buco.Project = project;

            // create hardware info
            var hws = new Dictionary<string, List<HardwareInfo>>();
            foreach (Hardware hw in config.BuCo.Hardware)
            {
                var hwInfo = new HardwareInfo();
                hwInfo.Type = (int)hw.Type;
                hwInfo.Version = hw.Version;

                List<ActuatorInfo> acts = new List<ActuatorInfo>();
                foreach (ActuatorHardware actHw in hw.Actuators)
                {
                    Actuator act = actHw.Actuator;
                    if (act != null)
                    {
                        var actInfo = new ActuatorInfo();
                        actInfo.ID = act.ID;
                        actInfo.Type = (int)act.Type;
                        actInfo.EndProduct = (int)act.EndProduct;
                        actInfo.MotorType = (int)act.MotorType;
                        actInfo.Version = String.Empty;
                        actInfo.IsExterior = !act.IsInside;
                        acts.Add(actInfo);
                    }
                }
                hwInfo.Actuators = acts.ToArray();

                List<SensorInfo> sensors = new List<SensorInfo>();
                foreach (Sensor sen in hw.Sensors)
                {
                    var senInfo = new SensorInfo();
                    // Sensors on a sensor box are reported by their Index, while all others are
                    // reported by their ID.
                    if (hw.IsSensorBox)
                        senInfo.ID = sen.Index.ToString();
                    else
                        senInfo.ID = sen.ID;
                    senInfo.Type = (int)sen.Type;
                    sensors.Add(senInfo);
                }
                hwInfo.Sensors = sensors.ToArray();

                List<RemoteInfo> remotes = new List<RemoteInfo>();
                // Remotes are listed under the hardware whose ID matches their HardwareID.
                foreach (Remote rem in config.BuCo.Remotes.Where(r => r.HardwareID == hw.ID))
                {
                    var remInfo = new RemoteInfo();
                    remInfo.ID = rem.ID;
                    remInfo.Type = (int)rem.RemoteType;
                    remotes.Add(remInfo);
                }
                hwInfo.Remotes = remotes.ToArray();

                // A null IPIO_ID is stored under the key "", the same key as an empty one. For
                // example, two items with null and one with "A1" give the buckets "" with two
                // entries and "A1" with one.
                List<HardwareInfo> hwList = null;
                if (!hws.TryGetValue(hw.IPIO_ID ?? "", out hwList))
                {
                    hwList = new List<HardwareInfo>();
                    hws.Add(hw.IPIO_ID ?? "", hwList);
                }
                hwList.Add(hwInfo);
            }

            // create subco list
            List<SubCoInfo> subcos = new List<SubCoInfo>();
            // Only IPIOs with a non-empty ID become SubCo entries. One with no hardware bucket
            // gets an empty hardware array rather than null.
            foreach (IPIO subco in config.BuCo.IPIOs.Where(p => !String.IsNullOrEmpty(p.ID)))
            {
                var subcoInfo = new SubCoInfo();
                subcoInfo.MACAddress = subco.ID;
                subcoInfo.Version = subco.SoftwareVersion;
                subcoInfo.IPV6 = subco.Host;
                subcoInfo.Platform = "PicoCOM1";
                subcoInfo.Type = subco.Hardware.Any(h => h.IPIO_ID == subco.ID && h.IsIOInterface) ? 1 : 0;
                List<HardwareInfo> hwInfos = null;
                if (hws.TryGetValue(subco.ID, out hwInfos))
                    subcoInfo.Hardware = hwInfos.ToArray();
                else
                    subcoInfo.Hardware = new HardwareInfo[0];
                subcos.Add(subcoInfo);
            }
            buco.SubCos = subcos.ToArray();

            // build bucos webremote list
            // create list of webremotes
            var remotes2 = new List<RemoteInfo>();
            // Virtual remotes are also reported separately as web remotes, in addition to any
            // hardware they belong to.
            foreach (Remote rem in config.BuCo.Remotes.Where(r => r.RemoteType == RemoteType.Virtual))
            {
                var remInfo = new RemoteInfo();
                remInfo.ID = rem.ID;
                remInfo.Type = (int)rem.RemoteType;
                remotes2.Add(remInfo);
            }
            buco.WebRemotes = remotes2.ToArray();

            // Put BuCo hardware last
            List<HardwareInfo> buHwList = null;
            // The "" bucket holds the hardware without an IPIO_ID, which becomes the main unit's
            // own hardware list. It is empty when there is none.
            if (hws.TryGetValue("", out buHwList))
                buco.Hardware = buHwList.ToArray();
            else
                buco.Hardware = new HardwareInfo[0];

            return buco;
        }
        /// <summary>
        /// Connects through the connect dialog and uploads the configuration to the controller
        /// chosen there. The result is false when the user cancels the connection or the upload
        /// fails.
        /// </summary>
        public bool UploadLocal(IView view, Configuration configuration, bool checkCommitNumbers, bool ignoreLocalChanges, bool loadConfiguration)
        {
            using (var presenter = App.Container.Resolve<ConnectPresenter>())
            {
                IBuCoController con = presenter.Connect(true, view);
                if (con != null)
                {
                    configuration.Controller = con;
                    if (UploadConfiguration(view, configuration, checkCommitNumbers, ignoreLocalChanges, loadConfiguration))
                        return true;
                }

                return false;
            }
        }

        public void ShowConnect(bool showAlways)
        {
            // Leaves Configuration mode first, which may prompt to save, and disconnects without
            // disposing the old controller, before showing the connect dialog.
            SetApplicationMode(ApplicationMode.Operation);
            Disconnect(false);

            using (var presenter = App.Container.Resolve<ConnectPresenter>())
            {
                // When the connection succeeds, the active tab is cleared and the new controller
                // is installed through SetController.
                presenter.RunOnSuccess = (controller) =>
                {
                    View.ActiveMainView = null;

                    if (controller != null)
                        SetController(controller);
                };
                presenter.Connect(showAlways, View);
            }
        }

        public bool Disconnect(bool disposeOldController)
        {
            // Disconnecting requires leaving Configuration mode with isClosing set. It returns
            // false when the user cancels the save prompt. Only a BuCoController is disconnected
            // and removed; a local controller stays set.
            if (SetApplicationMode(ApplicationMode.Operation, true) == true)
            {
                View.ShowProgress(View, new ThreadStart(() =>
                {
                    BuCoController buco = Controller as BuCoController;
                    if (buco != null)
                    {
                        buco.Disconnect();
                        SetController(null, disposeOldController);
                    }
                }));
                return true;
            }

            return false;
        }

        public bool Disconnect()
        {
            return Disconnect(true);
        }

        public void ReconnectController(IBuCoController controller)
        {
            // The running config is invalidated before SetController, so that SetController's
            // ReloadConfig reads the controller's current state.
            controller.InvalidateRunningConfig();

            SetController(controller);
        }

        /// <summary>
        /// Creates viewmodel and shows the HomeWizard
        /// </summary>
        public void ShowWizardsHome()
        {
            // The wizard presenter is recreated when its view is gone, so a closed wizard home can
            // be opened again.
            if (homeWizardPresenter == null || homeWizardPresenter.View == null)
                homeWizardPresenter = new WizardsHomePresenter(new WizardsHomeView());
            homeWizardPresenter.ShowDialog(View);
        }

        private void ShowRemoteHome()
        {

            // Works as a toggle: a visible remotes view is closed, otherwise it is shown through
            // the lazy RemotesPresenter getter.
            if (remotesPresenter != null && remotesPresenter.View.Visible)
            {
                remotesPresenter.View.Close();
            }
            else
            {
                RemotesPresenter.Show(View);
            }
        }
        private void ShowRemoteWiz()
        {
            // The wizard's ShowDialog returns the new remote, or null when cancelled. Only a
            // non-null remote is added to the current BuCo.
            var presenter = App.Container.Resolve<RemoteWizardPresenter>().ShowDialog(View);

            if (presenter != null)
            {
                Configuration.BuCo.Remotes.Add(presenter);
            }
        }

        private void ShowAddSysSensorWiz()
        {
            var presenter = App.Container.Resolve<SensorBoxWizardPressenter>();
            presenter.ShowDialog(View);
        }
        private void ShowFunctionsHome()
        {
            // Toggles visibility: a visible functions view is hidden, otherwise it is created if
            // needed and shown.
            if (functionsPresenter != null && functionsPresenter.View.Visible)
                functionsPresenter.View.Visible = false;
            else
                this.FunctionsPresenter.Show(View);
        }

        private void ShowLogsHome()
        {
            LogsPresenter presenter = new LogsPresenter(new LogsView());
            presenter.Show(View, true);
        }

        public void ShowMotorsHome()
        {
            ShowMotorsHome(null);
        }
        public void ShowMotorsHome(Actuator act)
        {
            // The motors presenter is created once and then toggled. The act argument selects an
            // actuator only when the view is being shown.
            if (motorsPresenter == null)
                motorsPresenter = new MotorsPresenter(new MotorsView());

            if (motorsPresenter.View.Visible)
                motorsPresenter.View.Visible = false;
            else
                motorsPresenter.Show(View, act);
        }

        public bool MakeNewProject()
        {
            // Both the running and the temporary configuration databases of the current controller
            // are cleared in the progress dialog. The disconnect that follows decides the result.
            View.ShowProgress(View, new ThreadStart(() =>
            {
                if (Controller != null)
                {
                    Controller.ClearConfig(ConfigDatabase.Running, true);
                    Controller.ClearConfig(ConfigDatabase.Temporary, true);
                }
            }));
            return Disconnect();
        }

        public void EditProject()
        {
            // Extending works only on a connected, non-local, non-virgin configuration, and needs
            // Admin level and a resolved save prompt.
            if (!Configuration.IsConnected || Configuration.IsLocal || Configuration.Virgin)
                return;

            if (!ElevateUserLevel(UserLevel.Admin))
                return;

            if (!ModifiedConfigurationAction(false))
                return;

            // The flag stays set for the whole wizard, so commit-number changes caused by the
            // wizard's uploads do not prompt for a reload.
            isExtendWizardActive = true;
            View.WaitCursor = true;
            using (var pres = App.Container.Resolve<ExtendWizardPressenter>())
            {
                View.WaitCursor = false;
                if (pres.ShowDialog(View))
                {
                    SetController(pres.NewConfiguration.Controller);
                    SetApplicationMode(ApplicationMode.Configuration);
                }
                else if (Controller != pres.NewConfiguration.Controller)
                {
                    // On cancel, a BuCoController opened by the wizard that differs from the
                    // current one is detached from the wizard's configuration and disposed.
                    BuCoController bucoController = pres.NewConfiguration.Controller as BuCoController;
                    if (bucoController != null)
                    {
                        pres.NewConfiguration.Controller = null;
                        bucoController.Dispose();
                    }
                }
            }
            isExtendWizardActive = false;
        }

        public void LoadProject()
        {
            LoadProject(false);
        }

        public void LoadProject(bool fromBackup)
        {
            // fromBackup is passed to the view's path prompt. A null path means the user
            // cancelled.
            string path = View.GetLoadPath(fromBackup);
            if (path == null)
                return;

            // Without a connected real controller, or when the user declines to upload, the file
            // is opened through a LocalController and shown in Configuration mode. The file is not
            // uploaded in this case.
            if (Controller == null || Controller is LocalController || !View.AskUploadConfigToBuCo())
            {
                ProgressIndicator.Show();
                try
                {
                    LocalController localController = new LocalController(path);
                    var runningConfig = localController.RunningConfig;
                    SetController(localController);
                    SetApplicationMode(ApplicationMode.Configuration);
                }
                catch (FormatParserException ex)
                {
                    View.DisplayError(ClientErrorType.ErrorLoadConfigFormat, ex.Message);
                }
                catch (Exception ex)
                {
                    View.DisplayError(ClientErrorType.ErrorLoadConfigIO, ex.Message);
                }
                ProgressIndicator.Hide();
                return;
            }

            try
            {
                // Uploading the file to the connected controller needs Admin level. The monitor is
                // paused while the file's running config and floor plans are combined with the
                // live controller.
                if (ElevateUserLevel(UserLevel.Admin))
                {
                    LocalController localController = new LocalController(path);
                    Controller.Monitor.PauseThreads();
                    Configuration config = new Configuration(localController.RunningConfig, Controller);
                    config.BuCo.Floorplans = localController.DownloadFloorplans();

                    bool checkCommitNumbers = true;
                    // If the file belongs to a unit with a different MAC address, the user must
                    // confirm. Once confirmed, the commit-number check is skipped because the
                    // numbers come from different units.
                    if (Controller.RunningConfig.MACAddress != config.BuCo.MACAddress)
                    {
                        if (!View.WarnUploadBuCoIDMissmatch())
                        {
                            Controller.Monitor.ResumeThreads();
                            return;
                        }
                        checkCommitNumbers = false;
                    }

                    // UploadConfiguration adds one on a successful commit, so lowering the number
                    // first keeps the file's value. For example, a file with 7 is lowered to 6 and
                    // then raised to 7 by the commit. After a failure it is raised back by hand.
                    config.BuCo.CommitNumber -= 1;
                    if (!UploadConfiguration(View, config, checkCommitNumbers, true, true))
                    {
                        config.BuCo.CommitNumber += 1;
                        View.ShowUploadFailed();
                    }
                }
            }
            catch (Exception ex)
            {
                View.DisplayError(ClientErrorType.ErrorLoadConfigIO, ex.Message);
            }
            Controller.Monitor.ResumeThreads();
        }

        /// <summary>
        /// The main window is disabled while the wizard is resolved in the progress dialog and
        /// while it runs. A completed wizard installs its controller and enters Configuration mode.
        /// </summary>
        public void ShowVirginWizard()
        {
            ((MainView)View).IsEnabled = false;
            View.WaitCursor = true;
            VirginWizardPressenter wiz = null;
            View.ShowProgress(View, new ThreadStart(() =>
            {
                wiz = App.Container.Resolve<VirginWizardPressenter>();
            }));
            View.WaitCursor = false;
            if (wiz.ShowDialog(View))
            {
                SetController(wiz.NewConfiguration.Controller);
                SetApplicationMode(ApplicationMode.Configuration);
            }
            wiz.Dispose();
            ((MainView)View).IsEnabled = true;
        }

        public bool ShowVirgin()
        {
            // Clears the tabs and drops the facade presenters, so they are resolved again for the
            // next configuration. The virgin page becomes the only tab when VirginPresenter.Show
            // returns true.
            MainViews.Clear();
            FacadeConfigSide = null;
            FacadesView = null;
            FacadesConfigView = null;

            VirginPresenter virginPresenter = App.Container.Resolve<VirginPresenter>();
            virginPresenter.Configuration = Configuration;
            if (virginPresenter.Show())
            {
                if (StatusView == null)
                    StatusView = App.Container.Resolve<StatusSidePresenter>();

                MainViewContainer virginContainer = new MainViewContainer(virginPresenter.View, StatusView.View) { ReadOnlySideView = StatusView.View };
                MainViews.Remove(virginContainer);
                MainViews.Add(virginContainer);
                View.ActiveMainView = virginPresenter.View;
                return true;
            }

            return false;
        }

        private bool ModifiedConfigurationAction(bool isClosing)
        {
            return ModifiedConfigurationAction(isClosing, false);
        }

        /// <summary>
        /// Returns false only when the user cancels or the chosen upload fails. With no controller,
        /// or no difference from the running config (and no forced prompt), it returns true without
        /// asking.
        /// </summary>
        private bool ModifiedConfigurationAction(bool isClosing, bool fromLocalUpload)
        {
            if (Controller != null)
            {
                if (fromLocalUpload || !Configuration.ConfigurationsEqual(Configuration, new Configuration(Controller.RunningConfig, Controller)))
                {
                    // For a local controller, its file name is offered as the default save path.
                    // The view may change it through the ref parameter.
                    string filepath = "";
                    LocalController localController = Controller as LocalController;
                    if (localController != null)
                        filepath = localController.Filename;

                    ClientSaveAction saveAction = View.AskConfigSaveAction(ref filepath, !fromLocalUpload);
                    if (saveAction == ClientSaveAction.Cancel)
                        return false;
                    else if (saveAction == ClientSaveAction.Upload)
                    {
                        if (Controller.Local)
                            return UploadLocal(View, Configuration, true, false, true);
                        else
                            return UploadConfiguration(View, Configuration, true, false, true);
                    }
                    else if (saveAction == ClientSaveAction.Save)
                        BuCo.SaveConfig(Configuration.BuCo, filepath);

                    // After saving or discarding, and unless the window is closing, the shown
                    // configuration is replaced by a fresh clone of the running config, so the
                    // prompt does not appear again for the same edits.
                    if (!isClosing)
                        SetConfiguration(new Configuration(Controller.RunningConfig.Clone(), Controller));
                }
            }

            return true;
        }

        public bool SetApplicationMode(ApplicationMode mode)
        {
            return SetApplicationMode(mode, false);
        }

        /// <summary>
        /// Returns whether the requested mode is active afterwards. Requesting the current mode
        /// returns true at once.
        /// </summary>
        public bool SetApplicationMode(ApplicationMode mode, bool isClosing)
        {
            if (SelectionEvents.ApplicationMode == mode)
                return true;

            if (mode == ApplicationMode.Operation)
            {
                if (SelectionEvents.ApplicationMode == ApplicationMode.Configuration && !ModifiedConfigurationAction(isClosing))
                    return false;

                // The controller's config-mode signature is cleared only when it is still the one
                // this client wrote, so another client's claim is left in place.
                if (Controller != null && Controller.Connected && Controller.ConfigMode && Controller.ConfigModeString == lastConfigModeString)
                    Controller.ConfigModeString = lastConfigModeString = null;

                SelectionEvents.ApplicationMode = ApplicationMode.Operation;

                StopAutoSave();
            }
            else if (mode == ApplicationMode.Configuration)
            {
                // Configuration mode needs a controller and Admin level.
                if (Controller == null || !ElevateUserLevel(UserLevel.Admin))
                    return false;

                // If another client holds config mode, the user may take it over, which writes
                // this client's signature. Declining leaves Operation mode. If nobody holds it, it
                // is claimed. If this client already holds it, the mode is entered without
                // rewriting the signature.
                if (Controller.ConfigMode && Controller.ConfigModeString != lastConfigModeString)
                {
                    if (View.WarnOtherClientInConfigureMode(Controller.ConfigModeString))
                    {
                        SetConfigurationMode(true);
                    }
                    else
                    {
                        SelectionEvents.ApplicationMode = ApplicationMode.Operation;
                        return (SelectionEvents.ApplicationMode == mode);
                    }
                }

                else if (!Controller.ConfigMode)
                {
                    SetConfigurationMode(true);
                }
                else
                {
                    // the controler is already in configmode from the same client
                    SetConfigurationMode(false);
                }

                // Auto-save runs for as long as Configuration mode is active. Leaving the mode
                // through the Operation branch stops it.
                StartAutoSave();
            }
            return (SelectionEvents.ApplicationMode == mode);
        }

        public bool ElevateUserLevel(UserLevel neededLevel)
        {
            // A login is only possible against a real controller; any other controller counts as
            // having enough level, and no controller (nothing connected or opened) as too little.
            if (Controller == null)
                return false;
            if (Controller.UserLevel < neededLevel)
            {
                BuCoController bucoCtrl = Controller as BuCoController;
                if (bucoCtrl != null)
                {
                    UserPasswordDlg dlg = new UserPasswordDlg();
                    dlg.Owner = (Window)View;
                    dlg.Authenticate = (string user, string pwd) =>
                    {
                        return bucoCtrl.Login(user, pwd, false);
                    };

                    // A null or false dialog result means the login was cancelled.
                    var res = dlg.ShowDialog();
                    if (res == null || res == false)
                        return false;

                    // The user level reached by the login is published even when it is below the
                    // needed level. In that case the user is told the credentials are
                    // insufficient.
                    SelectionEvents.UserLevel = Controller.UserLevel;

                    var success = Controller.UserLevel >= neededLevel;
                    if (!success)
                        View.NotifyUserCredentialsWrongLevel(dlg.User);
                    BuCoCrashReporting();
                    return success;
                }

            }

            BuCoCrashReporting();
            return true;
        }

        public void ShowProgress(IView owner, ThreadStart work)
        {
            View.ShowProgress(owner, work);
        }

        /// <summary>
        /// Reads the package version, quality string and platform from the controller and stores
        /// them in properties that CreateBuCoInfoFromConfiguration uses. It then asks the service
        /// whether newer firmware exists for this unit. Any failure gives false with newVersion
        /// null.
        /// </summary>
        public bool CheckForBuCoUpdates(IBuCoController controller, out VersionInfo newVersion)
        {
            try
            {
                Version version;
                String versionString;
                bool dummy;
                string platform;
                if (controller.GetBucoVersion(out version, out versionString, out dummy, out platform))
                {
                    BuCoPackageVersion = version;
                    BuCoQualityLevel = versionString;
                    BuCoPlatform = platform;
                    VersionInfo info = new VersionInfo
                    {
                        Major = version.Major,
                        Minor = version.Minor,
                        Build = version.Build,
                    };

                    newVersion = Service.CheckForBuCoFirmwareUpdate(controller.RunningConfig.ID, info, true, true, true, false);
                    // A null reply, or one whose Major, Minor and Build are all 0, means no
                    // update.
                    if (newVersion == null || (newVersion.Major == 0 && newVersion.Minor == 0 && newVersion.Build == 0))
                        return false;

                    // True when any of Major, Minor, Build or Revision of the offered version is
                    // greater than the same part of the installed one. For example, offered 1.2.5
                    // against installed 1.2.3 gives 5 > 3, so true.
                    return newVersion.Major > version.Major || newVersion.Minor > version.Minor || newVersion.Build > version.Build || newVersion.Revision > version.Revision;
                }
                else
                {
                    log.DebugFormat("Could not parse Version from package bundle");
                    newVersion = null;
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Check for BuCo software updates failed. \n {0}", ex.Message);
                newVersion = null;
            }
            return false;
        }

        public void ShowPeriodsView()
        {
            ShowPeriodsView(View);
        }

        public void ShowPeriodsView(IView Owner)
        {
            // The periods presenter is recreated when its view is gone. ShowPeriodsView and
            // ManagePeriod then share it.
            if (periodsPresenter == null || periodsPresenter.View == null)
                periodsPresenter = new PeriodsPresenter(new PeriodsView());
            periodsPresenter.Show(Owner);
        }

        public void ManagePeriod(IView Owner, TimePeriod selectedPeriod)
        {
            if (periodsPresenter == null || periodsPresenter.View == null)
                periodsPresenter = new PeriodsPresenter(new PeriodsView());
            periodsPresenter.Show(Owner, selectedPeriod);
        }

        public void ShowGeneralSettings(int selectedTab = 0)
        {
            GeneralSettingsPresenter presenter = new GeneralSettingsPresenter(new GeneralSettingsView());
            presenter.ShowDialog(View, selectedTab);
        }

        public void ManagePositions(GenericPosition selected, bool modal = false)
        {
            ManagePositions(View, selected, modal);
        }

        /// <summary>
        /// This overload shows modally by default, while the overload without an owner defaults to
        /// non-modal. The presenter is reused until its view is gone.
        /// </summary>
        public void ManagePositions(IView owner, GenericPosition selected, bool modal = true)
        {
            if (positionsPresenter == null || positionsPresenter.View == null)
                positionsPresenter = new PositionGenericCreatePresenter(new PositionGenericCreateView());

            if (modal)
            {
                positionsPresenter.ShowDialog(owner, selected);
            }
            else
            {
                positionsPresenter.Show(owner, selected);
            }
        }

        public void PreLayoutFacade(Configuration conf)
        {
            // Applies only while the current configuration is facade-based. It installs a
            // controller-less configuration that contains just the given facades and rebuilds the
            // tabs with the facades tab alone.
            if (Configuration.Type == ConfigurationType.FacadeBased)
            {
                Configuration config = new Configuration(new BuCo(null), null);
                foreach (Facade f in conf.BuCo.Facades)
                {
                    config.BuCo.Facades.Add(f);
                }
                Configuration = config;
                MainViews.Clear();
                ShowFacades();
            }
        }

        public Actuator ReplaceActuator(IView owner, Actuator actuator)
        {
            View.WaitCursor = true;
            var presenter = App.Container.Resolve<ReplaceWizardPresenter>();
            View.WaitCursor = false;
            isExtendWizardActive = true;
            // A Window owner is passed as dialog owner, and anything else falls back to the main
            // view. The flag suppresses commit-number reload prompts while the wizard runs.
            var result = presenter.ShowDialogReplaceActuator(owner is Window ? owner : View, actuator, Configuration.BuCo);
            isExtendWizardActive = false;
            return result;
        }

        public HardwarePresenter ShowHardwareView(Configuration config = null, IModelObject obj = null)
        {
            if (hardwarePresenter == null || hardwarePresenter.View == null)
                hardwarePresenter = new HardwarePresenter(new HardwareView());

            // Only a non-null config replaces the presenter's configuration, so reopening keeps
            // the previous one.
            if (config != null)
                hardwarePresenter.Configuration = config;

            hardwarePresenter.Show(View, obj);
            return hardwarePresenter;
        }
        #endregion
        public void ReloadConfig()
        {
            // Builds the shown configuration from a clone of the controller's running config. It
            // fills in missing default metadata, upgrades old model versions, and then installs
            // the result through SetConfiguration.
            Configuration config = new Configuration(Controller.RunningConfig.Clone(), Controller);
            LoadDefaultMetadata(config.BuCo);
            UpgradeConfiguration(config);
            SetConfiguration(config);
        }
        public void UpgradeConfiguration(Configuration config)
        {
            //Fix old remote types that where never used
            if (config.BuCo.ModelVersion < 4)
            {
                foreach (var remote in config.BuCo.Remotes)
                {
                    if (remote.RemoteType == RemoteType.Unknown)
                        remote.RemoteType = RemoteType.Virtual;
                    if (string.IsNullOrEmpty(remote.ScriptID))
                    {
                        var script = config.BuCo.GetDefaultRemoteScript(remote);
                        remote.ScriptID = script != null ? script.ID : "";
                    }
                }
                // ToList takes a snapshot so entries can be removed while iterating. A user-remote
                // link is dropped when its remote or its user no longer exists.
                foreach (var ur in config.BuCo.UserRemotes.ToList())
                {
                    if (!config.BuCo.Remotes.Any(r => r.ID == ur.RemoteID))
                        config.BuCo.UserRemotes.Remove(ur);
                    else if (!config.BuCo.Users.Any(u => u.ID == ur.UserID))
                        config.BuCo.UserRemotes.Remove(ur);
                }
            }
            // Below model version 9, the non-web remote scripts are reloaded from the startup
            // data, and every script ID that starts with the given prefix is set to that single
            // ID.
            if (config.BuCo.ModelVersion < 9)
            {
                ReloadRemoteScripts(config.BuCo);

                foreach(var remote in config.BuCo.Remotes)
                {
                    if (remote.ScriptID.StartsWith("remote_web_6btn"))
                        remote.ScriptID = "remote_web_6btn_30_50_70";
                }
            }
        }

        public void LoadDefaultMetadata(BuCo buCo)
        {
            // Each collection that is empty is filled from its default XML file under
            // App.startupPath. Collections that already have entries are left unchanged.
            if (buCo.TimePeriods.Count <= 0)
            {
                //Load Time Periods
                TimePeriodCollection tps = TimePeriodCollection.Load(App.startupPath + "\\TimePeriods\\DefaultPeriods.xml");
                foreach (TimePeriod period in tps.TimePeriods)
                {
                    buCo.TimePeriods.Add(period);
                }
            }
            if (buCo.Positions.Count <= 0)
            {
                GenericPositionCollection generics = GenericPositionCollection.Load(App.startupPath + "\\Positions\\DefaultPositions.xml");
                foreach (GenericPosition generic in generics.Positions)
                {
                    buCo.Positions.Add(generic);
                }
            }
            if (buCo.SuntrackPositions.Count <= 0)
            {
                SuntrackPositionCollection suntracks = SuntrackPositionCollection.Load(App.startupPath + "\\Positions\\DefaultSuntrack.xml");
                foreach (SuntrackPosition suntrack in suntracks.SuntrackPositions)
                {
                    buCo.SuntrackPositions.Add(suntrack);
                }
            }
            if (buCo.FunctionsLibrary.Count <= 0)
            {
                try
                {
                    FunctionLibrary functions = FunctionLibrary.Load(App.startupPath + "\\Functions\\Default.xml");
                    foreach (Function function in functions.Functions)
                    {
                        buCo.FunctionsLibrary.Add(function);
                    }
                }
                catch (Exception)
                {

                    // A function library that cannot be loaded shows an error box and shuts the
                    // application down with exit code -1.
                    MessageBox.Show(Properties.Resources.strFailedToLoadFunctionTemplates, Properties.Resources.strUnexpectedErrorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    App.Current.Shutdown(-1);
                }
            }
            // When the BuCo has no script other than web remote scripts, the standard remote
            // scripts are loaded.
            if (!buCo.Scripts.Any(s => s.ScriptType != ScriptType.WebRemote))
            {
                ReloadRemoteScripts(buCo);
            }
        }

        public static void ReloadRemoteScripts(BuCo buCo)
        {
            // Scripts other than web remote scripts are removed first, and then every entry
            // tokenized from the "Scripts" element of RemoteScripts.xml is parsed into a new
            // Script and added.
            buCo.Scripts.Clear(s => s.ScriptType != ScriptType.WebRemote);
            ScriptMetadataFormat format = new ScriptMetadataFormat();
            String xml = File.ReadAllText(App.startupPath + "\\Data\\RemoteScripts.xml");
            XmlTokenizer tok = new XmlTokenizer("Scripts");
            var scripts = tok.Tokenize(xml);
            foreach (var pair in scripts)
            {
                var script = format.Parse(pair.Value, new Script(buCo));
                buCo.Scripts.Add(script);
            }
        }
        #region Helpers

        private bool SetConfigurationMode(bool setOnServer)
        {
            // Below Admin level nothing changes and the result is false. setOnServer false enters
            // the mode without rewriting the controller's signature.
            if (Controller.UserLevel >= UserLevel.Admin)
            {
                if (setOnServer)
                {
                    // store the client signature
                    // store identity, date & time
                    // Set the lastConfigModeString AFTER we
                    // have set it on the server. Otherwise the value gets overwritten by the monitor.
                    Controller.ConfigModeString = lastConfigModeString = String.Format("{0} {1}", System.Security.Principal.WindowsIdentity.GetCurrent().Name, DateTime.Now);
                }
                SelectionEvents.ApplicationMode = ApplicationMode.Configuration;
                return true;
            }

            return false;
        }

        private bool CheckCommitNumbersMatch(BuCo buco)
        {
            int a = buco.CommitNumber;
            int? b = Controller.CommitNumber;
            // A mismatch is put to the user only when the controller reports a number above 1 that
            // differs from the local one. For example, local 5 against controller 6 asks for
            // confirmation, while controller 1 or null skips the check.
            if (b.HasValue && b > 1 && b != null && a != b && !View.ConfirmCommitNumbersMissmatch(a, b.Value))
            {
                return false;
            }

            return true;
        }

        private void SetConfiguration(Configuration config)
        {
            Configuration = config;

            // A virgin configuration shows the virgin page. If that page cannot be shown, the
            // normal tabs are loaded instead. The selection event, the view and the cache all
            // receive the new configuration afterwards.
            if (config.Virgin)
            {
                if (!ShowVirgin())
                    LoadViews();
            }
            else
            {
                LoadViews();
            }

            SelectionEvents.TriggerConfigurationSelected(View, config);

            View.Configuration = config;
            Cache.Configuration = config;
        }

        private void SetController(IBuCoController controller)
        {
            SetController(controller, true);
        }
        private void SetController(IBuCoController controller, bool disposeOldController)
        {
            // The old controller's monitor events are unhooked before the switch, so late events
            // from it cannot reach this presenter. It is disposed unless the caller keeps it
            // alive, as Disconnect(false) and ShowConnect do.
            if (Controller != null && Controller != controller)
            {
                if (Controller.Monitor != null)
                {
                    Controller.Monitor.MaintenanceModeUpdated -= Monitor_MaintenaceModeUpdated;
                    Controller.Monitor.CommitNumberChanged -= Monitor_CommitNumberChanged;
                    Controller.Monitor.ConfigModeStringChanged -= Monitor_ConfigModeStringChanged;
                    Controller.Monitor.MajorAlarmInputStateChanged -= Monitor_MajorAlarmInputStateChanged;
                    Controller.Monitor.MajorErrorStateChanged -= Monitor_MajorErrorStateChanged;
                    Controller.Monitor.ControllerConnectionStatusChanged -= Monitor_ControllerConnectionStatusChanged;
                }
                if (disposeOldController)
                    Controller.Dispose();
            }

            Controller = controller;

            if (Controller != null)
            {
                SelectionEvents.UserLevel = Controller.UserLevel;
                // The monitor reports the connection it starts with before these handlers are attached.
                View.IsOnline = Controller.Connected && !Controller.Local;
                // The configuration is loaded before the monitor events are attached, so monitor
                // handlers always find a Configuration that belongs to this controller.
                ReloadConfig();

                /* Only start the monitor after we have set our controller in fields. Otherwise we might receive an monitor event befor Controller is set.!*/
                if (controller.Monitor != null)
                {
                    controller.Monitor.MaintenanceModeUpdated += Monitor_MaintenaceModeUpdated;
                    controller.Monitor.CommitNumberChanged += Monitor_CommitNumberChanged;
                    controller.Monitor.ConfigModeStringChanged += Monitor_ConfigModeStringChanged;
                    controller.Monitor.MajorAlarmInputStateChanged += Monitor_MajorAlarmInputStateChanged;
                    controller.Monitor.MajorErrorStateChanged += Monitor_MajorErrorStateChanged;
                    controller.Monitor.ControllerConnectionStatusChanged += Monitor_ControllerConnectionStatusChanged;
                    View.IsMajorAlarmActive = controller.Monitor.IsMajorAlarmActive;
                }
                else
                {
                    View.IsMajorAlarmActive = false;
                }
                BuCoCrashReporting();
                BuCoUpdateCheck();
            }
            else
            {
                // Without a controller an empty configuration is shown, the floor-plan manager is
                // dropped, and the online and alarm indicators are cleared.
                SetConfiguration(new Configuration(new BuCo(null), null));
                floorPlanManager = null;
                View.IsMajorAlarmActive = false;
                View.IsOnline = false;
            }

            // Announces the swap under the property name Controller.
            Changed("Controller");
        }

        private void BuCoUpdateCheck()
        {
            if (buCoUpdateCheckThread == null)
            {
                // The controller is captured so the check and any update dialog use the controller
                // it started for, even if Controller changes meanwhile.
                var ctrl = Controller;
                buCoUpdateCheckThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        VersionInfo newVersion;
                        if (CheckForBuCoUpdates(ctrl, out newVersion))
                        {
                            View.Dispatch(() =>
                            {
                                // Every user is told about new firmware, but the update dialog
                                // opens only for the UserLevel.Sydera level.
                                bool success = ctrl.UserLevel == UserLevel.Sydera;
                                if (View.NotifyUserNewBuCoVersion(newVersion, success))
                                {
                                    if (success)
                                    {
                                        UpdatePresenter presenter = App.Container.Resolve<UpdatePresenter>();
                                        presenter.ShowDialog(View);
                                    }
                                }
                            });
                        }
                    }
                    catch
                    {
                        // Ignore, this is not a serious error
                    }
                    buCoUpdateCheckThread = null;
                }));
                buCoUpdateCheckThread.IsBackground = true;
                buCoUpdateCheckThread.Start();
            }
        }

        private void BuCoCrashReporting()
        {
            // Crash dumps are offered only to Sydera users connected to a real controller.
            if (Controller.UserLevel == UserLevel.Sydera)
            {
                BuCoController bucoCont = Controller as BuCoController;
                if (bucoCont != null)
                {
                    IEnumerable<FileInfo> dumps = bucoCont.CheckForDumpFiles();
                    // The user is asked only when the controller lists at least one file and a
                    // main window exists to own the message box.
                    if ((dumps != null) && (dumps.Count() > 0))
                    {
                        if ((App.Current.MainWindow != null) && (MessageBox.Show(App.Current.MainWindow, Properties.Resources.strThereAreCrashDumps, Properties.Resources.strErrorReportTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes))
                        {
                            SaveFileDialog dlg = new SaveFileDialog();
                            dlg.FileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "CoreDumps.zip");
                            if (dlg.ShowDialog() == true)
                            {
                                // Downloading runs on a background thread. Each Dump file is added
                                // to a zip with its modified time, the zip is saved to the chosen
                                // path, and the dumps are deleted from the controller only after
                                // the save. Errors show a failure message on the UI thread.
                                Thread newThread = new Thread(new ThreadStart(() =>
                                {
                                    try
                                    {
                                        var tempFileName = System.IO.Path.GetTempFileName();
                                        using (ZipFile zip1 = new ZipFile())
                                        {
                                            foreach (var dump in dumps.Where(f => f.Type == FileInfo.FileInfoType.Dump))
                                            {
                                                var stream = bucoCont.DownloadFileWithoutVersion(dump);
                                                ZipEntry entry = zip1.AddEntry(dump.Name, stream);
                                                entry.ModifiedTime = entry.CreationTime = dump.ModifiedTime;
                                            }

                                            zip1.Save(dlg.FileName);

                                            foreach (var dump in dumps.Where(f => f.Type == FileInfo.FileInfoType.Dump))
                                            {
                                                bucoCont.DeleteFileEx(dump.Name);
                                            }
                                        }

                                        View.BeginDispatch(() =>
                                        {
                                            MessageBox.Show(App.Current.MainWindow, Properties.Resources.strCrashDumpDownloadCompleted, Properties.Resources.strErrorReportTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        });
                                    }
                                    catch
                                    {
                                        View.BeginDispatch(() =>
                                        {
                                            MessageBox.Show(App.Current.MainWindow, Properties.Resources.strCrashDumpDownloadFailed, Properties.Resources.strErrorReportTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        });
                                    }
                                })) { IsBackground = true, Name = "DumpDownloadThread" };
                                newThread.Start();
                            }
                        }
                    }
                }
            }
        }

        private bool CheckForClientUpdates(out VersionInfo newVersion)
        {
            try
            {
                // The client's own assembly version, including Revision, is compared with the
                // service's reply using the same rules as CheckForBuCoUpdates.
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; ;
                VersionInfo info = new VersionInfo
                {
                    Major = version.Major,
                    Minor = version.Minor,
                    Build = version.Build,
                    Revision = version.Revision
                };

                newVersion = Service.CheckForBuCoClientUpdate(info);
                if (newVersion != null)
                    if (!(newVersion.Major == 0 && newVersion.Minor == 0 && newVersion.Build == 0))
                        return newVersion.Major > info.Major || newVersion.Minor > info.Minor || newVersion.Build > info.Build || newVersion.Revision > info.Revision;
            }
            catch (Exception ex)
            {
                log.WarnFormat("Check for client software updates failed. \n {0}", ex.Message);
                newVersion = null;
            }
            return false;
        }

        #endregion

        #region Autosave
        /// <summary>
        /// Background auto-save thread started by StartAutoSave.
        /// </summary>
        private Thread AutoSaveThread;
        /// <summary>
        /// Set means stop: StopAutoSave sets it to end the loop, and StartAutoSave resets it before
        /// starting a new thread.
        /// </summary>
        private ManualResetEvent AutoSaveEnabled = new ManualResetEvent(false);

        #endregion

        protected override void Subscribe()
        {

        }
    }
}
