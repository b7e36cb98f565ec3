/*
 * Declares the wizards home window. The Is flags describe the configuration and connection state
 * for the view to show, and each GoToAction event reports which wizard or list the user opened.
 * Show, MinimizeView and NormalizeView control the window itself.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public interface IWizardsHomeView : IView
    {
        Configuration Configuration { get; set; }
        event GoToAction MakeProjectClick;
        event GoToAction LoadProjectClick;
        event GoToAction EditProjectClick;
        event GoToAction ShowConnectClick;
        event GoToAction ShowSystemLogs;
        event GoToAction ShowSensorLogs;
        event GoToAction ShowManageRemotes;
        event GoToAction ShowAddRemote;
        event GoToAction ShowReplaceRemote;
        event GoToAction ShowAddSensor;
        event GoToAction ShowManageSensors;

        bool IsLocal { get; set; }
        bool IsNotConnected { get; set; }
        bool IsVirgin { get; set; }
        bool IsServiceExpire { get; set; }
        /// <summary>
        /// IsServiceExpire and IsServiceAlreadyExpired are separate flags, so the caller sets each
        /// one on its own.
        /// </summary>
        bool IsServiceAlreadyExpired { get; set; }
        bool IsErrors { get; set; }
        bool IsNoSensors { get; set; }
        bool IsUnassignedMotors { get; set; }
        bool IsUnassignedMotorsGroupBased { get; set; }
        bool IsNoGroups { get; set; }
        bool IsNoRemotes { get; set; }

        void Show(IView owner);

        void ShowConnect();
        void ShowConfigurationVirgin();

        void ShowConnected();

        void MinimizeView();
        void NormalizeView();
        /// <summary>
        /// Returns the user's yes or no answer as a bool.
        /// </summary>
        bool AskDeleteOldConfig();

        /// <summary>
        /// Closed is a plain EventHandler, unlike the GoToAction navigation events above it.
        /// </summary>
        event EventHandler Closed;
    }
}
