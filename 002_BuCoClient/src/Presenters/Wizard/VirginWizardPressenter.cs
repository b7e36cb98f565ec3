/*
 * Runs the commissioning wizard for a controller. The constructor resolves one presenter per page
 * from the Unity container and wraps each in a Flow tagged with its step (0 to 8). InitFlows then
 * wires every Flow's previous and next delegates, and those delegates move data between page
 * presenters as the user navigates. ConnectBuCo's next step backs up, clears and empties the
 * connected controller, then builds NewConfiguration from it. Discover's next step replaces that
 * configuration's BuCo with the discovered hardware. Monitor events and the view's error buttons
 * drive the disconnect, reboot and recovery dialogs, while OnClose either keeps the result or
 * restores the backup and disposes the controllers.
 */
using BuCoClient.Properties;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Utilities;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Each page Flow carries an int Tag for its step. The monitor and error handlers read it back
    /// from Current to judge how far the wizard has got: 0 means not yet connected, 2 or more means
    /// hardware has been read, and 5 or more means the configuration type is chosen.
    /// </summary>
    public class VirginWizardPressenter : WizardPresenterBase<IVirginWizardView>
    {
        /// <summary>
        /// Snapshot of the BuCo that FacadeAction's next step clones on every pass.
        /// ConfigureFacade's previous step puts it back, discarding changes made since
        /// FacadeAction.
        /// </summary>
        private BuCo facadeTempBuCo;

        /// <summary>
        /// Backup path for the current building under the "BeforeCommissioning" label, the same
        /// label passed to SaveLocalCopy and LoadLocalCopy in this class.
        /// </summary>
        private string COMMISSIONING_OVERWRITE_BACKUP
        {
            get
            {
                return App.GetBuCoBackupPath(this.Configuration.BuildingName, "BeforeCommissioning");
            }
        }

        /// <summary>
        /// Starts as a placeholder with an empty BuCo. ConnectBuCo's next step replaces it with a
        /// configuration built from the controller, and CreateNewConfiguration later swaps its
        /// BuCo. Page presenters receive this reference after it is replaced.
        /// </summary>
        public Configuration NewConfiguration { get; private set; }

        /// <summary>
        /// First page of the chain. ShowDialog starts here.
        /// </summary>
        private Flow<IWizardPressenter> startpage;
        private ConnectBuCoPressenter ConnectBuCoP;
        private VirginWizardDonePressenter VirginWizardDoneP;
        /// <summary>
        /// isShowingError marks an error overlay on screen, and isShowingRecover marks the reboot
        /// error awaiting recovery. isRecoveringFromReboot suppresses disconnect errors while
        /// rediscovery runs.
        /// </summary>
        private bool isShowingError = false, isShowingRecover = false, isRecoveringFromReboot = false;

        /// <summary>
        /// Facade being created or edited. It is null on the create path until ConfigureFacade's
        /// next step reads the new facade back from its presenter.
        /// </summary>
        private Facade CurrentFacade { get; set; }

        /// <summary>
        /// Last find method chosen other than Skip. It preselects the choice on ChooseFindMethod
        /// for the next facade.
        /// </summary>
        private FindActuatorMethod FindMethod { get; set; }

        private bool HasUndetectableInterfaces { get; set; }

        private bool Done { get; set; }

        private bool BackToFacadeConfigured { get; set; }

        /// <summary>
        /// True only when a non-virgin configuration was backed up and cleared. OnClose restores
        /// the backup only in that case.
        /// </summary>
        private bool ClearedConfiguration { get; set; }

        /// <summary>
        /// Building name taken before clearing, used by OnClose to locate the backup.
        /// </summary>
        private string ClearedConfigurationBuildingName { get; set; }

        /// <summary>
        /// Actuator count the user entered on the Discover page, not the count detected.
        /// </summary>
        private int TotalNumberOfActuatorsToConfigure { get; set; }

        /// <summary>
        /// The three counts below return 0 while NewConfiguration is null and otherwise read the
        /// current BuCo.
        /// </summary>
        private int TotalNumberOfActuators
        {
            get
            {
                if (this.NewConfiguration == null)
                    return 0;

                return this.NewConfiguration.BuCo.Actuators.Count;
            }
        }

        private int NumberOfConfiguredFacades
        {
            get
            {
                if (this.NewConfiguration == null)
                    return 0;

                return this.NewConfiguration.BuCo.Facades.Count;
            }
        }

        private int NumberOfAssignedActuators
        {
            get
            {
                if (this.NewConfiguration == null)
                    return 0;

                // Counts actuators already attached to a facade. For example, with 12 to configure
                // and 5 assigned, MotorsPerFloor is told 7 are left.
                return this.NewConfiguration.BuCo.Actuators.Count(a => a.Facade != null);
            }
        }

        /// <summary>
        /// Remembered so that returning to SensorboxWelcome shows the earlier skip choice.
        /// </summary>
        private bool SkipSensorboxConfig { get; set; }

        private bool SkipRemoteConfig { get; set; }

        /// <summary>
        /// Enabled sensorboxes, shown one SensorsSelect page each, with CurrentSensorbox as the
        /// cursor.
        /// </summary>
        private List<Hardware> Sensorboxes { get; set; }

        private Hardware CurrentSensorbox { get; set; }

        /// <summary>
        /// Remote being added. It is kept across back and next, and RemoteSwitchSelect and
        /// RemoteDiscover reuse it when the switch or discovered ID is unchanged.
        /// </summary>
        private Remote CurrentRemote { get; set; }

        /// <summary>
        /// Builds the page chain. Every page presenter is resolved from the container and wrapped
        /// in a Flow whose Tag is its step. ConnectBuCoP receives the placeholder configuration's
        /// controller until a real connection is made.
        /// </summary>
        public VirginWizardPressenter(IVirginWizardView view) : base(view)
        {
            this.NewConfiguration = new Configuration(new BuCo(null), null);
            BackToFacadeConfigured = false;
            Done = false;
            this.CurrentFacade = null;

            var VirginWelcomeP = App.Container.Resolve<VirginWelcomePressenter>();
            var VirginWelcome = new Flow<IWizardPressenter>(VirginWelcomeP) { Tag = 0 };

            this.ConnectBuCoP = App.Container.Resolve<ConnectBuCoPressenter>();
            this.ConnectBuCoP.Controller = this.NewConfiguration.Controller;
            var ConnectBuCo = new Flow<IWizardPressenter>(this.ConnectBuCoP) { Tag = 0 };

            var ProjectParametersP = App.Container.Resolve<ProjectParametersPresenter>();
            var ProjectParameters = new Flow<IWizardPressenter>(ProjectParametersP) { Tag = 1 };

            var EndlimitsAreSetP = App.Container.Resolve<EndlimitsAreSetPressenter>();
            var EndlimitsAreSet = new Flow<IWizardPressenter>(EndlimitsAreSetP) { Tag = 2 };

            var MotorsArePoweredP = App.Container.Resolve<MotorsArePoweredPressenter>();
            var MotorsArePowered = new Flow<IWizardPressenter>(MotorsArePoweredP) { Tag = 2 };

            var DiscoverActuatorsP = App.Container.Resolve<DiscoverActuatorsPresenter>();
            var DiscoverActuators = new Flow<IWizardPressenter>(DiscoverActuatorsP) { Tag = 2 };

            var DiscoverP = App.Container.Resolve<DiscoverPressenter>();
            var Discover = new Flow<IWizardPressenter>(DiscoverP) { Tag = 2 };

            var TestActuatorsP = App.Container.Resolve<TestActuatorsPressenter>();
            var TestActuators = new Flow<IWizardPressenter>(TestActuatorsP) { Tag = 3 };

            var ConfigTypeP = App.Container.Resolve<ConfigurationTypePresenter>();
            var ConfigType = new Flow<IWizardPressenter>(ConfigTypeP) { Tag = 4 };

            var FacadeActionP = App.Container.Resolve<FacadeActionPresenter>();
            var FacadeAction = new Flow<IWizardPressenter>(FacadeActionP) { Tag = 5 };

            var CreateFacadeInfoP = App.Container.Resolve<CreateFacadeInfoPressenter>();
            var CreateFacadeInfo = new Flow<IWizardPressenter>(CreateFacadeInfoP) { Tag = 5 };

            var ConfigureFacadeP = App.Container.Resolve<ConfigureFacadePressenter>();
            var ConfigureFacade = new Flow<IWizardPressenter>(ConfigureFacadeP) { Tag = 5 };

            var MotorsPerFloorP = App.Container.Resolve<MotorsPerFloorPressenter>();
            var MotorsPerFloor = new Flow<IWizardPressenter>(MotorsPerFloorP) { Tag = 5 };

            var ChooseFindMethodP = App.Container.Resolve<ChooseFindMethodPressenter>();
            var ChooseFindMethod = new Flow<IWizardPressenter>(ChooseFindMethodP) { Tag = 5 };

            var FindMotorsP = App.Container.Resolve<FindMotorsStateMinPressenter>();
            var FindMotors = new Flow<IWizardPressenter>(FindMotorsP) { Tag = 5 };

            var TurnDirectionP = App.Container.Resolve<TurnDirectionPresenter>();
            var TurnDirection = new Flow<IWizardPressenter>(TurnDirectionP) { Tag = 5 };

            var NameMotorsP = App.Container.Resolve<NameMotorsPressenter>();
            var NameMotors = new Flow<IWizardPressenter>(NameMotorsP) { Tag = 5 };

            var FacadeCreatedConfirmP = App.Container.Resolve<FacadeCreatedConfirmPresenter>();
            var FacadeCreatedConfirm = new Flow<IWizardPressenter>(FacadeCreatedConfirmP) { Tag = 5 };

            var MotorsMetadataP = App.Container.Resolve<MotorsMetadataPresenter>();
            var MotorsMetadata = new Flow<IWizardPressenter>(MotorsMetadataP) { Tag = 5 };

            var SensorBoxWelcomeP = App.Container.Resolve<SensorBoxWelcomePresenter>();
            var SensorboxWelcome = new Flow<IWizardPressenter>(SensorBoxWelcomeP) { Tag = 6 };

            var SensorboxEnableP = App.Container.Resolve<SensorboxEnablePressenter>();
            var SensorboxEnable = new Flow<IWizardPressenter>(SensorboxEnableP) { Tag = 6 };

            var SensorsSelectP = App.Container.Resolve<SensorsSelectPresenter>();
            var SensorsSelect = new Flow<IWizardPressenter>(SensorsSelectP) { Tag = 6 };

            var RemoteConfigSkipP = App.Container.Resolve<RemoteConfigSkipPresenter>();
            var RemoteConfigSkip = new Flow<IWizardPressenter>(RemoteConfigSkipP) { Tag = 7 };

            var RemoteActionP = App.Container.Resolve<RemoteActionPresenter>();
            var RemoteAction = new Flow<IWizardPressenter>(RemoteActionP) { Tag = 7 };

            var RemoteSwitchSelectP = App.Container.Resolve<RemoteSwitchSelectPresenter>();
            var RemoteSwitchSelect = new Flow<IWizardPressenter>(RemoteSwitchSelectP) { Tag = 7 };

            var RemoteDiscoverP = App.Container.Resolve<RemoteDiscoverPresenter>();
            var RemoteDiscover = new Flow<IWizardPressenter>(RemoteDiscoverP) { Tag = 7 };

            var RemoteMetadataP = App.Container.Resolve<RemoteMetadataPresenter>();
            var RemoteMetadata = new Flow<IWizardPressenter>(RemoteMetadataP) { Tag = 7 };

            this.VirginWizardDoneP = App.Container.Resolve<VirginWizardDonePressenter>();
            var VirginWizardDone = new Flow<IWizardPressenter>(this.VirginWizardDoneP) { Tag = 8 };
            // Matches the highest Tag, 8, on the done page.
            this.View.NumSteps = 8;

            // Initialize and set up the flow
            this.InitFlows(VirginWelcome, ConnectBuCo,
                ProjectParametersP, ProjectParameters,
                EndlimitsAreSet, MotorsArePowered,
                DiscoverActuatorsP, DiscoverActuators,
                DiscoverP, Discover,
                TestActuatorsP, TestActuators,
                ConfigTypeP, ConfigType,
                FacadeActionP, FacadeAction,
                CreateFacadeInfo,
                ConfigureFacadeP, ConfigureFacade,
                MotorsPerFloorP, MotorsPerFloor,
                ChooseFindMethodP, ChooseFindMethod,
                FindMotorsP, FindMotors,
                TurnDirectionP, TurnDirection,
                NameMotorsP, NameMotors,
                FacadeCreatedConfirmP, FacadeCreatedConfirm,
                MotorsMetadataP, MotorsMetadata,
                SensorBoxWelcomeP, SensorboxWelcome,
                SensorboxEnableP, SensorboxEnable,
                SensorsSelectP, SensorsSelect,
                RemoteConfigSkipP, RemoteConfigSkip,
                RemoteActionP, RemoteAction,
                RemoteSwitchSelectP, RemoteSwitchSelect,
                RemoteDiscoverP, RemoteDiscover,
                RemoteMetadataP, RemoteMetadata,
                VirginWizardDone);

            // Hook up events
            this.View.ErrorAbortClicked += this.View_ErrorAbortClicked;
            // These three handlers are detached again in OnClose.
            this.View.ErrorRecoverClicked += this.View_ErrorRecoverClicked;
            this.View.ErrorSaveClicked += this.View_ErrorSaveClicked;
        }

        /// <summary>
        /// Wires every page's previous and next delegates. A delegate runs when the user leaves the
        /// page, reads the presenters' current state, and returns the Flow to show. Returning the
        /// same Flow keeps the user on that page.
        /// </summary>
        private void InitFlows(Flow<IWizardPressenter> VirginWelcome, Flow<IWizardPressenter> ConnectBuCo,
            ProjectParametersPresenter ProjectParametersP, Flow<IWizardPressenter> ProjectParameters,
            Flow<IWizardPressenter> EndlimitsAreSet,
            Flow<IWizardPressenter> MotorsArePowered,
            DiscoverActuatorsPresenter DiscoverActuatorsP, Flow<IWizardPressenter> DiscoverActuators,
            DiscoverPressenter DiscoverP, Flow<IWizardPressenter> Discover,
            TestActuatorsPressenter TestActuatorsP, Flow<IWizardPressenter> TestActuators,
            ConfigurationTypePresenter ConfigTypeP,
            Flow<IWizardPressenter> ConfigType,
            FacadeActionPresenter FacadeActionP,
            Flow<IWizardPressenter> FacadeAction,
            Flow<IWizardPressenter> CreateFacadeInfo,
            ConfigureFacadePressenter ConfigureFacadeP,
            Flow<IWizardPressenter> ConfigureFacade,
            MotorsPerFloorPressenter MotorsPerFloorP, Flow<IWizardPressenter> MotorsPerFloor,
            ChooseFindMethodPressenter ChooseFindMethodP, Flow<IWizardPressenter> ChooseFindMethod,
            FindMotorsStateMinPressenter FindMotorsP, Flow<IWizardPressenter> FindMotors,
            TurnDirectionPresenter TurnDirectionP, Flow<IWizardPressenter> TurnDirection,
            NameMotorsPressenter NameMotorsP, Flow<IWizardPressenter> NameMotors,
            FacadeCreatedConfirmPresenter FacadeCreatedConfirmP, Flow<IWizardPressenter> FacadeCreatedConfirm,
            MotorsMetadataPresenter MotorsMetadataP, Flow<IWizardPressenter> MotorsMetadata,
            SensorBoxWelcomePresenter SensorBoxWelcomeP, Flow<IWizardPressenter> SensorboxWelcome,
            SensorboxEnablePressenter SensorboxEnableP, Flow<IWizardPressenter> SensorboxEnable,
            SensorsSelectPresenter SensorsSelectP, Flow<IWizardPressenter> SensorsSelect,
            RemoteConfigSkipPresenter RemoteConfigSkipP, Flow<IWizardPressenter> RemoteConfigSkip,
            RemoteActionPresenter RemoteActionP, Flow<IWizardPressenter> RemoteAction,
            RemoteSwitchSelectPresenter RemoteSwitchSelectP, Flow<IWizardPressenter> RemoteSwitchSelect,
            RemoteDiscoverPresenter RemoteDiscoverP, Flow<IWizardPressenter> RemoteDiscover,
            RemoteMetadataPresenter RemoteMetadataP, Flow<IWizardPressenter> RemoteMetadata,
            Flow<IWizardPressenter> VirginWizardDone)
        {
            this.startpage = VirginWelcome;
            // The welcome page gets NullCond as its previous condition and ConnectBuCo as its
            // next.
            this.startpage.SetPrevNext(Flow<IWizardPressenter>.NullCond, () => ConnectBuCo);

            // Leaving the connect page does the heavy work, in order: hook monitor events, build
            // the configuration from the running config, back it up if not virgin, clear it, reset
            // and remove every block, then hand the configuration to later pages.
            ConnectBuCo.SetPrevNext(() => this.startpage, delegate
            {
                // Collect configuration data
                IBuCoController ctrl = ConnectBuCoP.Controller;

                if (ctrl.Monitor != null)
                {
                    // Unhooked again when the user goes back from ProjectParameters, so repeated
                    // connect and back cycles do not stack handlers.
                    ctrl.Monitor.ControllerConnectionStatusChanged += Monitor_ControllerConnectionStatusChanged;
                    ctrl.Monitor.ControllersRestarted += Monitor_ControllersRestarted;
                }

                // Replaces the placeholder. Every presenter assignment below must come after this
                // line so that they all share the new object.
                NewConfiguration = new Configuration(ctrl.RunningConfig, ctrl);

                bool virgin = NewConfiguration.Virgin;

                if (!virgin)
                {
                    // Taken while the running config still holds the name. OnClose uses it to find
                    // the backup saved next.
                    ClearedConfigurationBuildingName = NewConfiguration.BuildingName;

                    // Save local copy of configuration
                    App.MainPresenter.SaveLocalCopy(NewConfiguration, "BeforeCommissioning");
                }

                // ANDed with !virgin, so a virgin controller never counts as cleared. For a virgin
                // controller the result is false whatever ClearConfiguration returns, and OnClose
                // will not try to load a backup that was never saved.
                ClearedConfiguration = App.MainPresenter.ClearConfiguration(this.View, NewConfiguration, false) && !virgin;

                bool clearBlocksFailed = false;

                // Runs the block cleanup through ShowProgress. Any exception inside is swallowed,
                // so only a null block list sets clearBlocksFailed.
                App.MainPresenter.ShowProgress(this.View, (ThreadStart)delegate
                    {
                        try
                        {
                            ((BuCoController)ctrl).BlockReset(null, 1, false);

                            // A null list is treated as failure. An empty list simply removes
                            // nothing.
                            var blocks = ctrl.GetBlockList();
                            if (blocks != null)
                            {
                                foreach (Block block in blocks)
                                    ctrl.RemoveBlock(block);
                            }
                            else
                            {
                                clearBlocksFailed = true;
                            }
                        }
                        catch
                        {
                            // No action
                        }
                    });

                // Returning ConnectBuCo keeps the user on the connect page after the error
                // message.
                if (clearBlocksFailed)
                {
                    MessageBox.Show(
                        Resources.strErrorPrepare4Commissioning,
                        Resources.strBuCoErrorTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                    return ConnectBuCo;
                }

                // Hands the new configuration or its controller to every page that reads or edits
                // it later.
                ProjectParametersP.Configuration = this.NewConfiguration;
                DiscoverP.Controller = this.NewConfiguration.Controller;
                // The Discover page offers a new IO key only when the controller's "ioKey2w"
                // parameter is empty or null.
                DiscoverP.ShowGenerateNewIOKey = string.IsNullOrEmpty(NewConfiguration.Controller.GetParameter("ioKey2w"));
                TestActuatorsP.Controller = this.NewConfiguration.Controller;
                FacadeActionP.Configuration = this.NewConfiguration;
                MotorsMetadataP.Configuration = this.NewConfiguration;
                FindMotorsP.Controller = this.NewConfiguration.Controller;
                RemoteActionP.Configuration = this.NewConfiguration;
                RemoteDiscoverP.Configuration = this.NewConfiguration;
                VirginWizardDoneP.Configuration = this.NewConfiguration;

                return ProjectParameters;
            });

            // Going back to the connect page unhooks the monitor events added by ConnectBuCo's
            // next step.
            ProjectParameters.SetPrevNext(delegate
            {
                IBuCoController ctrl = ConnectBuCoP.Controller;

                if (ctrl.Monitor != null)
                {
                    ctrl.Monitor.ControllerConnectionStatusChanged -= Monitor_ControllerConnectionStatusChanged;
                    ctrl.Monitor.ControllersRestarted -= Monitor_ControllersRestarted;
                }

                return ConnectBuCo;
            }, () => EndlimitsAreSet);

            EndlimitsAreSet.SetPrevNext(() => ProjectParameters, () => MotorsArePowered);

            // Uses the same device-type test as Discover's previous step, so back and next stay
            // symmetric.
            MotorsArePowered.SetPrevNext(delegate
            {
                return EndlimitsAreSet;
            },
            delegate
            {
                BuCoController BuCo = this.NewConfiguration.Controller as BuCoController;

                // BC4A controllers skip the DiscoverActuators page and go straight to Discover.
                if (BuCo != null && BuCo.DeviceType == DeviceType.BC4A)
                    return Discover;

                return DiscoverActuators;
            });

            DiscoverActuators.SetPrevNext(() => MotorsArePowered, delegate() 
                {
                    // Carries motor metadata gathered on DiscoverActuators into the Discover page.
                    DiscoverP.MotorMetadata = DiscoverActuatorsP.MotorMetadata;

                    return Discover;
                });

            Discover.SetPrevNext(delegate
            {
                // Mirrors MotorsArePowered: BC4A devices return past the skipped DiscoverActuators
                // page.
                BuCoController BuCo = this.NewConfiguration.Controller as BuCoController;

                if (BuCo != null && BuCo.DeviceType == DeviceType.BC4A)
                    return MotorsArePowered;

                return DiscoverActuators;
            },
            delegate
            {
                // Create new configuration if this is the first discover
                this.CreateNewConfiguration(this.NewConfiguration, DiscoverP.Discovered);
                // Runs after CreateNewConfiguration has swapped in the cloned discovery result, so
                // the new objects get the names.
                this.NewConfiguration.BuCo.NameConfigurationObjects();

                // Stored as "1" or "0". It is set after CreateNewConfiguration so that it lands on
                // the new configuration.
                if (DiscoverActuatorsP.HasILT2Motors)
                {
                    this.NewConfiguration.SetParameter("HasILT2Motors", "1");
                }
                else
                {
                    this.NewConfiguration.SetParameter("HasILT2Motors", "0");
                }

                // Copy the results of the Actuator Properties to the TestActuators page
                TestActuatorsP.Discovered = DiscoverP.Discovered.Actuators;

                // Save info needed to set up the sensorbox config UI
                SensorBoxWelcomeP.NumSensorBoxes = DiscoverP.Discovered.Sensorboxes.Count();
                // The user's count feeds both this presenter, for MotorsLeftToConfigure, and the
                // done page.
                this.TotalNumberOfActuatorsToConfigure = DiscoverP.UserNumActuators;

                VirginWizardDoneP.TotalNumberOfActuatorsToConfigure = DiscoverP.UserNumActuators;
                this.HasUndetectableInterfaces = DiscoverP.HasUndetectableInterfaces;

                return TestActuators;
            });

            // A simple step between the Discover and ConfigType pages.
            TestActuators.SetPrevNext(() => Discover, () => ConfigType);

            ConfigType.SetPrevNext(() => TestActuators, delegate
            {
                // Type is set here, and later pages branch on it. FacadeBased goes through the
                // facade pages, and any other type goes straight to MotorsMetadata.
                this.NewConfiguration.Type = ConfigTypeP.ConfigType;
                if (this.NewConfiguration.Type == ConfigurationType.FacadeBased)
                {
                    return CreateFacadeInfo;
                }
                else
                {
                    return MotorsMetadata;
                }
            });

            // Info page between ConfigType and FacadeAction.
            CreateFacadeInfo.SetPrevNext(() => ConfigType, () => FacadeAction);

            FacadeAction.SetPrevNext(() => CreateFacadeInfo, delegate
            {
                // Cloned before any facade edit, so ConfigureFacade's previous step can restore
                // this state.
                facadeTempBuCo = NewConfiguration.BuCo.Clone();
                // Create starts with no current facade, and Edit passes the selected one.
                // SetMetadata jumps to MotorsMetadata, and any other action moves on to the
                // sensorbox section with its skip option visible and the earlier choice restored.
                if (FacadeActionP.Action == FacadeConfigChoice.CreateNewFacade)
                {
                    ConfigureFacadeP.IsCreateFacade = true;
                    ConfigureFacadeP.BuCo = NewConfiguration.BuCo;
                    ConfigureFacadeP.CurrentFacade = this.CurrentFacade = null;
                    return ConfigureFacade;
                }
                else if (FacadeActionP.Action == FacadeConfigChoice.EditFacade)
                {
                    ConfigureFacadeP.IsCreateFacade = false;
                    ConfigureFacadeP.BuCo = NewConfiguration.BuCo;
                    ConfigureFacadeP.CurrentFacade = this.CurrentFacade = FacadeActionP.SelectedFacade;
                    return ConfigureFacade;
                }
                else if (FacadeActionP.Action == FacadeConfigChoice.SetMetadata)
                {
                    MotorsMetadataP.Configuration = this.NewConfiguration;
                    return MotorsMetadata;
                }
                else
                {
                    SensorBoxWelcomeP.ShowSkip = true;
                    SensorBoxWelcomeP.Skip = this.SkipSensorboxConfig;
                    return SensorboxWelcome;
                }
            });

            ConfigureFacade.SetPrevNext(delegate
            {
                // Going back discards this pass's facade changes by restoring the snapshot taken
                // in FacadeAction.
                NewConfiguration.BuCo = facadeTempBuCo;
                return FacadeAction;
            },
            delegate
            {
                // On the create path the new facade exists only inside ConfigureFacadeP, so it is
                // read back here and becomes the current facade for the rest of this pass.
                this.CurrentFacade = MotorsPerFloorP.Facade = ConfigureFacadeP.CurrentFacade;
                MotorsPerFloorP.MotorsLeftToConfigure = this.TotalNumberOfActuatorsToConfigure - this.NumberOfAssignedActuators;
                return MotorsPerFloor;
            });

            MotorsPerFloor.SetPrevNext(delegate
            {
                // Clears IsCreateFacade so ConfigureFacade reopens in the same mode as
                // FacadeAction's Edit branch.
                ConfigureFacadeP.IsCreateFacade = false;
                return ConfigureFacade;
            },
            delegate
            {
                // Preselects the method used for the previous facade.
                ChooseFindMethodP.Method = this.FindMethod;
                return ChooseFindMethod;
            });

            ChooseFindMethod.SetPrevNext(() => MotorsPerFloor, delegate()
                {
                    // The confirm page gets the facade, action and method before the branch, so it
                    // has them on both the Skip and find paths.
                    FacadeCreatedConfirmP.Facade = CurrentFacade;
                    FacadeCreatedConfirmP.FacadeAction = FacadeActionP.Action;
                    FacadeCreatedConfirmP.FindMethod = ChooseFindMethodP.Method;

                    // Skip finding motors if the user so wishes
                    if (ChooseFindMethodP.Method != FindActuatorMethod.Skip)
                    {
                        FindMotorsP.Facade = CurrentFacade;
                        FindMotorsP.Method = this.FindMethod = ChooseFindMethodP.Method;
                        // Maximizing is allowed from FindMotors through NameMotors. It is turned
                        // off when leaving backward from FindMotors or forward from NameMotors.
                        this.View.AllowMaximize = true;
                        return FindMotors;
                    }
                    else
                    {
                        return FacadeCreatedConfirm;
                    }
                    
                });

            FindMotors.SetPrevNext(delegate
            {
                this.View.AllowMaximize = false;
                return ChooseFindMethod;
            },
            delegate
            {
                // TurnDirection gets the whole configuration plus the facade and method used on
                // FindMotors.
                TurnDirectionP.Configuration = this.NewConfiguration;
                TurnDirectionP.Facade = this.CurrentFacade;
                TurnDirectionP.Method = this.FindMethod;

                return TurnDirection;
            });

            TurnDirection.SetPrevNext(delegate
            {
                // Re-sends the current facade before returning to FindMotors.
                FindMotorsP.Facade = this.CurrentFacade;

                return FindMotors;
            },
            delegate
            {
                // NameMotors receives the same facade and method as the find and turn pages.
                NameMotorsP.Facade = this.CurrentFacade;
                NameMotorsP.Method = this.FindMethod;

                return NameMotors;
            });

            // Back from naming returns to TurnDirection. Forward moves to the confirm page and
            // turns maximizing off.
            NameMotors.SetPrevNext(() => TurnDirection, delegate
            {
                this.View.AllowMaximize = false;
                return FacadeCreatedConfirm;
            });

            // Back returns to NameMotors, or to ChooseFindMethod when finding was skipped. Next
            // loops to FacadeAction so another facade can be handled, and the loop ends when
            // FacadeAction's choice leads to the sensorbox pages.
            FacadeCreatedConfirm.SetPrevNext(() => ChooseFindMethodP.Method != FindActuatorMethod.Skip ? NameMotors : ChooseFindMethod, () => FacadeAction);

            // MotorsMetadata is reached from ConfigType for non-facade types or from
            // FacadeAction's SetMetadata choice. Both directions branch on Type to return to where
            // the user came from.
            MotorsMetadata.SetPrevNext(() => this.NewConfiguration.Type == ConfigurationType.FacadeBased ? FacadeAction : ConfigType,
                delegate
                {
                    if (this.NewConfiguration.Type == ConfigurationType.FacadeBased)
                    {
                        return FacadeAction;
                    }
                    else
                    {
                        SensorBoxWelcomeP.ShowSkip = true;
                        SensorBoxWelcomeP.Skip = this.SkipSensorboxConfig;
                        return SensorboxWelcome;
                    }
                });

            // Back mirrors how the user arrived: MotorsMetadata for non-facade types, FacadeAction
            // otherwise.
            SensorboxWelcome.SetPrevNext(
                () => this.NewConfiguration.Type != ConfigurationType.FacadeBased ? MotorsMetadata : FacadeAction,
                delegate
                {
                    // The skip choice is remembered here and also given to the done page.
                    this.SkipSensorboxConfig = SensorBoxWelcomeP.Skip;
                    this.VirginWizardDoneP.SkipSensorboxConfig = this.SkipSensorboxConfig;

                    if (this.SkipSensorboxConfig)
                        return RemoteConfigSkip;

                    SensorboxEnableP.Configuration = this.NewConfiguration;

                    return SensorboxEnable;
                });

            SensorboxEnable.SetPrevNext(() => SensorboxWelcome, delegate
            {
                // ToList takes a snapshot of the enabled boxes. When none are enabled,
                // FirstOrDefault gives null and the sensor pages are skipped.
                this.Sensorboxes = SensorboxEnableP.EnabledSensorboxes.ToList();
                this.CurrentSensorbox = this.Sensorboxes.FirstOrDefault();

                SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                if (this.CurrentSensorbox != null)
                {
                    SensorsSelectP.NameSensorbox = true;
                    return SensorsSelect;
                }
                else
                {
                    return RemoteConfigSkip;
                }
            });

            // Walks back through the boxes. For example, with 3 boxes and the cursor at index 2,
            // back shows index 1. At index 0, back returns to SensorboxEnable.
            SensorsSelect.SetPrevNext(delegate
            {
                int pos = this.Sensorboxes.IndexOf(this.CurrentSensorbox);
                if (pos > 0)
                {
                    this.CurrentSensorbox = this.Sensorboxes[pos - 1];
                    SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                    return SensorsSelect;
                }
                else
                {
                    return SensorboxEnable;
                }
            }, delegate
            {
                // Walks forward. With 3 boxes and the cursor at index 2, pos becomes 3, which is
                // not below 3, so the wizard moves on to the remote section.
                int pos = this.Sensorboxes.IndexOf(this.CurrentSensorbox) + 1;
                if (pos < this.Sensorboxes.Count)
                {
                    this.CurrentSensorbox = this.Sensorboxes[pos];
                    SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                    return SensorsSelect;
                }
                else
                {
                    return RemoteConfigSkip;
                }
            });

            // Back goes to SensorboxWelcome if sensorboxes were skipped. Otherwise it goes to the
            // last box shown, or to SensorboxEnable when none was enabled and
            // SensorsSelectP.Sensorbox was set to null.
            RemoteConfigSkip.SetPrevNext(
                    () => this.SkipSensorboxConfig ? SensorboxWelcome :
                          SensorsSelectP.Sensorbox != null ? SensorsSelect : SensorboxEnable,
                    delegate
                    {
                        // Skipping remotes goes straight to the done page, carrying the
                        // configuration type.
                        this.SkipRemoteConfig = RemoteConfigSkipP.Skip;

                        if (this.SkipRemoteConfig)
                        {
                            this.VirginWizardDoneP.ConfigurationType = this.NewConfiguration.Type;

                            return VirginWizardDone;
                        }

                        // With existing remotes the user first picks an action. Otherwise the
                        // wizard starts at discovery.
                        if (this.NewConfiguration.BuCo.Remotes.Any())
                        {
                            return RemoteAction;
                        }
                        else
                        {
                            return RemoteDiscover;
                        }
                    });

            RemoteAction.SetPrevNext(() => RemoteConfigSkip, delegate
            {
                // Add discovers a wireless remote, and the two ISB actions select a switch.
                // Continue and any other value finish the wizard.
                switch (RemoteActionP.Action)
                {
                    case RemoteViewAction.Add:
                        return RemoteDiscover;

                    case RemoteViewAction.AddISB:
                    case RemoteViewAction.AddISBKeySW:
                        RemoteSwitchSelectP.Configuration = this.NewConfiguration;
                        return RemoteSwitchSelect;

                    case RemoteViewAction.Continue:
                    default:
                        this.VirginWizardDoneP.Configuration = this.NewConfiguration;
                        this.VirginWizardDoneP.ConfigurationType = this.NewConfiguration.Type;
                        return VirginWizardDone;
                }
            });

            RemoteSwitchSelect.SetPrevNext(() => RemoteAction, delegate
            {
                // Only AddISB and AddISBKeySW lead here. Any action other than AddISB yields a key
                // switch.
                RemoteType remotetype = RemoteActionP.Action == RemoteViewAction.AddISB ?
                                        RemoteType.ISBRemote :
                                        RemoteType.ISBKeySwitch;

                // Reuses CurrentRemote when the same switch is chosen again, so moving back and
                // forth does not build a second remote. For example, a key switch on switch "S1"
                // is named "Key Switch S1".
                if (this.CurrentRemote == null || this.CurrentRemote.Switch != RemoteSwitchSelectP.Switch)
                {
                    // Create a new remote
                    var newRemote = new Remote(NewConfiguration.BuCo);

                    // The ID comes from the BuCo's own generator.
                    newRemote.ID = NewConfiguration.BuCo.GenerateNodeID();
                    newRemote.RemoteType = remotetype;
                    newRemote.Switch = RemoteSwitchSelectP.Switch;
                    newRemote.Name = (remotetype == RemoteType.ISBRemote ? "Remote " : "Key Switch ") +
                                        RemoteSwitchSelectP.Switch.Name;
                    newRemote.ConfigType = RemoteConfigType.Standard;

                    this.CurrentRemote = newRemote;
                }

                RemoteMetadataP.Remote = this.CurrentRemote;

                return RemoteMetadata;
            });

            // Back returns to the action list when remotes exist, and to the skip page otherwise.
            RemoteDiscover.SetPrevNext(() => this.NewConfiguration.BuCo.Remotes.Any() ? RemoteAction : RemoteConfigSkip, delegate
            {
                // Reuses CurrentRemote when the same ID was discovered. Otherwise it asks the
                // controller to find the remote. When no remote comes back, a message is shown and
                // the user stays on the discover page.
                if (this.CurrentRemote == null || this.CurrentRemote.ID != RemoteDiscoverP.DiscoveredRemoteID)
                {
                    Remote newRemote = null;
                    if (NewConfiguration.Controller.FindRemote(RemoteDiscoverP.DiscoveredRemoteID, NewConfiguration.BuCo, out newRemote))
                    {
                        this.CurrentRemote = newRemote;
                    }

                    if (newRemote == null)
                    {
                        MessageBox.Show(Resources.strAddRemoteFailed, Resources.strAddRemoteFailedTitle,
                            MessageBoxButton.OK, MessageBoxImage.Hand);

                        return RemoteDiscover;
                    }
                }

                RemoteMetadataP.Remote = this.CurrentRemote;

                return RemoteMetadata;
            });

            // Back returns to the page that created the remote, chosen by the action picked on
            // RemoteAction.
            RemoteMetadata.SetPrevNext(delegate
                {
                    switch (RemoteActionP.Action)
                    {
                        case RemoteViewAction.Add:
                            return RemoteDiscover;

                        case RemoteViewAction.AddISB:
                        case RemoteViewAction.AddISBKeySW:
                            return RemoteSwitchSelect;

                        case RemoteViewAction.Continue:
                        case RemoteViewAction.Remove:
                            return RemoteAction;

                        default:
                            return RemoteAction;
                    }
                },
                delegate
                {
                    // The only place a remote is added to the BuCo, so backing out of the metadata
                    // page never adds one.
                    NewConfiguration.BuCo.Remotes.Add(this.CurrentRemote);

                    return RemoteAction;
                });

            // Finishing starts the monitor threads, disables the close warning, hides the view and
            // sets Successful. OnClose then keeps the new configuration instead of restoring the
            // backup.
            VirginWizardDone.SetPrevNext(
                () => !this.SkipRemoteConfig ? RemoteAction : RemoteConfigSkip,
                delegate
                {
                    // Start monitor thread
                    if (this.NewConfiguration.Controller.Monitor != null)
                    {
                        this.NewConfiguration.Controller.Monitor.StartThreads();
                    }

                    this.View.WarnOnClose = false;
                    this.View.Visible = false;
                    this.Successful = true;

                    return null;
                });
        }

        /// <summary>
        /// Ignored while no page is current or on step 0 (welcome and connect). A reconnect hides
        /// only the disconnect error, not a pending reboot-recover error. A loss during reboot
        /// recovery shows nothing, because rediscovery may drop the link.
        /// </summary>
        private void Monitor_ControllerConnectionStatusChanged(IBuCoStateMonitor monitor, IBuCoController controller, bool isConnected)
        {
            if (this.Current == null)
                return;

            int step = (int)this.Current.Tag;

            // Only handle connection losses when "inside" page
            if (step < 1)
                return;

            if (isConnected)
            {
                // We were reconnected

                if (this.isShowingError && !this.isShowingRecover)
                {
                    this.View.HideError();
                    this.isShowingError = false;
                }
            }
            else
            {
                // Connection lost

                if (!this.isRecoveringFromReboot)
                {
                    this.View.ShowDisconnectError();
                    this.isShowingError = true;
                }
            }
        }

        /// <summary>
        /// A restart matters only once hardware has been read, which means step 2 or higher. On the
        /// Discover page it counts only after Discovered is set. The reboot error is shown once,
        /// because isShowingRecover blocks repeats.
        /// </summary>
        private void Monitor_ControllersRestarted(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
        {
            if (this.Current == null)
                return;

            bool hasReadActuators = false;

            int step = (int)this.Current.Tag;

            if (step >= 2)
            {
                // We've already read the IO's

                if (this.Current.Value is DiscoverPressenter)
                {
                    DiscoverPressenter DiscoverP = this.Current.Value as DiscoverPressenter;
                    if (DiscoverP.Discovered != null)
                    {
                        hasReadActuators = true;
                    }
                }
                else
                {
                    hasReadActuators = true;
                }
            }

            if (hasReadActuators && !this.isShowingRecover)
            {
                // Show error dialog
                this.View.ShowRebootError();
                this.isShowingError = true;
                this.isShowingRecover = true;
            }
        }

        /// <summary>
        /// Saves the in-progress configuration after an error. A null path or type from the view
        /// cancels. Before step 5 the type is asked from the user; from step 5 on, the value held
        /// by the done page is used.
        /// </summary>
        private void View_ErrorSaveClicked(object sender, EventArgs e)
        {
            if (this.Current == null)
                return;

            int step = (int)this.Current.Tag;

            // Save current configuration as backup
            string path = this.View.GetErrorSavePath();
            if (path == null)
                return;

            ConfigurationType configType = this.VirginWizardDoneP.ConfigurationType;
            if (step < 5)
            {
                var configtype = this.View.GetErrorSaveConfigType();
                if (configtype == null)
                    return;

                configType = configtype.Value;
            }

            // Save the configuration in two steps to make sure no pointer indirections are made
            var tmpConfig = new Configuration(this.NewConfiguration.BuCo.Clone(), this.NewConfiguration.Controller);

            // isShowingRecover is passed so the prepared copy reflects whether the save happens
            // during a pending reboot recovery.
            VirginWizardDonePressenter.PrepareConfiguration(tmpConfig,
                this.isShowingRecover,
                this.VirginWizardDoneP.SkipSensorboxConfig,
                this.TotalNumberOfActuatorsToConfigure,
                this.VirginWizardDoneP.NumberOfUsedActuators,
                configType);

            BuCo.SaveConfig(tmpConfig.BuCo, path);
        }

        /// <summary>
        /// Marks recovery before starting, so disconnect events during rediscovery are ignored. A
        /// background thread rediscovers, with progress reported to RecoverDiscoverEvent.
        /// </summary>
        private void View_ErrorRecoverClicked(object sender, EventArgs e)
        {
            this.View.ShowRecoverStarted();

            this.isRecoveringFromReboot = true;

            // Start thread that does the recover thing...
            new Thread((ThreadStart)delegate
                {
                    BuCo discovered = this.NewConfiguration.Controller.Discover(RecoverDiscoverEvent);

                    if (discovered != null)
                    {
                        // A presenter with no view is built only to run LoadBalanceIOMotors on the
                        // rediscovered hardware.
                        DiscoverPressenter dp = new DiscoverPressenter(null, NewConfiguration.Controller);

                        if (dp.LoadBalanceIOMotors(discovered))
                        {
                            // Success is reported only after load balancing succeeds, as step 1 of
                            // 1.
                            this.RecoverDiscoverEvent(NewConfiguration.Controller, DiscoverProgress.DiscoverSuccess, 1, 1);
                        }
                    }
                })
                {
                    // A background thread, so it does not keep the process alive.
                    IsBackground = true
                }.Start();
        }

        private void View_ErrorAbortClicked(object sender, EventArgs e)
        {
            // Abort only hides the view. Cleanup happens in OnClose.
            this.View.Visible = false;
        }

        /// <summary>
        /// May be called from the recovery thread, so view calls go through Dispatch. Success
        /// clears all three flags. Failure clears only isRecoveringFromReboot, so the reboot error
        /// state stays and disconnect errors show again.
        /// </summary>
        private void RecoverDiscoverEvent(IBuCoController sender, DiscoverProgress progress, int step, int ofstep)
        {
            switch (progress)
            {
                case DiscoverProgress.DiscoverSuccess:
                    View.Dispatch(delegate()
                        {
                            View.ShowRecoverSuccessful();
                            View.HideError();
                        });

                    this.isRecoveringFromReboot = false;
                    this.isShowingError = false;
                    this.isShowingRecover = false;

                    break;

                case DiscoverProgress.DiscoverFailed:
                    View.Dispatch(delegate()
                        {
                            View.ShowRecoverFailed();
                        });

                    this.isRecoveringFromReboot = false;

                    break;
            }
        }

        public bool ShowDialog(IView owner)
        {
            // Reset on every show, so a previous run's flag cannot trigger a restore.
            this.ClearedConfiguration = false;

            // Every run starts at the welcome page.
            return base.ShowDialog(owner, this.startpage);
        }

        /// <summary>
        /// Runs on every close, whether the wizard finished or was closed early. The base close
        /// runs first, and then the commissioning state on the controller is reset and cleared.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if (this.NewConfiguration.Controller != null)
            {
                App.MainPresenter.ShowProgress(null, (ThreadStart)delegate
                    {
                        // Resets the wizard block and then clears the block and commissioning
                        // databases, all inside ShowProgress.
                        NewConfiguration.Controller.BlockReset(null, ClientBlockType.WizardBlock, true);

                        NewConfiguration.Controller.ClearConfig(ConfigDatabase.Blocks, true);

                        // Delete device database

                        NewConfiguration.Controller.ClearConfig(ConfigDatabase.Commissioning, true);
                    });
            }

            // Detaches the handlers added in the constructor.
            this.View.ErrorAbortClicked -= this.View_ErrorAbortClicked;
            this.View.ErrorRecoverClicked -= this.View_ErrorRecoverClicked;
            this.View.ErrorSaveClicked -= this.View_ErrorSaveClicked;

            // Also unhooks monitor handlers that ConnectBuCo's next step may still have attached.
            if (this.NewConfiguration.Controller != null && this.NewConfiguration.Controller.Monitor != null)
            {
                this.NewConfiguration.Controller.Monitor.ControllerConnectionStatusChanged -= Monitor_ControllerConnectionStatusChanged;
                this.NewConfiguration.Controller.Monitor.ControllersRestarted -= Monitor_ControllersRestarted;
            }

            if (!this.Successful)
            {
                // If the view was closed and not by the wizard itself then we
                // need to re-create the old configuration if anything is changed in
                // the configuration - and clear the configuration if not

                var ctrl = this.NewConfiguration.Controller;

                // Restore the backup taken on connect, onto the wizard's controller, only if that
                // configuration was actually cleared.
                if (this.ClearedConfiguration)
                {
                    // Loads the backup saved on connect back onto the wizard's controller, found
                    // by the building name taken before clearing.
                    App.MainPresenter.LoadLocalCopy(App.MainPresenter.View,
                        this.ClearedConfigurationBuildingName, "BeforeCommissioning",
                        false, true, ctrl);
                }

                // Controllers are disposed only when the main presenter does not share them.
                // NewConfiguration drops its reference first.
                if (App.MainPresenter.Controller != ctrl)
                {
                    this.NewConfiguration.Controller = null;
                    if (ctrl != null)
                        ctrl.Dispose();

                    // ConnectBuCoP may hold a different controller, so it is disposed separately
                    // when it differs from the wizard's.
                    if (this.ConnectBuCoP.Controller != null && this.ConnectBuCoP.Controller != ctrl)
                    {
                        this.ConnectBuCoP.Controller.Dispose();
                        this.ConnectBuCoP.Controller = null;
                    }
                }
            }

            // The presenter is disposed at the end of every close, so it cannot be shown again.
            this.Dispose();
        }

        /// <summary>
        /// Replaces config's BuCo with a copy of the discovered hardware. Groups and parameters are
        /// reset, and software version and ioKey2w are kept. The project settings held by the old
        /// BuCo are then copied across.
        /// </summary>
        private void CreateNewConfiguration(Configuration config, BuCo from)
        {
            BuCo newBuCo = new BuCo(null);

            if (from != null)
            {
                // When from is null, the empty BuCo built above is used instead.
                newBuCo = from.Clone();
            }

            newBuCo.ResetGroups();
            newBuCo.Parameters.Clear();

            if (from != null)
            {
                // Set explicitly from the discovery result after the reset above.
                newBuCo.SoftwareVersion = from.SoftwareVersion;
                newBuCo.ioKey2w = from.ioKey2w;
            }

            // Wraps the old BuCo before config.BuCo is overwritten, so the settings entered
            // earlier can be read back and copied onto the new BuCo.
            Configuration originalConfig = new Configuration(config.BuCo, null);

            config.BuCo = newBuCo;
            // The license and, further down, the MAC address are copied onto the new BuCo itself;
            // the other values are copied onto config.
            config.BuCo.License = originalConfig.BuCo.License;
            config.BuildingName = originalConfig.BuildingName;
            config.Longitude = originalConfig.Longitude;
            config.Latitude = originalConfig.Latitude;
            config.TimeZone = originalConfig.TimeZone;
            config.ServiceEmail = originalConfig.ServiceEmail;
            config.ErrorsEmail = originalConfig.ErrorsEmail;
            config.Location = originalConfig.Location;
            // Type is carried over from the old configuration, since discovery runs before
            // ConfigType sets it.
            config.Type = originalConfig.Type;
            config.InstallerCompany = originalConfig.InstallerCompany;
            config.InstallerContact = originalConfig.InstallerContact;
            config.InstallerEMail = originalConfig.InstallerEMail;
            config.InstallerPhone = originalConfig.InstallerPhone;
            config.ConfiguredBy = originalConfig.ConfiguredBy;
            config.SmtpHost = originalConfig.SmtpHost;
            config.SmtpPort = originalConfig.SmtpPort;
            config.SmtpAuthRequired = originalConfig.SmtpAuthRequired;
            config.FromEmail = originalConfig.FromEmail;
            config.SmtpAuthMethod = originalConfig.SmtpAuthMethod;
            config.SmtpUseSSL = originalConfig.SmtpUseSSL;
            config.SmtpUser = originalConfig.SmtpUser;
            config.SmtpPassword = originalConfig.SmtpPassword;
            config.DefaultRemoteTimeout = originalConfig.DefaultRemoteTimeout;
            config.BuCo.MACAddress = originalConfig.BuCo.MACAddress;
            config.UseDHCP = originalConfig.UseDHCP;
            config.IPAddress = originalConfig.IPAddress;
            config.SubnetMask = originalConfig.SubnetMask;
            config.DefaultGateway = originalConfig.DefaultGateway;
            config.PrimaryDNS = originalConfig.PrimaryDNS;
            config.SecondaryDNS = originalConfig.SecondaryDNS;
            config.NtpServer = originalConfig.NtpServer;
            config.UseAngle = originalConfig.UseAngle;
            config.SmallAngleRange = originalConfig.SmallAngleRange;
            config.SetOSBpolling = originalConfig.SetOSBpolling;
            config.IsMaster = originalConfig.IsMaster;
        }
    }
}
