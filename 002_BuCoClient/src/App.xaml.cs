/*
 * Starts and configures the WPF client. OnStartup upgrades and reads user settings, points
 * DataDirectory and the translation files at fixed folders, and turns on log4net. It then applies
 * the saved UI culture, fills the static Unity container, sets the unit converters from settings
 * and adds proxy credentials, then resolves MainPresenter and shows its view. SetUnits depends on
 * RegisterTypes running first, because it resolves the shared SelectionEvents from the container.
 * The static container, startupPath and path helpers are used by the rest of the program, while
 * unhandled dispatcher exceptions get a dialog and WER file registration before being left
 * unhandled.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using log4net.Appender;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Repository;
using Unity;
using Unity.Lifetime;
using BuCoClient.EventHandlers;
using BuCoClient.Presenters;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard;
using BuCoClient.Views.Wizard.Interfaces;
using FloorPlanManager = Sydera.Milania.FloorPlans.FloorPlanManager;
using I18n;
using Utilities;
using Utilities.Locations;
using Unit = Utilities.Unit;

namespace BuCoClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Relative subfolder combined with both the roaming ApplicationData folder (user data) and
        /// the LocalApplicationData folder (backups), so the two locations share one name.
        /// </summary>
        private const string PRODUCT_PATH = @"Sydera\Animeo IP";
        private static readonly ILog log = LogManager.GetLogger(typeof(App));
        /// <summary>
        /// Created when the type initializes, so it can be reached before OnStartup, but it holds
        /// no registrations until RegisterTypes runs.
        /// </summary>
        private static readonly IUnityContainer container = new UnityContainer();

        /// <summary>
        /// Null until OnStartup assigns it; GetCitiesConnectionString combines it into a path, so
        /// that method must not run before startup.
        /// </summary>
        public static string startupPath;

        public static AssemblyName AssemblyName
        {
            get { return Assembly.GetExecutingAssembly().GetName(); }
        }

        /// <summary>
        /// Uses an as-cast, so this returns null instead of throwing when Application.Current is
        /// not an App.
        /// </summary>
        public static App Current
        {
            get { return Application.Current as App; }
        }

        public App()
        {
            // Hooked in the constructor so the handler is in place before OnStartup runs.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        public static IUnityContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// Both are assigned once in OnStartup and are null before that point.
        /// </summary>
        public static MainPresenter MainPresenter { get; private set; }
        public static HelpManager Help { get; private set; }

        /// <summary>
        /// Only computes the path; GetBuCoBackupPath creates the folder on demand.
        /// </summary>
        public static string BackupDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PRODUCT_PATH); }
        }

        /// <summary>
        /// Onstartup Code Starts Here
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Upgrade user settings file for new cultureinformation.
            if (Settings.Default.UpgradeNeeded)
            {
                // Upgrade copies the previous version's stored values into the current settings.
                // The cleared flag is only persisted by Save in OnExit, so a run that ends without
                // OnExit repeats the upgrade on the next start.
                Settings.Default.Upgrade();
                Settings.Default.UpgradeNeeded = false;
            }

            // Connection strings containing |DataDirectory| resolve against this folder.
            // GetBuCoUserDataPath also creates the folder if it is missing, so it exists before
            // anything opens a file there.
            AppDomain.CurrentDomain.SetData("DataDirectory", GetBuCoUserDataPath());
            // Taken from the process's main module rather than the current directory, so the value
            // is right however the program was launched.
            startupPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // The shipped files are read from the program's folder, not the working folder.
            TextDatabase.TranslationsPath = startupPath;

            // Initialize logging
            XmlConfigurator.Configure();
            // The thread name and the WindowsUser global property are available to log4net layouts
            // for every later entry.
            Thread.CurrentThread.Name = "Main";
            GlobalContext.Properties["WindowsUser"] = WindowsIdentity.GetCurrent().Name;
            log.Info("Logging started");

            // Setting UICulture for this thread
            string culture = Settings.Default.Culture;
            log.Info("Setting Language to: " + culture);
            // An unknown culture name in settings makes the CultureInfo constructor throw here,
            // before any window is created.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            //set texdb lang
            I18n.TextDatabase.SetLanguage(culture);

            // Only logs the catalogs it finds; the list is read from the first merged resource
            // dictionary.
            LoadCatalogs();

            // Must precede SetUnits and the MainPresenter resolve, since both resolve types from
            // the container.
            RegisterTypes();

            SetUnits();

            UpdateProxySettings();

            // Called only after all setup, so handlers of the Startup event already see configured
            // logging, culture, container and units.
            base.OnStartup(e);

            log.Info("Checking registry keys");
            // A false result only adds a warning; startup continues either way.
            if (!CheckRegistryKeys())
            {
                log.Warn("Found registry setting that may harm application stability. See previous log entries.");
            }

            log.Info("Creating HelpManager");
            Help = new HelpManager();

            log.Info("Creating MainView");
            // MainPresenter is registered with a container-controlled lifetime, so this instance
            // is the one every later Resolve<MainPresenter> returns.
            MainPresenter = Container.Resolve<MainPresenter>();
            // If the view is not a Window, the cast gives null and MainWindow is left null.
            MainWindow = MainPresenter.View as Window;

            log.Info("Showing MainView");
            MainPresenter.Show();
        }

        /// <summary>
        /// Returns true when the .NETFramework key or its OnlyUseLatestCLR value is absent. It
        /// returns false, after showing a message box, when the value reads as "1".
        /// </summary>
        private bool CheckRegistryKeys()
        {
            bool ok = true;

            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework");
            if (key != null)
            {
                var onlyUseLatestCLRValue = key.GetValue("OnlyUseLatestCLR");
                if (onlyUseLatestCLRValue != null)
                {
                    string value = onlyUseLatestCLRValue.ToString();
                    // The value is compared as text, so a DWORD 1 and a string "1" both match; any
                    // other value, such as 0, passes.
                    if (value == "1")
                    {
                        MessageBox.Show("OnlyUseLatestCLR is set. This may lead to stability problems of the application.");
                        log.Warn("OnlyUseLatestCLR detected.");
                        ok = false;
                    }
                }
            }

            return ok;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Persists the settings for the next run, including the cleared UpgradeNeeded flag and
            // the user's choices.
            Settings.Default.Save();
            base.OnExit(e);
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The dialog gets the exception object so it can display it.
            var view = new ExceptionDlg
            {
                Exception = e.Exception
            };

            // Modal, so the log files are only registered with WER after the user closes the
            // dialog.
            view.ShowDialog();

            // Every log4net FileAppender in the repository is included, so each configured log
            // file is registered.
            var appenders = log.Logger.Repository.GetAppenders().OfType<FileAppender>();
            foreach (var appender in appenders)
            {
                WER.WerRegisterFile(appender.File, WER_REGISTER_FILE_TYPE.WerRegFileTypeOther, 3);
            }

            // Leaving the exception unhandled lets it continue past this handler, so the
            // application terminates instead of resuming.
            e.Handled = false;
        }

        private void LoadCatalogs()
        {
            log.Info("Loading all catalogs");
            // Throws if the application resources have no merged dictionaries. Values of other
            // types in that dictionary are skipped by OfType.
            foreach (TextCatalog catalog in this.Resources.MergedDictionaries[0].Values.OfType<TextCatalog>())
            {
                log.Info("Loaded catalog: " + catalog.CatalogName);
            }
        }

        private void RegisterTypes()
        {
            log.Info("Regestering types in Container");

            // Views
            Container.RegisterType<IMainView, MainView>();
            // Views are registered without a lifetime manager, so each Resolve creates a new view
            // instance.
            Container.RegisterType<IConnectView, ConnectView>();
            Container.RegisterType<IWizardsHomeView, WizardsHomeView>();
            Container.RegisterType<IAboutSplashView, AboutSplashView>();
            Container.RegisterType<ILogsView, LogsView>();
            Container.RegisterType<IFunctionSettingsView, FunctionSettingsView>();
            Container.RegisterType<IPeriodsView, PeriodsView>();
            Container.RegisterType<IPositionGenericCreateView, PositionGenericCreateView>();
            Container.RegisterType<ISensorsView, SensorsView>();
            Container.RegisterType<IRemotesConfigView, RemotesConfigView>();
            Container.RegisterType<IFunctionsView, FunctionsView>();
            Container.RegisterType<IHardwareView, HardwareView>();
            Container.RegisterType<IMotorsView, MotorsView>();
            Container.RegisterType<ICoordinatesView, CoordinatesView>();
            Container.RegisterType<IPasswordView, PasswordView>();
            Container.RegisterType<IWebUsersView, WebUsersView>();
            Container.RegisterType<ILicenseView, LicenseView>();
            Container.RegisterType<IReplaceWizardView, ReplaceWizardView>();
            Container.RegisterType<IGeneralSettingsView, GeneralSettingsView>();
            Container.RegisterType<IUpdateView, UpdateView>();
            Container.RegisterType<IFacadesView, FacadesView>();
            Container.RegisterType<IFacadeConfigView, FacadeConfigView>();
            Container.RegisterType<IVirginView, VirginView>();
            Container.RegisterType<IFloorPlanView, FloorPlanView>();
            Container.RegisterType<IZonesView, ZonesView>();
            Container.RegisterType<IZonesListView, ZonesListView>();
            Container.RegisterType<IStatusSideView, StatusSideView>();
            Container.RegisterType<IFacadeConfigSideView, FacadeConfigSideView>();
            Container.RegisterType<IFloorplanConfigSideView, FloorplanConfigSideView>();

            // Views & Wizard Pages
            Container.RegisterType<IVirginWizardView, VirginWizardView>();
            Container.RegisterType<ISensorBoxWizardView, SensorBoxWizardView>();
            Container.RegisterType<IRemoteWizardView, RemoteWizardView>();
            Container.RegisterType<IExtendWizardView, ExtendWizardView>();
            Container.RegisterType<IConnectBuCoView, ConnectBuCoView>();
            Container.RegisterType<IProjectParametersView, ProjectParametersView>();
            Container.RegisterType<IChooseFindMethodView, ChooseFindMethodView>();
            Container.RegisterType<IFacadeActionView, FacadeActionView>();
            Container.RegisterType<IConfigureFacadeView, ConfigureFacadeView>();
            Container.RegisterType<ICreateFacadeInfoView, CreateFacadeInfoView>();
            Container.RegisterType<IDiscoverView, DiscoverView>();
            Container.RegisterType<IDiscoverActuatorsView, DiscoverActuatorsView>();
            Container.RegisterType<IEndlimitsAreSetView, EndlimitsAreSetView>();
            Container.RegisterType<IFindMotorsStateMinView, FindMotorsStateMinView>();
            Container.RegisterType<IMotorsArePoweredView, MotorsArePoweredView>();
            Container.RegisterType<IMotorsPerFloorView, MotorsPerFloorView>();
            Container.RegisterType<INameMotorsView, NameMotorsView>();
            Container.RegisterType<IMotorsMetadataView, MotorsMetadataView>();
            Container.RegisterType<ITestActuatorsView, TestActuatorsView>();
            Container.RegisterType<IVirginWelcomeView, VirginWelcomeView>();
            Container.RegisterType<IVirginWizardDoneView, VirginWizardDoneView>();
            Container.RegisterType<IExtendWelcomeView, ExtendWelcomeView>();
            Container.RegisterType<IExtendDoneView, ExtendDoneView>();
            Container.RegisterType<IExtendNothingFoundView, ExtendNothingFoundView>();
            Container.RegisterType<IFacadeCreatedConfirmView, FacadeCreatedConfirmView>();
            Container.RegisterType<IConfigurationTypeView, ConfigurationTypeView>();
            Container.RegisterType<ISensorBoxWelcomeView, SensorBoxWelcomeView>();
            Container.RegisterType<ISensorBoxSelectView, SensorBoxSelectView>();

            Container.RegisterType<ISensorsSelectView, SensorsSelectView>();
            Container.RegisterType<ISensorBoxConfigView, SensorBoxConfigView>();
            Container.RegisterType<ISensorBoxWizardDoneView, SensorBoxWizardDoneView>();
            Container.RegisterType<ISensorboxEnableView, SensorboxEnableView>();

            Container.RegisterType<IRemoteConfigSkipView, RemoteConfigSkipView>();
            Container.RegisterType<IRemoteConfigTypeView, RemoteConfigTypeView>();
            Container.RegisterType<IRemoteDiscoverView, RemoteDiscoverView>();
            Container.RegisterType<IRemoteMetadataView, RemoteMetadataView>();
            Container.RegisterType<IRemoteSwitchSelectView, RemoteSwitchSelectView>();
            Container.RegisterType<IRemoteActionView, RemoteActionView>();

            Container.RegisterType<IReplaceTypeView, ReplaceTypeView>();
            Container.RegisterType<IActuatorSelectView, ActuatorSelectView>();
            Container.RegisterType<IReplaceDoneView, ReplaceDoneView>();

            Container.RegisterType<IRemoteSelectView, RemoteSelectView>();
            Container.RegisterType<IReplaceSensorInfoView, ReplaceSensorInfoView>();
            Container.RegisterType<IIPIOSelectView, IPIOSelectView>();
            Container.RegisterType<IIPIOReplaceErrorView, IPIOReplaceErrorView>();
            Container.RegisterType<IReplaceBuCoInfoView, ReplaceBuCoInfoView>();

            Container.RegisterType<ITurnDirectionView, TurnDirectionView>();

            // A single shared instance, so the unit-change events triggered in the Load*Units
            // methods reach the same object that other components resolve and subscribe to.
            Container.RegisterType<SelectionEvents>(new ContainerControlledLifetimeManager());

            // Presenters
            Container.RegisterType<MainPresenter>(new ContainerControlledLifetimeManager());
            // Presenters are singletons per container: each resolve returns the same presenter,
            // keeping its state across navigation.
            Container.RegisterType<FunctionsPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<MotorsPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<FacadesPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<FacadeConfigPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ZonesPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ZonesListPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<FloorPlanPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<VirginPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<GeneralSettingsPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<AboutSplashPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<PeriodsPresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<PositionGenericCreatePresenter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<HardwarePresenter>(new ContainerControlledLifetimeManager());
            // Each instance is created now and the container returns it for every resolve of its
            // type.
            Container.RegisterInstance(new FloorPlanManager());

            Container.RegisterInstance(new LocationManager());
        }

        public void SetUnits()
        {
            // Each loader reads the saved unit name and updates its converters; all but the degree
            // loader also raise a change event.
            LoadTemperatureUnits();

            LoadWindSpeedUnits();

            LoadLightLevelUnits();

            LoadLengthUnits();

            LoadDegreeUnits();
        }

        public void LoadTemperatureUnits()
        {
            // Compared after ToLower, so a null saved name throws a NullReferenceException inside
            // the loop.
            string savedUnitName = Settings.Default.TempratureUnit;

            var list = (ArrayList)Resources["TempratureUnits"];
            // The first list entry is always the source unit, so values are converted from it into
            // the user's chosen unit.
            var from = (Unit) list[0];
            var converter = (UnitsConverter) Resources["TempratureConverter"];

            converter.FromUnit = from;
            UnitsConverter.TempConverter.FromUnit = from;

            foreach (Unit unit in list)
            {
                // Example with the list [Celsius, Fahrenheit] and a saved "fahrenheit": from
                // becomes Fahrenheit, its Tag is true and Celsius gets false. If names repeat, the
                // last match wins, but every match is tagged true.
                if (unit.Name.ToLower() == savedUnitName.ToLower())
                {
                    from = unit;
                    unit.Tag = true;
                }
                else
                {
                    unit.Tag = false;
                }
            }

            // With no match, from is still list[0], so source and target units are the same and no
            // entry is tagged.
            converter.ToUnit = from;
            UnitsConverter.TempConverter.ToUnit = from;

            // propagate events
            var eventhandlers = Container.Resolve<SelectionEvents>();
            // Raised with a null sender so listeners learn the current target unit at startup.
            eventhandlers.TriggerTempratureUnitChanged(null, from);
        }

        // Lightlevel
        public void LoadLightLevelUnits()
        {
            // Same steps as the temperature loader, using the light-level list, the XAML converter
            // and the static LightConverter.
            string savedUnitName = Settings.Default.LightLevelUnit;

            var list = (ArrayList)Resources["LightLevelUnits"];
            var from = (Unit)list[0];
            var converter = (UnitsConverter)Resources["LightLevelConverter"];

            converter.FromUnit = from;
            UnitsConverter.LightConverter.FromUnit = from;

            foreach (Unit unit in list)
            {
                if (unit.Name.ToLower() == savedUnitName.ToLower())
                {
                    from = unit;
                    unit.Tag = true;
                }
                else
                {
                    unit.Tag = false;
                }
            }
        

            converter.ToUnit = from;
            UnitsConverter.LightConverter.ToUnit = from;

            // propagate events
            var eventhandlers = Container.Resolve<SelectionEvents>();
            eventhandlers.TriggerLightLevelUnitChanged(null, from);
        }

        // SpeedUnits
        public void LoadWindSpeedUnits()
        {
            // Same steps as the temperature loader, for the SpeedUnits list and both speed
            // converters.
            string savedUnitName = Settings.Default.SpeedUnit;

            var list = (ArrayList)Resources["SpeedUnits"];
            var from = (Unit)list[0];
            var converter = (UnitsConverter)Resources["SpeedConverter"];

            converter.FromUnit = from;
            UnitsConverter.SpeedConverter.FromUnit = from;

            foreach (Unit unit in list)
            {
                if (unit.Name.ToLower() == savedUnitName.ToLower())
                {
                    from = unit;
                    unit.Tag = true;
                }
                else
                {
                    unit.Tag = false;
                }
            }

            converter.ToUnit = from;
            UnitsConverter.SpeedConverter.ToUnit = from;

            // propagate events
            var eventhandlers = Container.Resolve<SelectionEvents>();
            eventhandlers.TriggerSpeedUnitChanged(null, from);
        }

        /// <summary>
        /// Unlike the other loaders, no converter resource is looked up here; only the static
        /// LengthConverter is updated.
        /// </summary>
        public void LoadLengthUnits()
        {
            string savedUnitName = Settings.Default.LengthUnit;

            var list = (ArrayList)Resources["LengthUnits"];
            var from = (Unit)list[0];

            UnitsConverter.LengthConverter.FromUnit = from;

            // Tags the chosen length unit case-insensitively; with no match, ToUnit stays on the
            // first list entry.
            foreach (Unit unit in list)
            {
                if (unit.Name.ToLower() == savedUnitName.ToLower())
                {
                    from = unit;
                    unit.Tag = true;
                }
                else
                {
                    unit.Tag = false;
                }
            }

            UnitsConverter.LengthConverter.ToUnit = from;

            // propagate events
            var eventhandlers = Container.Resolve<SelectionEvents>();
            eventhandlers.TriggerLengthUnitChanged(null, from);
        }

        public void LoadDegreeUnits()
        {
            // Directions have no stored unit choice: one fixed Unit serves as both source and
            // target, and no change event is raised.
            var from = new Unit("Degrees", "°", 1, 1);

            UnitsConverter.DirectionConverter.FromUnit = UnitsConverter.DirectionConverter.ToUnit = from;
        }

        /// <summary>
        /// Creates or returns the backup path for a BuCo project
        /// </summary>
        /// <param name="projectName">projekt name</param>
        /// <param name="prefix">file name prefix</param>
        /// <returns></returns>
        public static string GetBuCoBackupPath(string projectName, string prefix)
        {
            // Creates the local backup folder on first use, so callers can write to the returned
            // path right away.
            var backupPath = BackupDir;
            if (!Directory.Exists(backupPath)) Directory.CreateDirectory(backupPath);
            // Example: prefix "Auto" and project "Hall A" give "Auto Hall A.buco". Only the file
            // name is passed through RemoveChars with the invalid file-name characters, not the
            // folder path.
            var backupFile = String.Format("{0} {1}.buco", prefix, projectName);
            return Path.Combine(backupPath, backupFile.RemoveChars(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Creates or returns the user lacal data path for animeo ip
        /// </summary>
        /// <returns></returns>
        public static string GetBuCoUserDataPath()
        {
            // Roaming user data, unlike BackupDir, which lives under local app data.
            var userDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PRODUCT_PATH);
            if (!Directory.Exists(userDataPath)) Directory.CreateDirectory(userDataPath);
            return userDataPath;
        }

        /// <summary>
        /// The CitiesEntities connection string of App.config, its data source resolved against
        /// the program's folder.
        /// </summary>
        public static string GetCitiesConnectionString()
        {
            // Throws if App.config has no CitiesEntities entry. The Entity Framework string wraps
            // a SQLite provider string, which is unpacked so its DataSource can be changed.
            var entities = new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings["CitiesEntities"].ConnectionString);
            var cities = new SQLiteConnectionStringBuilder(entities.ProviderConnectionString);
            // A relative data source such as "cities.db" becomes startupPath\cities.db; if
            // DataSource is already rooted, Path.Combine returns it unchanged.
            cities.DataSource = Path.Combine(startupPath, cities.DataSource);
            // The rewritten provider string is put back into the entity string, so the metadata
            // and provider parts are kept as they were.
            entities.ProviderConnectionString = cities.ToString();
            return entities.ToString();
        }

        /// <summary>
        /// Warning usernames are plain text
        /// Polling the credentials don't work, wierd, because they're already used
        /// for updating? But thats over https then.
        /// </summary>
        public void UpdateProxySettings()
        {
            // Credentials are only set when a system default proxy exists and a proxy user name is
            // saved; otherwise the proxy is left as it is.
            if (WebRequest.DefaultWebProxy != null && !string.IsNullOrEmpty(Settings.Default.ProxyUser))
            {
                // only add if UserName exists
                try
                {
                    // The saved password passes through Decrypt before use. Any exception from
                    // this step is caught and ignored, so startup continues without proxy
                    // credentials.
                    WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(
                        Settings.Default.ProxyUser,
                        Settings.Default.ProxyPassword.Decrypt()
                        );
                }
                catch
                {
                }
            }
        }
    }
}
