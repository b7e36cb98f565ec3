/*
 * Runs a wizard that replaces an actuator, remote, IPIO, BuCo or sensor in the building
 * configuration. The constructor works on a copy of the main configuration and saves a local copy
 * of it. It then resolves each page presenter from the container, wraps each in a Flow node and
 * wires every node's previous/next lambdas, so that choices made on one page are passed forward
 * into later presenters, above all ReplaceDoneP. The ShowDialog entry points preset the replace
 * type and old item, then start the flow at a chosen page; callers read the outcome from
 * ReplaceDoneP and Successful after the dialog returns. OnClose reloads the saved copy when the
 * wizard ends unsuccessfully after a discover has produced results.
 */
using System;
using Unity;
using System.Linq;
using ZalnoTo;
using ZalnoTo.DomainModel;

using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using Utilities;


namespace BuCoClient.Presenters.Wizard
{
    public class ReplaceWizardPresenter : WizardPresenterBase<IReplaceWizardView>
    {
        #region Members

        Flow<IWizardPressenter> startpage;

        /// <summary>
        /// Presenters and flows kept as fields are the ones the ShowDialog entry points start at or
        /// preset; the rest live only as locals captured by the transition lambdas.
        /// </summary>
        ReplaceTypePresenter ReplaceTypeP;
        Flow<IWizardPressenter> ReplaceTypeF;

        RemoteSelectPresenter RemoteSelectP;
        Flow<IWizardPressenter> RemoteSelect;
        Flow<IWizardPressenter> RemoteDiscover;
        RemoteDiscoverPresenter RemoteDiscoverP;

        Flow<IWizardPressenter> Discover;
        DiscoverPressenter DiscoverP;

        Flow<IWizardPressenter> ActuatorSelect;
        ActuatorSelectPresenter NewActuatorSelectP;

        /// <summary>
        /// Collects the old and new item chosen along each branch; ShowDialogReplaceActuator and
        /// ShowDialogReplaceRemote read their results from it after the dialog closes.
        /// </summary>
        ReplaceDonePresenter ReplaceDoneP;

        Flow<IWizardPressenter> ReplaceBuCoInfo;

        Flow<IWizardPressenter> DiscoverIPIO;
        DiscoverPressenter DiscoverIPIOP;

        // The copy saved on opening, by its own building name: a main window reload replaces Configuration.
        Configuration before;
        #endregion


        public ReplaceWizardPresenter(IReplaceWizardView view)
            : base(view)
        {
            // Copy configuration to avoid modifying the original
            var cfg = App.MainPresenter.Configuration;
            // Only the BuCo is cloned; the controller object is shared with the main
            // configuration, so page edits to the BuCo stay in the copy.
            Configuration = new Configuration(cfg.BuCo.Clone(), cfg.Controller);
            // A discover commits to the BuCo: OnClose reloads this copy when the wizard is cancelled
            // after one.
            before = Configuration;
            // Saved under the building name of this copy, which is the same name OnClose passes
            // when it reloads.
            App.MainPresenter.SaveLocalCopy(before, "BeforeCommissioning");

            /* Instanciate wizard transitions */
            ReplaceTypeP = App.Container.Resolve<ReplaceTypePresenter>();
            ReplaceTypeF = new Flow<IWizardPressenter>(ReplaceTypeP) { Tag = 0 };

            var ActuatorSelectP = App.Container.Resolve<ActuatorSelectPresenter>();
            ActuatorSelect = new Flow<IWizardPressenter>(ActuatorSelectP) { Tag = 1 };

            DiscoverP = App.Container.Resolve<DiscoverPressenter>();
            Discover = new Flow<IWizardPressenter>(DiscoverP) { Tag = 2 };

            NewActuatorSelectP = App.Container.Resolve<ActuatorSelectPresenter>();
            var NewActuatorSelect = new Flow<IWizardPressenter>(NewActuatorSelectP) { Tag = 1 };

            RemoteSelectP = App.Container.Resolve<RemoteSelectPresenter>();
            RemoteSelect = new Flow<IWizardPressenter>(RemoteSelectP) { Tag = 1 };

            RemoteDiscoverP = App.Container.Resolve<RemoteDiscoverPresenter>();
            RemoteDiscover = new Flow<IWizardPressenter>(RemoteDiscoverP) { Tag = 2 };

            var ReplaceSensorInfoP = App.Container.Resolve<ReplaceSensorInfoPresenter>();
            var ReplaceSensorInfo = new Flow<IWizardPressenter>(ReplaceSensorInfoP) { Tag = 3 };

            DiscoverIPIOP = App.Container.Resolve<DiscoverPressenter>();
            DiscoverIPIO = new Flow<IWizardPressenter>(DiscoverIPIOP) { Tag = 1 };

            var IPIOSelectP = App.Container.Resolve<IPIOSelectPresenter>();
            var IPIOSelect = new Flow<IWizardPressenter>(IPIOSelectP) { Tag = 2 };

            var IPIO2SelectP = App.Container.Resolve<IPIOSelectPresenter>();
            var IPIO2Select = new Flow<IWizardPressenter>(IPIO2SelectP) { Tag = 3 };
            var IPIOReplaceErrorP = App.Container.Resolve<IPIOReplaceErrorPresenter>();
            var IPIOReplaceError = new Flow<IWizardPressenter>(IPIOReplaceErrorP) { Tag = 4 };

            ReplaceDoneP = App.Container.Resolve<ReplaceDonePresenter>();
            var ReplaceDone = new Flow<IWizardPressenter>(ReplaceDoneP) { Tag = 3 };
            var ReplaceBuCoInfoP = App.Container.Resolve<ReplaceBuCoInfoPresenter>();
            ReplaceBuCoInfo = new Flow<IWizardPressenter>(ReplaceBuCoInfoP) { Tag = 2 };

            /* Configure wizard */
            View.NumSteps = 2;
            // Default end page; the type page's next lambda resets it for every branch, because
            // the BuCo and sensor branches end on their info pages instead.
            Last = ReplaceDone;

            /* Inject common dependencies */
            ReplaceTypeP.Configuration = Configuration;

			// Unlike the other pages, the old-actuator page gets the main presenter's
			// configuration, cfg, rather than the copy.
			ActuatorSelectP.Configuration = cfg;

            NewActuatorSelectP.Configuration = Configuration;
            // The new actuator is chosen only among unassigned actuators.
            NewActuatorSelectP.SelectType = ActuatorSelectType.Unassigned;

            RemoteSelectP.Configuration = Configuration;

            DiscoverP.Configuration = Configuration;
            DiscoverP.LoadBalanceMerge = ExtendWizardPressenter.UpdateConfiguration;
            DiscoverP.Controller = Configuration.Controller;
            DiscoverP.ViewStyle = DiscoverViewStyle.Actuator;
            DiscoverP.ShowSkip = true;
            DiscoverP.ShowRedistributeAll = false;
            DiscoverP.ShowGenerateNewIOKey = false;
            // Both discover pages get the copy's BuCo as their old configuration, captured here
            // once.
            DiscoverP.OldConfiguration = Configuration.BuCo;
            DiscoverP.ShowDiff = true;
            DiscoverP.SkipConfirmActuators = true;

            DiscoverIPIOP.Controller = Configuration.Controller;
            DiscoverIPIOP.OldConfiguration = Configuration.BuCo;
            DiscoverIPIOP.LoadBalanceMerge = ExtendWizardPressenter.UpdateConfiguration;
            DiscoverIPIOP.SkipConfirmActuators = true;
            DiscoverIPIOP.ViewStyle = DiscoverViewStyle.Ipio;

            RemoteDiscoverP.Configuration = Configuration;

            IPIOSelectP.Configuration = Configuration;

            IPIO2SelectP.Configuration = Configuration;
            // Its Configuration is swapped for the discovered one in DiscoverIPIO's next lambda,
            // so this page lists the newly found IPIOs.
            IPIO2SelectP.ShowsReplacing = true;

            ReplaceDoneP.Configuration = Configuration;




            /* Setup wizard flow */

            /* Start page */
            startpage = ReplaceTypeF;

            // The type page has no previous page. Its next lambda picks the branch; for example
            // IPIO with SkipDiscover set goes straight to IPIOSelect, whose previous lambda then
            // returns to this page. An unknown type returns this page, so the wizard stays put.
            ReplaceTypeF.SetPrevNext(
                Flow<IWizardPressenter>.NullCond,

                /* If actuator => Actuator Select */
                /* If remote => Remote Select */
                /* If iPIO => IPIO Discover */
                /* If BuCo => BuCo Info */
                /* If Sensor => Sensor Info */
                () =>
                {
                    // Reset on every pass because the BuCo and sensor cases change Last; going
                    // back and choosing Actuator after BuCo must end on ReplaceDone again.
                    Last = ReplaceDone;
                    ReplaceDoneP.Type = ReplaceTypeP.Type;
                    switch (ReplaceTypeP.Type)
                    {
                        case ReplaceType.Actuator:
                            return ActuatorSelect;
                        case ReplaceType.Remote:
                            return RemoteSelect;
                        case ReplaceType.IPIO:
                            return ReplaceTypeP.SkipDiscover ? IPIOSelect : DiscoverIPIO;
                        case ReplaceType.BuCo:
                            Last = ReplaceBuCoInfo;
                            return ReplaceBuCoInfo;
                        case ReplaceType.Sensor:
                            Last = ReplaceSensorInfo;
                            return ReplaceSensorInfo;
                        default:
                            return ReplaceTypeF;
                    }
                } );


            ActuatorSelect.SetPrevNext(
                () => ReplaceTypeF,
                () =>
                {
                    ReplaceDoneP.OldActuator = ActuatorSelectP.SelectedActuator;
                    // Cleared so that the skip path, which bypasses Discover, does not show
                    // results left from an earlier discover.
                    NewActuatorSelectP.Discovered = null;
                    return ReplaceTypeP.SkipDiscover ? NewActuatorSelect : Discover;
                }
            );

            Discover.SetPrevNext(
                () => ActuatorSelect,
                () =>
                {
                    // Hands the discover result to the new-actuator page as its list source.
                    NewActuatorSelectP.Discovered = DiscoverP.Discovered;
                    return NewActuatorSelect;
                }
            );

            NewActuatorSelect.SetPrevNext(
                () => Discover,
                () =>
                {
                    ReplaceDoneP.NewActuator = NewActuatorSelectP.SelectedActuator;
                    return ReplaceDone;
                }
            );

            RemoteSelect.SetPrevNext(
                () => ReplaceTypeF,
                () =>
                {
                    ReplaceDoneP.OldRemote = RemoteSelectP.SelectedRemote;
                    RemoteDiscoverP.OldRemote = RemoteSelectP.SelectedRemote;
                    return RemoteDiscover;
                }
            );

            RemoteDiscover.SetPrevNext(
                () => RemoteSelect,
                () =>
                {
                    // If FindRemote finds nothing, NewRemote is left unchanged and the wizard
                    // still advances to ReplaceDone.
                    Remote overwrite = null;
                    // FindRemote may return a remote that is already in the configuration. If so,
                    // the technician must confirm that its settings are overwritten, and declining
                    // stays on this page without keeping the remote.
                    if (Configuration.Controller.FindRemote(RemoteDiscoverP.DiscoveredRemoteID, Configuration.BuCo, out overwrite))
                    {
                        // The match is looked up by ID in the copy; when FindRemote matched but
                        // the copy holds no remote with that ID, no question is asked and the
                        // remote is taken directly.
                        var existing = Configuration.BuCo.Remotes.FirstOrDefault(r => r.ID == overwrite.ID);
                        if (existing != null)
                        {
                            if (!View.AskReplaceOverwriteRemoteConfig(ReplaceDoneP.OldRemote.Name, existing.Name))
                                return this.RemoteDiscover;
                        }
                        ReplaceDoneP.NewRemote = overwrite;
                    }
                    return ReplaceDone;
                }
            );

            // A null next ends the wizard here; Last points at this page for the sensor branch,
            // set in the type page's next lambda.
            ReplaceSensorInfo.SetPrevNext(
                () => ReplaceTypeF,
                () => null
            );

            DiscoverIPIO.SetPrevNext(
                () => ReplaceTypeF,
                () => 
                {
                    // Merges discovered records into the copy without duplicates: hardware by ID,
                    // actuator hardware by the ActuatorID and HardwareID pair. For example, with
                    // discovered hardware IDs 5 and 7 and the copy holding 5, only a copy of 7 is
                    // added, re-parented to the copy's BuCo.
                    if (DiscoverIPIOP.Discovered != null)
                    {
                        foreach (var hw in DiscoverIPIOP.Discovered.Hardware)
                        {
                            // If hardware doesn't exist in existing BuCo, add it
                            if (!Configuration.BuCo.Hardware.Any(h => h.ID == hw.ID))
                                Configuration.BuCo.Hardware.Add(hw.Copy(Configuration.BuCo));
                        }

                        foreach (var acthw in DiscoverIPIOP.Discovered.ActuatorHardware)
                        {
                            // If ActuatorHardware doesn't exist in existing BuCo, add it (based on ActuatorID and HardwareID)
                            if (!Configuration.BuCo.ActuatorHardware.Any(ahw => ahw.ActuatorID == acthw.ActuatorID && ahw.HardwareID == acthw.HardwareID))
                                Configuration.BuCo.ActuatorHardware.Add(acthw.Copy());
                        }
                    }
                    // Switch to new configuration
                    IPIO2SelectP.Configuration = new Configuration(DiscoverIPIOP.Discovered, Configuration.Controller);
                    // Set ignore IPIOs to all previously configured
                    IPIOSelectP.IgnoreIPIOs = Configuration.BuCo.IPIOs.Where(i => i.IsBuCo);

                    return IPIOSelect;
                }
            );

            IPIOSelect.SetPrevNext(
                () => ReplaceTypeP.SkipDiscover ? ReplaceTypeF : DiscoverIPIO,
                () => 
                {
                    // Hides the IPIO chosen as old from the second page, so the same IPIO cannot
                    // be picked as its own replacement.
                    IPIO2SelectP.IgnoreIPIOs = new[] { IPIOSelectP.SelectedIPIO };
                    // The chained assignment gives the old IPIO to both the done page and the
                    // error page.
                    ReplaceDoneP.OldIPIO = IPIOReplaceErrorP.OldIPIO = IPIOSelectP.SelectedIPIO;
                    return IPIO2Select; 
                }
            );


            IPIO2Select.SetPrevNext(
                () => IPIOSelect,
                () => 
                {
                    ReplaceDoneP.NewIPIO = IPIOReplaceErrorP.NewIPIO = IPIO2SelectP.SelectedIPIO;
                    // HasErrors is read after both old and new IPIO are set on the error page, so
                    // the check sees the chosen pair.
                    if (IPIOReplaceErrorP.HasErrors)
                        return IPIOReplaceError;
                    else
                        return ReplaceDone;
                }
            );

            IPIOReplaceError.SetPrevNext(
                () => IPIO2Select,
                () => ReplaceDone
            );


            ReplaceBuCoInfo.SetPrevNext(
                () => ReplaceTypeF,
                () => null
            );

            // Back from the done page follows the branch taken. BuCo and sensor return null, but
            // those branches end on their info pages and do not reach ReplaceDone.
            ReplaceDone.SetPrevNext(
                () =>
                {

                    if (ReplaceTypeP.Type == ReplaceType.Actuator)
                        return NewActuatorSelect;
                    if (ReplaceTypeP.Type == ReplaceType.Remote)
                        return RemoteDiscover;
                    if (ReplaceTypeP.Type == ReplaceType.IPIO)
                        return IPIOReplaceErrorP.HasErrors ? IPIOReplaceError : IPIO2Select;
                    return null;

                },

                () =>
                {
                    // Finishing on the done page is the only place in this class that sets
                    // Successful to true.
                    Successful = true;
                    return null;
                }
            );
        }

        public void ShowDialog(IView owner)
        {
            // Full wizard starting at the type page; the branch comes from the user's choice.
            ShowDialog(owner, ReplaceTypeF);
        }

        public Actuator ShowDialogReplaceActuator(IView owner, Actuator act, BuCo buco)
        {
            // Presets the actuator branch directly because the type page, whose next lambda
            // normally sets these, is skipped.
            ReplaceDoneP.Type = ReplaceTypeP.Type = ReplaceType.Actuator;
            ReplaceDoneP.SkipUpload = true;
            DiscoverP.OldActuator = act;
            NewActuatorSelectP.OldActuator = act;

            NewActuatorSelectP.SelectType = ActuatorSelectType.Unassigned;
            if (act != null)
            {
                // With a known actuator the wizard starts at Discover and hides that actuator from
                // the new-actuator list; without one it starts at ActuatorSelect so the user picks
                // it.
                NewActuatorSelectP.HideActuators = new[] { act };
                ReplaceDoneP.OldActuator = act;
                ShowDialog(owner, Discover);
            }
            else
            {
                ReplaceDoneP.OldActuator = null;
                ShowDialog(owner, ActuatorSelect);
            }

            // A replacement is built only when the wizard finished and both actuators are known;
            // cancelling returns null.
            if (Successful && ReplaceDoneP.OldActuator != null && ReplaceDoneP.NewActuator != null)
                return Actuator.Replace(ReplaceDoneP.OldActuator, ReplaceDoneP.NewActuator);
            return null;
        }


        public Remote ShowDialogReplaceRemote(IView owner, Remote remote)
        {
            ReplaceDoneP.Type = ReplaceTypeP.Type = ReplaceType.Remote;

            if (remote != null)
            {
                // A known remote skips the selection page; both the done page and the discover
                // page need it as the old remote.
                ReplaceDoneP.OldRemote = RemoteDiscoverP.OldRemote = remote;

                ShowDialog(owner, RemoteDiscover);
            }
            else
            {
                ReplaceDoneP.OldRemote = null;
                ShowDialog(owner, RemoteSelect);
            }
            // Returns null when no discovered remote matched or nothing was chosen. The main
            // configuration is reloaded after the upload, so the remote is taken from it by ID.
            return ReplaceDoneP.NewRemote == null ? null : App.MainPresenter.Configuration.BuCo.Remotes.FirstOrDefault(r => r.ID == ReplaceDoneP.NewRemote.ID);
        }

        public bool ShowDialogReplaceBuCo(IView owner)
        {
            ReplaceDoneP.Type = ReplaceTypeP.Type = ReplaceType.BuCo;
            // Set here because the type page's next lambda, which normally points Last at the info
            // page, is not run when starting directly on it.
            Last = ReplaceBuCoInfo;
            ShowDialog(owner, ReplaceBuCoInfo);
            return Successful;
        }

        public bool ShowDialogReplaceSubCo(IView owner)
        {
            ReplaceDoneP.Type = ReplaceTypeP.Type = ReplaceType.IPIO;
            // Starts at DiscoverIPIO with Last still ReplaceDone from the constructor;
            // IPIOSelect's back step still depends on ReplaceTypeP.SkipDiscover.
            ShowDialog(owner, DiscoverIPIO);
            return Successful;
        }
        protected override void OnClose()
        {
            base.OnClose();
            // Base close runs first. The saved copy is reloaded only if the wizard did not finish
            // and a discover returned results; for example, cancelling after Discover reloads,
            // while cancelling on the type page does not.
            if (!Successful && (DiscoverP.Discovered != null || DiscoverIPIOP.Discovered != null))
                App.MainPresenter.LoadLocalCopy(App.MainPresenter.View, before.BuildingName, "BeforeCommissioning", false, true);
        }



    }
}
