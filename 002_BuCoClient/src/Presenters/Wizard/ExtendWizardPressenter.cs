/*
 * Runs the extend wizard, which merges newly discovered actuators, IO hardware and sensor boxes
 * into a working copy of the controller's running configuration and walks the user through setting
 * them up. The constructor resolves each page presenter from App.Container and wraps it in a Flow
 * whose Tag groups pages into stages: 0 preparation, 1 discovery, 2 testing, 3 actuator and facade
 * setup, 4 sensor boxes, 5 confirmation and finish. It gives the presenters the shared
 * NewConfiguration and links the pages with Prev/Next lambdas that choose the following page from
 * counters and choices gathered on earlier pages. Monitor events for lost connections and
 * controller restarts raise error panels, from which the user can save, abort or rediscover on a
 * background thread. OnClose releases the wizard's controller blocks, clears commissioning data
 * and reloads the local copy saved at the start if the wizard did not finish after a discovery.
 */
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.Properties;
using log4net;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows; 
using Utilities;

namespace BuCoClient.Presenters.Wizard
{
    public class ExtendWizardPressenter : WizardPresenterBase<IExtendWizardView>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExtendWizardPressenter));
        /// <summary>
        /// First page of the flow; the constructor builds it in a local of the same name and stores
        /// it here so ShowDialog can start from it.
        /// </summary>
        private Flow<IWizardPressenter> startpage;

        /// <summary>
        /// Working configuration that every page edits; the constructor rebuilds it around
        /// RunningConfig.Clone() of the controller that was current when the wizard opened.
        /// </summary>
        public Configuration NewConfiguration { get; private set; }
        /// <summary>
        /// Facade being created or edited in the current pass through ConfigureFacade, shared by
        /// the find, turn-direction, naming and confirm pages.
        /// </summary>
        private Facade CurrentFacade { get; set; }
        /// <summary>
        /// Last find method chosen, handed back to ChooseFindMethod when it is revisited from
        /// MotorsPerFloor.
        /// </summary>
        private FindActuatorMethod FindMethod { get; set; }
        private bool HasUndetectableInterfaces { get; set; }
        
        /// <summary>
        /// New plus unassigned actuators from the last discovery that was not skipped; it picks the
        /// branch after Discover (0, positive or other) and the route back from later pages.
        /// </summary>
        public int newActuators;
        /// <summary>
        /// New plus unused sensor boxes from the last discovery that was not skipped; one of the
        /// conditions for showing the sensor box pages.
        /// </summary>
        public int newSensorBoxes;


        /// <summary>
        /// Number of actuators the user stated on the discovery page, used to work out how many
        /// motors are still left to place on facades.
        /// </summary>
        private int TotalNumberOfActuatorsToConfigure { get; set; }

        /// <summary>
        /// Remembers the skip choice from SensorboxWelcome so the page shows it again and
        /// ExtendDone's Prev knows the sensor pages were bypassed.
        /// </summary>
        bool SkipSensorboxConfig { get; set; }
        bool SkipActuatorConfig { get; set; }

        /// <summary>
        /// True while a disconnect or reboot error is shown; a reconnect only hides the error when
        /// it is not a reboot error.
        /// </summary>
        private bool isShowingError;
        /// <summary>
        /// True while a reboot error awaits recovery; blocks a second reboot error and keeps
        /// reconnect events from hiding it.
        /// </summary>
        private bool isShowingRecover;
        /// <summary>
        /// True from the Recover click until RecoverDiscoverEvent reports success or failure, so
        /// disconnects caused by rediscovery raise no error.
        /// </summary>
        private bool isRecoveringFromReboot;

        /// <summary>
        /// Enabled but unconfigured sensor boxes taken when leaving SensorboxEnable; SensorsSelect
        /// steps through this list by index.
        /// </summary>
        List<Hardware> Sensorboxes { get; set; }
        Hardware CurrentSensorbox { get; set; }
        /// <summary>
        /// Value of NewConfiguration.BuCo.Clone() taken each time FacadeAction is left, put back
        /// when the user goes Prev from ConfigureFacade.
        /// </summary>
        BuCo facadeTempBuCo;


        private DiscoverPressenter DiscoverP;
        /// <summary>
        /// Configuration that was current when the wizard opened; its Controller serves the
        /// discovery, test and find pages and its actuators filter the test list.
        /// </summary>
        private Configuration oldConfiguration;

        /// <summary>
        /// Requires an online BuCoController; any other controller type throws before any page is
        /// built.
        /// </summary>
        public ExtendWizardPressenter(IExtendWizardView view) : base (view)
		{
            oldConfiguration = App.MainPresenter.Configuration;
            if (!(oldConfiguration.Controller is BuCoController))
                throw new Exception(Properties.Resources.strMsgOnlineReqExtendWizard);

            NewConfiguration = new Configuration(new BuCo(null), App.MainPresenter.Controller);
            CurrentFacade = null;

            ExtendWelcomePressenter extendWelcomeP = App.Container.Resolve<ExtendWelcomePressenter>();
            // Tag 0 marks preparation pages, on which the connection-status handler ignores
            // events.
            Flow<IWizardPressenter> startpage = new Flow<IWizardPressenter>(extendWelcomeP) { Tag = 0 };
       
            EndlimitsAreSetPressenter endlimitsAreSetP = App.Container.Resolve<EndlimitsAreSetPressenter>();
            Flow<IWizardPressenter> EndlimitsAreSet = new Flow<IWizardPressenter>(endlimitsAreSetP) { Tag = 0 };

            MotorsArePoweredPressenter motorsArePoweredP = App.Container.Resolve<MotorsArePoweredPressenter>();
            Flow<IWizardPressenter> MotorsArePowered = new Flow<IWizardPressenter>(motorsArePoweredP) { Tag = 0 };

            DiscoverActuatorsPresenter DiscoverActuatorsP = App.Container.Resolve<DiscoverActuatorsPresenter>();
            Flow<IWizardPressenter> DiscoverActuators = new Flow<IWizardPressenter>(DiscoverActuatorsP) { Tag = 1 };

            DiscoverP = App.Container.Resolve<DiscoverPressenter>();
            Flow<IWizardPressenter> Discover = new Flow<IWizardPressenter>(DiscoverP) { Tag = 1 };
      
            TestActuatorsPressenter TestActuatorsP = App.Container.Resolve<TestActuatorsPressenter>();
            Flow<IWizardPressenter> TestActuators = new Flow<IWizardPressenter>(TestActuatorsP) { Tag = 2 };

            FacadeActionPresenter FacadeActionP = App.Container.Resolve<FacadeActionPresenter>();
            Flow<IWizardPressenter> FacadeAction = new Flow<IWizardPressenter>(FacadeActionP) { Tag = 3 };

            CreateFacadeInfoPressenter createFacadeInfoP = App.Container.Resolve<CreateFacadeInfoPressenter>();
            Flow<IWizardPressenter> createFacadeInfo = new Flow<IWizardPressenter>(createFacadeInfoP) { Tag = 3 };

            ConfigureFacadePressenter configureFacadeP = App.Container.Resolve<ConfigureFacadePressenter>();
            Flow<IWizardPressenter> ConfigureFacade = new Flow<IWizardPressenter>(configureFacadeP) { Tag = 3 };

            MotorsPerFloorPressenter motorsPerFloorP = App.Container.Resolve<MotorsPerFloorPressenter>();
            Flow<IWizardPressenter> MotorsPerFloor = new Flow<IWizardPressenter>(motorsPerFloorP) { Tag = 3 };

            ChooseFindMethodPressenter chooseFindMethodP = App.Container.Resolve<ChooseFindMethodPressenter>();
            Flow<IWizardPressenter> ChooseFindMethod = new Flow<IWizardPressenter>(chooseFindMethodP) { Tag = 3 };

            FindMotorsStateMinPressenter findMotorsP = App.Container.Resolve<FindMotorsStateMinPressenter>();
            Flow<IWizardPressenter> FindMotors = new Flow<IWizardPressenter>(findMotorsP) { Tag = 3 };

            TurnDirectionPresenter turnDirectionP = App.Container.Resolve<TurnDirectionPresenter>();
            Flow<IWizardPressenter> TurnDirection = new Flow<IWizardPressenter>(turnDirectionP) { Tag = 3 };

            NameMotorsPressenter nameMotorsP = App.Container.Resolve<NameMotorsPressenter>();
            Flow<IWizardPressenter> NameMotors = new Flow<IWizardPressenter>(nameMotorsP) { Tag = 3 };

            FacadeCreatedConfirmPresenter facadeCreatedConfirmP = App.Container.Resolve<FacadeCreatedConfirmPresenter>();
            Flow<IWizardPressenter> FacadeCreatedConfirm = new Flow<IWizardPressenter>(facadeCreatedConfirmP) { Tag = 5 };

            MotorsMetadataPresenter motorsMetadataP = App.Container.Resolve<MotorsMetadataPresenter>();
            Flow<IWizardPressenter> MotorsMetadata = new Flow<IWizardPressenter>(motorsMetadataP) { Tag = 3 };

            SensorBoxWelcomePresenter sensorBoxWelcomeP = App.Container.Resolve<SensorBoxWelcomePresenter>();
            Flow<IWizardPressenter> SensorboxWelcome = new Flow<IWizardPressenter>(sensorBoxWelcomeP) { Tag = 4 };

            SensorboxEnablePressenter sensorboxEnableP = App.Container.Resolve<SensorboxEnablePressenter>();
            Flow<IWizardPressenter> SensorboxEnable = new Flow<IWizardPressenter>(sensorboxEnableP) { Tag = 4 };

            SensorsSelectPresenter sensorsSelectP = App.Container.Resolve<SensorsSelectPresenter>();
            Flow<IWizardPressenter> SensorsSelect = new Flow<IWizardPressenter>(sensorsSelectP) { Tag = 4 };

            ExtendDonePressenter extendDoneP = App.Container.Resolve<ExtendDonePressenter>();
            Flow<IWizardPressenter> ExtendDone = new Flow<IWizardPressenter>(extendDoneP) { Tag = 5 };

            ExtendNothingFoundPresenter extendNothingFoundP = App.Container.Resolve<ExtendNothingFoundPresenter>();
            Flow<IWizardPressenter> ExtendNothingFound = new Flow<IWizardPressenter>(extendNothingFoundP) { Tag = 5 };




            View.NumSteps = 5;

            // Replaces the configuration made above with one around a clone of the controller's
            // running config, so wizard edits land in that clone.
            NewConfiguration = new Configuration(oldConfiguration.Controller.RunningConfig.Clone(), oldConfiguration.Controller);
            // Connection changes and controller restarts are subscribed.
            if (NewConfiguration.Controller.Monitor != null)
            {
                // Subscribed only when the controller has a Monitor; OnClose removes both handlers
                // again under the same check.
                NewConfiguration.Controller.Monitor.ControllerConnectionStatusChanged += Monitor_ControllerConnectionStatusChanged;
                NewConfiguration.Controller.Monitor.ControllersRestarted += Monitor_ControllersRestarted;
            }


            DiscoverP.ShowDiff = true;
            DiscoverP.IgnoreOldSensorBoxes = true;
            // Discovery compares against the working configuration, so the diff shows what is new
            // relative to what the wizard already holds.
            DiscoverP.OldConfiguration = NewConfiguration.BuCo;
            // Hands the static merge to the discover page, which can call it with its own BuCo,
            // IWizardView and flag.
            DiscoverP.LoadBalanceMerge = UpdateConfiguration;
            DiscoverP.Controller = oldConfiguration.Controller;
            DiscoverP.ShowSkip = true;
            // Redistribution is offered only when the configuration already has IO adapters; with
            // none, RedistributeAll is preset to true on the next line.
            DiscoverP.ShowRedistributeAll = NewConfiguration.BuCo.IOAdapters != null && NewConfiguration.BuCo.IOAdapters.Any();
            DiscoverP.View.RedistributeAll = NewConfiguration.BuCo.IOAdapters == null || !NewConfiguration.BuCo.IOAdapters.Any();
            DiscoverP.ShowGenerateNewIOKey = false;

            TestActuatorsP.Controller = oldConfiguration.Controller;

            FacadeActionP.Configuration = NewConfiguration;

            motorsMetadataP.Configuration = NewConfiguration;

            findMotorsP.Controller = oldConfiguration.Controller;

            extendDoneP.Configuration = NewConfiguration;
            extendDoneP.ConfigurationType = NewConfiguration.Type;

            /// SENSOR /// 
            sensorboxEnableP.ConfiguredSensorBoxes = NewConfiguration.BuCo.Sensorboxes.Where(sb => sb.Use).ToList();


            // Parameter value "1" means true; any other value, including one that is absent, gives
            // false. The Discover step writes the flag back.
            DiscoverActuatorsP.HasILT2Motors = NewConfiguration.GetParameter("HasILT2Motors") == "1";

            ///////////////// ------ CREATING FLOW ----- /////////////////
            this.startpage = startpage;
            startpage.SetPrevNext
            (
                () => null,
                () =>
                {
                    // Saves a named local copy before any controller work starts; OnClose reloads
                    // this "BeforeCommissioning" copy when a discovery ran and the wizard was not
                    // finished.
                    App.MainPresenter.SaveLocalCopy(NewConfiguration, "BeforeCommissioning");
                    return EndlimitsAreSet;
                }
            );
            EndlimitsAreSet.SetPrevNext
            (
                startpage,
                MotorsArePowered
            );
            MotorsArePowered.SetPrevNext
            (
                () => EndlimitsAreSet,
                () =>
                {
                    BuCoController c = NewConfiguration.Controller as BuCoController;
                    // XP controllers skip the DiscoverActuators page and go straight to general
                    // discovery; SkipDiscover is reset so an earlier skip does not carry over.
                    if (c != null && c.DeviceType == DeviceType.XP)
                    {
                        DiscoverP.View.SkipDiscover = false;
                        return Discover;
                    }
                    return DiscoverActuators;
                }
            );
            DiscoverActuators.SetPrevNext
            (
                () =>
                {
                    BuCoController c = NewConfiguration.Controller as BuCoController;
                    if (c != null && c.DeviceType == DeviceType.XP)
                    {
                        // XP controllers never passed through this page, so Prev goes back to
                        // MotorsArePowered.
                        return MotorsArePowered;
                    }
                    return DiscoverActuators;
                },
                () =>
                {
                    // Passes the motor metadata collected on this page on to the discover page.
                    DiscoverP.MotorMetadata = DiscoverActuatorsP.MotorMetadata;

                    DiscoverP.View.SkipDiscover = false;
                    return Discover;
                }
            );
            Discover.SetPrevNext
            (
                () => DiscoverActuators,
                () =>
                {
                    // SkipDiscover is reset to false whenever Discover is entered forward, so true
                    // here means the user skipped on this visit; then results are not merged and
                    // the counters keep the values of the last merged run, initially 0.
                    if (!DiscoverP.View.SkipDiscover)
                    {
                        // Example: 3 new actuators and 1 unassigned one give newActuators 4, which
                        // later routes to TestActuators.
                        newActuators = DiscoverP.NumNewActuators + DiscoverP.NumUnassignedActuators;
                        newSensorBoxes = DiscoverP.NumNewSensorBoxes + DiscoverP.NumUnusedSensorBoxes;

                        // Merges the discovered BuCo into the working one and then names the
                        // configuration objects in it.
                        UpdateConfiguration(NewConfiguration.BuCo, DiscoverP.Discovered, View, DiscoverP.View.RedistributeAll);
                        NewConfiguration.BuCo.NameConfigurationObjects();


                        /// ACTUATORS ///
                        if (DiscoverActuatorsP.HasILT2Motors)
                        {
                            NewConfiguration.SetParameter("HasILT2Motors", "1");
                        }
                        else
                        {
                            NewConfiguration.SetParameter("HasILT2Motors", "0");
                        }

                        // Tests every discovered actuator except those already in the old
                        // configuration with a ComfortZone, matched by ActuatorIDEqual.
                        TestActuatorsP.Discovered = DiscoverP.Discovered.Actuators.Except(oldConfiguration.BuCo.Actuators.Where(a => a.ComfortZone != null), new ActuatorIDEqual());



                        /// SENSOR ////
                        sensorBoxWelcomeP.NumSensorBoxes = DiscoverP.NumSensorBoxes;
                        
                        // Stored both here and on the done page, which reports it too.
                        TotalNumberOfActuatorsToConfigure = DiscoverP.UserNumActuators;
                        HasUndetectableInterfaces = DiscoverP.HasUndetectableInterfaces;

                        extendDoneP.TotalNumberOfActuatorsToConfigure = DiscoverP.UserNumActuators;
                    }





                    // If no new actuators were found, testing is skipped and leaving the wizard
                    // needs no warning. Group-based configs go straight to metadata, and
                    // facade-based ones go to facade editing.
                    if (newActuators == 0)
                    {
                        View.WarnOnClose = false;

                        // Facade-based configs go to facade editing; every other config type goes
                        // to metadata.
                        if (NewConfiguration.Type != ConfigurationType.FacadeBased)
                        {
                            return MotorsMetadata;
                        }
                        return FacadeAction;
                    }
                    else if (newActuators > 0)
                    {
                        View.WarnOnClose = true;
                        return TestActuators;
                    }
                    View.WarnOnClose = false;
                    // Reached only when newActuators is neither zero nor positive.
                    return ExtendNothingFound;
                }
            );
            TestActuators.SetPrevNext
            (
                () =>
                {
                    DiscoverP.View.SkipDiscover = false;
                    return Discover;
                },
                () =>
                {
                    // Facade-based configs show the facade info page first; others go to metadata.
                    return NewConfiguration.Type == ConfigurationType.FacadeBased ? createFacadeInfo : MotorsMetadata;
                }
            );
            createFacadeInfo.SetPrevNext
            (
                () => TestActuators,
                () => FacadeAction
            ); 
            FacadeAction.SetPrevNext
            (
                () => createFacadeInfo,
                () =>
                {
                    // Snapshot taken before every branch so that Prev from ConfigureFacade can put
                    // back the BuCo as it was when FacadeAction was left.
                    facadeTempBuCo = NewConfiguration.BuCo.Clone();
                    FacadeConfigChoice action = FacadeActionP.Action;
                    switch (action)
                    {
                        case FacadeConfigChoice.CreateNewFacade:
                             // Chained assignment clears both the wizard's and the page's facade
                             // so a new one is created.
                             configureFacadeP.IsCreateFacade = true;
                            configureFacadeP.BuCo = NewConfiguration.BuCo;
                            configureFacadeP.CurrentFacade = CurrentFacade = null;
                            return ConfigureFacade;

                        case FacadeConfigChoice.EditFacade:
                            configureFacadeP.IsCreateFacade = false;
                            configureFacadeP.BuCo = NewConfiguration.BuCo;
                            configureFacadeP.CurrentFacade = CurrentFacade = FacadeActionP.SelectedFacade;
                            return ConfigureFacade;

                        case FacadeConfigChoice.SetMetadata:
                            motorsMetadataP.Configuration = NewConfiguration;
                            return MotorsMetadata;

                        case FacadeConfigChoice.Done:
                        default:

                            /// Sensorbox ///
                            if (newSensorBoxes > 0 ||
                                DiscoverP.NumUnusedSensorBoxes > 0 ||
                                DiscoverP.NumNewSensors > 0 ||
                                DiscoverP.NumUnusedSensors > 0 ||
                                DiscoverP.OldConfiguration.Sensorboxes.Count() > 0)
                            {
                                sensorBoxWelcomeP.ShowSkip = true;
                                sensorBoxWelcomeP.Skip = SkipSensorboxConfig;
                                return SensorboxWelcome;
                            }

                            return ExtendDone;
                    }
                }
            );
            ConfigureFacade.SetPrevNext
            (
                () =>
                {
                    // Going back discards the facade edits by restoring the snapshot taken when
                    // FacadeAction was left.
                    NewConfiguration.BuCo = facadeTempBuCo;

                    // Picks the first facade of the restored BuCo, or null when it has none.
                    FacadeActionP.SelectedFacade = NewConfiguration.BuCo.Facades.FirstOrDefault();

                    return FacadeAction;
                },
                () =>
                {
                    // The facade created or edited on ConfigureFacade becomes current for all
                    // following facade pages; its X and Y are reset to 0 on each pass.
                    CurrentFacade = motorsPerFloorP.Facade = configureFacadeP.CurrentFacade;
                    CurrentFacade.X = CurrentFacade.Y = 0;

                    // Skipped discovery leaves no stated total, so the count of unassigned
                    // actuators is used instead.
                    if (DiscoverP.View.SkipDiscover)
                    {
                        motorsPerFloorP.MotorsLeftToConfigure = NewConfiguration.BuCo.UnassingedGroup.Actuators.Count();
                    }
                    else
                    {
                        // Total stated minus actuators already assigned; e.g. 10 stated, 12 in the
                        // BuCo and 5 unassigned gives 10 - (12 - 5) = 3 left.
                        motorsPerFloorP.MotorsLeftToConfigure = TotalNumberOfActuatorsToConfigure - (NewConfiguration.BuCo.Actuators.Count() - NewConfiguration.BuCo.UnassingedGroup.Actuators.Count());
                    }

                    // A facade without actuators gets its motors per floor first; one that already
                    // has actuators goes straight to choosing the find method.
                    if (CurrentFacade.Actuators.Count() < 1)
                    {
                        return MotorsPerFloor;
                    }

                    return ChooseFindMethod;
                }
            );
            MotorsPerFloor.SetPrevNext
            (
                () =>
                {
                    // Clears IsCreateFacade, so the revisited ConfigureFacade page is in the same
                    // mode that EditFacade sets.
                    configureFacadeP.IsCreateFacade = false;
                    return ConfigureFacade;
                },
                () =>
                {
                    chooseFindMethodP.Method = FindMethod;
                    return ChooseFindMethod;
                }
            );
            ChooseFindMethod.SetPrevNext
            (
                () =>
                {
                    // Mirrors the branch in ConfigureFacade's Next: back to whichever page led
                    // here.
                    return CurrentFacade.Actuators.Count() >= 1 ? ConfigureFacade : MotorsPerFloor;
                },
                () =>
                {
                    facadeCreatedConfirmP.Facade = CurrentFacade;
                    facadeCreatedConfirmP.FacadeAction = FacadeActionP.Action;
                    // The chosen method is stored in FindMethod and passed to the confirm page in
                    // one chained assignment.
                    facadeCreatedConfirmP.FindMethod = FindMethod = chooseFindMethodP.Method;

                    // Any method other than Skip runs find, turn direction and naming; Skip goes
                    // straight to the confirm page.
                    if (chooseFindMethodP.Method != FindActuatorMethod.Skip) //skip
                    {
                        findMotorsP.Facade = CurrentFacade;
                        findMotorsP.Method = FindMethod = chooseFindMethodP.Method;
                        return FindMotors;
                    }

                    return FacadeCreatedConfirm;

                }
            );
            FindMotors.SetPrevNext
            (
                () => ChooseFindMethod,
                () =>
                {
                    turnDirectionP.Configuration = NewConfiguration;
                    turnDirectionP.Facade = CurrentFacade;
                    // The turn-direction page works on the same facade and method as the find page
                    // before it.
                    turnDirectionP.Method = FindMethod;
                    return TurnDirection;
                }
            );
            TurnDirection.SetPrevNext
            (
                () =>
                {
                    findMotorsP.Facade = CurrentFacade;
                    return FindMotors;
                },
                () =>
                {
                    nameMotorsP.Facade = CurrentFacade;
                    return NameMotors;
                }
            );
            // After naming, the flow returns to FacadeAction, so each facade is one loop that ends
            // when the user picks Done there.
            NameMotors.SetPrevNext
            (
                () => TurnDirection,
                () => FacadeAction
            );
            FacadeCreatedConfirm.SetPrevNext
            (
                () =>
                {
                    // Mirrors ChooseFindMethod's Next: after Skip, back to the method choice,
                    // otherwise back to naming.
                    return chooseFindMethodP.Method != FindActuatorMethod.Skip ? NameMotors : ChooseFindMethod;
                },
                () => FacadeAction
            );
            MotorsMetadata.SetPrevNext
            (
                () =>
                {
                    // Prev depends on how this page was reached. Group-based configs came from
                    // Discover or TestActuators, and facade-based ones came through FacadeAction.
                    return NewConfiguration.Type != ConfigurationType.FacadeBased ? (DiscoverP.View.SkipDiscover ? Discover : TestActuators) : FacadeAction;
                },
                () =>
                {
                    // Facade-based configs reached metadata from FacadeAction's SetMetadata choice
                    // and return there.
                    if (NewConfiguration.Type == ConfigurationType.FacadeBased)
                        return FacadeAction;

                    /// Sensorbox ///
                    if (newSensorBoxes > 0 ||
                        DiscoverP.NumUnusedSensorBoxes > 0 ||
                        DiscoverP.NumNewSensors > 0 ||
                        DiscoverP.NumUnusedSensors > 0 ||
                        DiscoverP.OldConfiguration.Sensorboxes.Count() > 0)
                    {
                        sensorBoxWelcomeP.ShowSkip = true;
                        sensorBoxWelcomeP.Skip = SkipSensorboxConfig;
                        return SensorboxWelcome;
                    }
                    return ExtendDone;
                }
            );

            /// Sensorbox ///
            SensorboxWelcome.SetPrevNext
            (
                () =>
                {
                    // With no new actuators the actuator pages were bypassed, so Prev returns to
                    // discovery with SkipDiscover reset.
                    if (newActuators <= 0)
                    {
                        DiscoverP.View.SkipDiscover = false;
                        return Discover;
                    }
                    else
                    {
                        if (NewConfiguration.Type == ConfigurationType.FacadeBased)
                            return FacadeAction;

                        return MotorsMetadata;
                    }
                },
                () =>
                {
                    // The skip choice is stored here and on the done page; skipping goes straight
                    // to ExtendDone.
                    SkipSensorboxConfig = sensorBoxWelcomeP.Skip;
                    extendDoneP.SkipSensorboxConfig = SkipSensorboxConfig;
                    if (SkipSensorboxConfig)
                        return ExtendDone;

                    sensorboxEnableP.Configuration = NewConfiguration;
                    return SensorboxEnable;
                }
            );
            SensorboxEnable.SetPrevNext
            (
                () => SensorboxWelcome,
                () =>
                {
                    // With an empty list CurrentSensorbox is null and the flow goes straight to
                    // ExtendDone.
                    Sensorboxes = sensorboxEnableP.EnabledUnconfiguredSensorboxes.ToList();
                    CurrentSensorbox = Sensorboxes.FirstOrDefault();
                    if (CurrentSensorbox != null)
                    {
                        sensorsSelectP.Sensorbox = CurrentSensorbox;
                        sensorsSelectP.NameSensorbox = true;
                        return SensorsSelect;
                    }
                    else
                        return ExtendDone;
                }
            );
            SensorsSelect.SetPrevNext
            (
                () =>
                {
                    // Steps back one sensor box, staying on this page; from the first box (index
                    // 0), or when the current box is not in the list (index -1), it returns to
                    // SensorboxEnable.
                    int index = Sensorboxes.IndexOf(CurrentSensorbox);
                    if (index > 0)
                    {
                        CurrentSensorbox = Sensorboxes[index - 1];
                        sensorsSelectP.Sensorbox = CurrentSensorbox;
                        return SensorsSelect;
                    }
                    else
                        return SensorboxEnable;
                },
                () =>
                {
                    // Steps forward one box; e.g. with 3 boxes, Next on the box at index 2 gives
                    // 3, which is at least Count, so the flow goes to ExtendDone.
                    int index = Sensorboxes.IndexOf(CurrentSensorbox) + 1;

                    if (index >= Sensorboxes.Count)
                        return ExtendDone;

                    CurrentSensorbox = Sensorboxes[index];
                    sensorsSelectP.Sensorbox = CurrentSensorbox;
                    return SensorsSelect;
                }
            );


            // Retraces the forward route: the sensor pages if they were shown, otherwise the last
            // actuator page, otherwise discovery.
            ExtendDone.SetPrevNext
            (
                () =>
                {
                    /// Sensorbox //// 

                    if (newSensorBoxes > 0 ||
                        DiscoverP.NumUnusedSensorBoxes > 0 ||
                        DiscoverP.NumNewSensors > 0 ||
                        DiscoverP.NumUnusedSensors > 0 ||
                        DiscoverP.OldConfiguration.Sensorboxes.Count() > 0)
                    {
                        //// SENSORBOX /////
                        if (SkipSensorboxConfig)
                            return SensorboxWelcome;
                        else if (Sensorboxes.Count > 0)
                            return SensorsSelect;
                        else
                            return SensorboxEnable;
                    }

                    if (newActuators > 0)
                    {
                        /// Actuator ///
                        if (NewConfiguration.Type == ConfigurationType.FacadeBased)
                            return FacadeAction;

                        return MotorsMetadata;
                    }


                    DiscoverP.View.SkipDiscover = false;
                    return Discover;
                },
                () =>
                {
                    // Starts the monitor threads, if the controller has a Monitor, before the
                    // wizard is hidden and marked successful.
                    if (NewConfiguration.Controller.Monitor != null)
                        NewConfiguration.Controller.Monitor.StartThreads();

                    View.WarnOnClose = false;
                    View.Visible = false;
                    Successful = true;

                    // Next yields no page, as the start page's Prev does.
                    return null;
                }
            );
            // The nothing-found page can only go back to discovery.
            ExtendNothingFound.SetPrevNext(Discover, null);

            View.ErrorAbortClicked += View_ErrorAbortClicked;
            View.ErrorRecoverClicked += View_ErrorRecoverClicked;
            View.ErrorSaveClicked += View_ErrorSaveClicked;
        }

        #region Events
        /// <summary>
        /// Ignores events when no page is current or the page is in stage 0. A reconnect hides only
        /// a disconnect error, never a pending reboot error; a disconnect shows an error unless a
        /// reboot recovery is running.
        /// </summary>
        void Monitor_ControllerConnectionStatusChanged(IBuCoStateMonitor monitor, IBuCoController controller, bool isConnected)
        {
            if (Current == null)
                return;
            int state = (int)Current.Tag;
            if (state < 1)
                return;

            if (isConnected)
            {
                if (isShowingError && !isShowingRecover)
                {
                    View.HideError();
                    isShowingError = false;
                }
            }
            else if (!isRecoveringFromReboot)
            {
                View.ShowDisconnectError();
                isShowingError = true;
            }
        }

        /// <summary>
        /// A restart needs recovery except on a stage 1 DiscoverPressenter page whose Discovered is
        /// still null. The reboot error is shown only once until recovery clears isShowingRecover.
        /// </summary>
        void Monitor_ControllersRestarted(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
        {
            if (Current == null)
                return;

            bool needs = false;

            int state = (int)Current.Tag;
            if (state == 1 && Current.Value is DiscoverPressenter)
            {
                DiscoverPressenter dp = Current.Value as DiscoverPressenter;
                if (dp.Discovered != null)
                    needs = true;
            }
            else
                needs = true;

            if (needs && !isShowingRecover)
            {
                View.ShowRebootError();
                isShowingError = true;
                isShowingRecover = true;
            }
        }


        /// <summary>
        /// Saves the working BuCo to the path the view returns, wrapped in a new Configuration
        /// around its clone; a null path saves nothing.
        /// </summary>
        void View_ErrorSaveClicked(object sender, EventArgs e)
        {
            if (Current == null)
                return;

            int state = (int)Current.Tag;

            string path = View.GetErrorSavePath();
            if (path == null)
                return;

            Configuration current = new Configuration(NewConfiguration.BuCo.Clone(), NewConfiguration.Controller);
            BuCo.SaveConfig(current.BuCo, path);
        }

        /// <summary>
        /// Rediscovers on a background thread, which does not keep the process alive, with
        /// RecoverDiscoverEvent as progress callback. The flag is set before the thread starts so
        /// disconnects during rediscovery stay silent, and a non-null result is reported as success
        /// here as well.
        /// </summary>
        void View_ErrorRecoverClicked(object sender, EventArgs e)
        {
            View.ShowRecoverStarted();
            isRecoveringFromReboot = true;

            new Thread(delegate()
                {
                    BuCo discovered = NewConfiguration.Controller.Discover(RecoverDiscoverEvent);
                    if (discovered != null)
                        RecoverDiscoverEvent(NewConfiguration.Controller, ZalnoTo.DiscoverProgress.DiscoverSuccess, 1, 1);
                }) { IsBackground = true }.Start();
        }

        void View_ErrorAbortClicked(object sender, EventArgs e)
        {
            View.Visible = false;
        }
        #endregion


        /// <summary>
        /// Called from the recovery thread, so view changes go through View.Dispatch. Failure ends
        /// the recovery but leaves the error flags set; success clears all three flags. Other
        /// progress values are ignored.
        /// </summary>
        void RecoverDiscoverEvent(IBuCoController sender, DiscoverProgress progress, int step, int ofstep)
        {
            switch (progress)
            {
                case ZalnoTo.DiscoverProgress.DiscoverFailed:
                    View.Dispatch(delegate
                    {
                        View.ShowRecoverFailed();
                    });
                    isRecoveringFromReboot = false;
                    break;
                case ZalnoTo.DiscoverProgress.DiscoverSuccess:
                    View.Dispatch(delegate
                    {
                        View.ShowRecoverSuccessful();
                        View.HideError();
                    });
                    isRecoveringFromReboot = false;
                    isShowingError = false;
                    isShowingRecover = false;
                    break;
            }
        }

        public bool ShowDialog(IView owner)
        {
            return ShowDialog(owner, startpage);
        }

        /// <summary>
        /// Unsubscribes from the monitor first, then runs the unblock, block reset and clearing of
        /// commissioning and balance config under a progress display.
        /// </summary>
        protected override void OnClose()
        {
			base.OnClose();
            
			if (NewConfiguration.Controller != null)
            {
                if (NewConfiguration.Controller.Monitor != null)
                {
                    NewConfiguration.Controller.Monitor.ControllerConnectionStatusChanged -= Monitor_ControllerConnectionStatusChanged;
                    NewConfiguration.Controller.Monitor.ControllersRestarted -= Monitor_ControllersRestarted;
                }

                App.MainPresenter.ShowProgress(null, delegate()
                    {
                        NewConfiguration.Controller.UnBlock(Configuration.BuCo.UnassingedGroup, ClientBlockType.WizardBlock);
                        NewConfiguration.Controller.BlockReset(null, ClientBlockType.WizardBlock, true);
                        NewConfiguration.Controller.ClearConfig(ConfigDatabase.Commissioning, true);
                        NewConfiguration.Controller.ClearConfig(ConfigDatabase.Balance, true); 
                    });
            }

            // Unsuccessful means Next on ExtendDone was never taken; the saved copy is reloaded
            // only when the discover page has a result.
            if (!Successful && DiscoverP.Discovered != null) // if was canceled by user
            {
                App.MainPresenter.LoadLocalCopy(App.MainPresenter.View, NewConfiguration.BuildingName, "BeforeCommissioning", false, true);
            }
        }

        /// <summary>
        /// Merges from into config through view.BeginDispatch. Actuators absent from config are
        /// added as copies; existing ones get their HardwareID updated only when redistribute is
        /// set. IPIOs and sensor boxes (by ID, with their sensors) are added as copies when
        /// missing. Actuator hardware that matches gets its RSSI values overwritten, and unmatched
        /// entries are added as the same instances without Copy.
        /// </summary>
        public static void UpdateConfiguration(BuCo config, BuCo from, IWizardView view, bool redistribute)
        {
            view.BeginDispatch(
            delegate()
            {
                foreach (Actuator actuator in from.Actuators.ToList())
                {
                    // Contains and the First call below use Equals, so an existing actuator is
                    // matched with the one from from by that comparison.
                    if (!config.Actuators.Contains(actuator))
                        config.Actuators.Add(actuator.Copy(config));
                    else if (redistribute)
                    {
						log.Info("Analyse;redistribution;Set act;" + config.Actuators.First(a => a.Equals(actuator)).ID + ";to hard;" + actuator.HardwareID);
                        config.Actuators.First(a => a.Equals(actuator)).HardwareID = actuator.HardwareID;
                    }
                }

                // Except adds only IPIOs that config does not already hold, each copied into
                // config.
                foreach (IPIO ipio in from.IPIOs.Except(config.IPIOs))
                {
                    config.IPIOs.Add(ipio.Copy(config));
                }

                // Hardware is matched by ID; a new box brings all its sensors with it, each copied
                // into config.
                foreach (Hardware sb in from.Hardware.Where(s1 => !config.Hardware.Any(s2 => s2.ID == s1.ID)).ToList())
                {
                    config.Hardware.Add(sb.Copy(config));
                    foreach (Sensor sensor in sb.Sensors)
                        config.Sensors.Add(sensor.Copy(config));
                }

                foreach (ActuatorHardware ha in from.ActuatorHardware.ToList())
                {
                    // Matched by Equals; only the six RSSI values are copied onto an existing
                    // entry.
                    ActuatorHardware target = config.ActuatorHardware.FirstOrDefault(h => h.Equals(ha));
                    if (target != null)
                    {
                        target.Rssi1 = ha.Rssi1;
                        target.Rssi2 = ha.Rssi2;
                        target.Rssi3 = ha.Rssi3;
                        target.Rssi_Nr1 = ha.Rssi_Nr1;
                        target.Rssi_Nr2 = ha.Rssi_Nr2;
                        target.Rssi_Nr3 = ha.Rssi_Nr3;
                    }
                    else
                        config.ActuatorHardware.Add(ha);
                }
            });
        }
    }
}
