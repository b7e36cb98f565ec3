using System;
using System.Collections.Generic;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoMonitor.Views.Interfaces
{
    /// <summary>
    /// Main window of the monitor; the presenter hands it the controller, the configuration and
    /// the monitored states.
    /// </summary>
    interface IMainView
    {
        void Show();
        IBuCoController Controller { get; set; }
        BuCo BuCo { get; set; }
        IEnumerable<IPIO> SubCos { get; set; }
        IEnumerable<CommandState> CommandStates { get; set; }
        /// <summary>
        /// Runs the action on the view's thread.
        /// </summary>
        void Dispatch(Action act);
    }
}
