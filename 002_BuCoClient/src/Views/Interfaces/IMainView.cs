/*
 * Contract for the main window. It hosts the active main view, a side panel and an expander. It
 * reflects the wait, error, major alarm and online states, and raises one event for each menu
 * command. Callers get decisions through its Ask, Confirm and Warn methods. Long work runs through
 * ShowProgress, and queued actions through BeginDispatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using BuCoClient.AnimeoServiceReference;
using BuCoClient.EventHandlers;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Views.Interfaces {
    public interface IMainView: IView {
        IView ActiveMainView { get; set;}
        IEnumerable<MainViewContainer> MainViewCollection { get; set; }
        IView Side { get; set;}
        IView Expander { get; set;}
        bool WaitCursor { get; set;}
        bool HasError { get; set;}
        bool IsMajorAlarmActive { get; set; }
        bool IsOnline { get; set; }
        Configuration Configuration { get; set; }

        /// <summary>
        /// Closing is a CancelEventHandler, so a handler can set Cancel to keep the window open.
        /// </summary>
        event CancelEventHandler Closing;
        event EventHandler Closed;
        event MainViewAction OpenWizardsHome;
        event MainViewAction OpenConToBuco;
        event MainViewAction DisconnectBuco;
        event MainViewAction AboutClick;
        event MainViewAction SaveConfigurationClick;
        event MainViewAction LoadConfigurationClick;
        event MainViewAction MakeConfigurationClick;
        event MainViewAction ExtendConfigurationClick;
        event MainViewAction OpenRemoteView;
        event MainViewAction OpenLogsView;
        event MainViewAction OpenMotorsView;
        event MainViewAction OpenAddRemoteWiz;
        event MainViewAction OpenAddSysSensorWiz;
        event MainViewAction OpenFunctionsView;
        event MainViewAction UpLoadConfiguration;
        event MainViewAction RevertRunningConfig;
        event MainViewAction OpenReplaceWizard;
        event MainViewAction OpenReplaceActuatorWizard;
        event MainViewAction OpenReplaceRemoteWizard;
        event MainViewAction OpenReplaceSubCoWizard;
        event MainViewAction OpenReplaceBuCoWizard;
        /// <summary>
        /// The hardware request passes the IModelObject itself as the event argument.
        /// </summary>
        event EventHandler<IModelObject> OpenHardwareView;
        event MainViewAction ShowBuCoUpdates;
        event MainViewAction RecoverConfiguration;
        event MainViewAction OpenCoordinatesView;
        event MainViewAppModeAction SetApplicationMode;
        /// <summary>
        /// Item properties are requested with the object wrapped in GenericEventArgs.
        /// </summary>
        event EventHandler<GenericEventArgs<IModelObject>> ItemProperties;

        string GetSavePath();
        /// <summary>
        /// The flag selects the backup folder variant of the load location.
        /// </summary>
        string GetLoadPath(bool BackUpFolder);
        void DisplayError(ClientErrorType error, string additionalInfo);
        bool AskUploadConfigToBuCo();

        /// <summary>
        /// Takes the configuration's commit number and the BuCo's commit number, and returns a bool
        /// answer.
        /// </summary>
        bool ConfirmCommitNumbersMissmatch(int configCN, int bucoCN);

        /// <summary>
        /// The string passed in describes the other client's configure mode state.
        /// </summary>
        bool WarnOtherClientInConfigureMode(string configureModeString);
        void WarnOtherClientTakenConfigMode(string configureModeString);

        bool WarnOtherClientMaintMode(string configureModeString);

        void ShowUploadFailed();
        bool BuCoCommitNumberChangedReload();

        bool AskThrowAwayLocalChanges();

        bool WarnUploadBuCoIDMissmatch();

        /// <summary>
        /// localPath is passed by ref, so the view can hand back a changed path along with the
        /// chosen action; showDiscard controls whether discarding is offered.
        /// </summary>
        ClientSaveAction AskConfigSaveAction(ref string localPath, bool showDiscard);
        /// <summary>
        /// Takes the work as a ThreadStart, the parameterless delegate type used for thread entry
        /// points.
        /// </summary>
        void ShowProgress(IView owner, ThreadStart work);

        /// <summary>
        /// VersionInfo is the type returned by IAnimeoService.CheckForBuCoClientUpdate and
        /// CheckForBuCoFirmwareUpdate.
        /// </summary>
        bool AlertNewClientVersion(VersionInfo newVersion);
        /// <summary>
        /// allowUserToUpgrade sets whether the notice offers the upgrade, and the bool result is
        /// the user's answer.
        /// </summary>
        bool NotifyUserNewBuCoVersion(VersionInfo newVersion, bool allowUserToUpgrade);

        void NotifyUserCredentialsWrongLevel(string user);
        /// <summary>
        /// Takes an Action to be scheduled rather than run inline.
        /// </summary>
        void BeginDispatch(Action act);
    }
}
