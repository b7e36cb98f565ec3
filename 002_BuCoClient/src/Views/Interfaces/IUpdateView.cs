/*
 * Defines a view that runs a BuCo update. The calling code writes the version, file, progress and
 * state values through its properties and listens to the three events the user raises. It then
 * calls the Show and Alert methods to report failures or to ask the user to confirm.
 */
using ZalnoTo.DomainModel;
using System;
using System.Collections.Generic;

namespace BuCoClient.Views.Interfaces
{
    public interface IUpdateView : IView
    {
        event EventHandler ShowBuCoDetails;
        event EventHandler SelectUpdate;
        event EventHandler UpdateBuCo;
        bool UpdateSelected { get; set; }
        bool UpdateInProgress { get; set; }
        bool BuCoSupportsUpdates { get; set; }
        string UpdateVersion { get; set; }
        string BuCoVersion { get; set; }
        string UpdateFile { get; set; }
        /// <summary>
        /// UpdateProgress and UpdateProgressMax are two separate ints, so the caller must set both
        /// for the progress to make sense.
        /// </summary>
        int UpdateProgress { get; set; }
        int UpdateProgressMax { get; set; }
        string ControllerVersion { get; set; }
        bool IsCheckingForUpdate { get; set; }
        BuCoUpdateState UpdateState { get; set; }
        IEnumerable<IPIO> IPIOs { get; set; }

        void ShowDialog(IView owner);
        /// <summary>
        /// Returns the user's choice as a string.
        /// </summary>
        string ShowSelectUpdate();
        void ShowLoadPackageError();
        void ShowUpdateUploadFailed();
        void AlertUserInstallAbort();
        /// <summary>
        /// Returns the user's bool answer and takes a reboot flag as its only input.
        /// </summary>
        bool AlertUserMaintMode(bool reboot);
        void ShowUpdateDownloadFailed();
        /// <summary>
        /// Shows the BuCo's firmware details (version, qualification, platform, description).
        /// </summary>
        void ShowFirmwareDetails(string details);
    }
}
