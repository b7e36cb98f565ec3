/*
 * Shows the firmware versions of the BuCo and its IPIOs, and drives a package install for the
 * presenter. The presenter handles three events (details, browse and install), fills the
 * properties and reports progress. The setters of the values that CanInstall, CanSelect and
 * UpdateStateText depend on also raise Changed for those derived properties. Error messages go
 * through Dispatch. ShowSelectUpdate and ShowFirmwareDetails show their windows directly, so they
 * must be called on the window's thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BuCoClient.Views.Interfaces;
using Microsoft.Win32;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Firmware update: the versions of the BuCo and its SubCos, the package to install and the
    /// install's progress. The presenter sets the properties from its worker threads, so they are
    /// plain properties that raise Changed, and the messages it shows from there are dispatched.
    /// </summary>
    public partial class UpdateView : WindowBase, IUpdateView
    {
        private bool updateSelected;
        private bool updateInProgress;
        private bool buCoSupportsUpdates;
        private string updateVersion;
        private string buCoVersion;
        private string updateFile;
        private int updateProgress;
        /// <summary>
        /// The maximum starts at 100, so progress can be given as a percentage unless the presenter
        /// sets another maximum.
        /// </summary>
        private int updateProgressMax = 100;
        private string controllerVersion;
        private bool isCheckingForUpdate;
        private BuCoUpdateState updateState;
        private IEnumerable<IPIO> ipios;

        public UpdateView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public event EventHandler ShowBuCoDetails;
        public event EventHandler SelectUpdate;
        public event EventHandler UpdateBuCo;

        public bool UpdateSelected
        {
            get { return updateSelected; }
            // CanInstall depends on this value, so its change is raised too; otherwise bindings to
            // CanInstall would not refresh.
            set { updateSelected = value; Changed("UpdateSelected"); Changed("CanInstall"); }
        }

        public bool UpdateInProgress
        {
            get { return updateInProgress; }
            // This value affects both derived flags. Example: with a package chosen and a BuCo
            // that takes updates, CanInstall is true. Setting this to true makes CanInstall and
            // CanSelect false until it is reset.
            set { updateInProgress = value; Changed("UpdateInProgress"); Changed("CanInstall"); Changed("CanSelect"); }
        }

        public bool BuCoSupportsUpdates
        {
            get { return buCoSupportsUpdates; }
            set { buCoSupportsUpdates = value; Changed("BuCoSupportsUpdates"); Changed("CanInstall"); Changed("CanSelect"); }
        }

        /// <summary>
        /// Bindable: a package is chosen, the BuCo takes updates and none is running.
        /// </summary>
        public bool CanInstall
        {
            get { return UpdateSelected && !UpdateInProgress && BuCoSupportsUpdates; }
        }

        public bool CanSelect
        {
            get { return !UpdateInProgress; }
        }

        public string UpdateVersion
        {
            get { return updateVersion; }
            set { updateVersion = value; Changed("UpdateVersion"); }
        }

        public string BuCoVersion
        {
            get { return buCoVersion; }
            set { buCoVersion = value; Changed("BuCoVersion"); }
        }

        public string UpdateFile
        {
            get { return updateFile; }
            set { updateFile = value; Changed("UpdateFile"); }
        }

        public int UpdateProgress
        {
            get { return updateProgress; }
            set { updateProgress = value; Changed("UpdateProgress"); }
        }

        public int UpdateProgressMax
        {
            get { return updateProgressMax; }
            set { updateProgressMax = value; Changed("UpdateProgressMax"); }
        }

        public string ControllerVersion
        {
            get { return controllerVersion; }
            set { controllerVersion = value; Changed("ControllerVersion"); }
        }

        public bool IsCheckingForUpdate
        {
            get { return isCheckingForUpdate; }
            set { isCheckingForUpdate = value; Changed("IsCheckingForUpdate"); }
        }

        public BuCoUpdateState UpdateState
        {
            get { return updateState; }
            // UpdateStateText is derived from the state, so its change is raised along with it.
            set { updateState = value; Changed("UpdateState"); Changed("UpdateStateText"); }
        }

        /// <summary>
        /// Bindable: the text of the update state (strBuCoUpdateState_ and the state's name).
        /// </summary>
        public string UpdateStateText
        {
            // The key is built from the enum name: a state named X looks up strBuCoUpdateState_X
            // in the current resource culture. ResourceManager returns null when no such entry
            // exists.
            get { return Properties.Resources.ResourceManager.GetString("strBuCoUpdateState_" + UpdateState, Properties.Resources.Culture); }
        }

        public IEnumerable<IPIO> IPIOs
        {
            get { return ipios; }
            set { ipios = value; Changed("IPIOs"); }
        }

        private void DetailsButton_Click(object sender, RoutedEventArgs e)
        {
            if (ShowBuCoDetails != null)
                ShowBuCoDetails(this, EventArgs.Empty);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectUpdate != null)
                SelectUpdate(this, EventArgs.Empty);
        }

        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            if (UpdateBuCo != null)
                UpdateBuCo(this, EventArgs.Empty);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void ShowDialog(IView owner)
        {
            this.Owner = owner as Window;
            this.ShowDialog();
        }

        public string ShowSelectUpdate()
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = Properties.Resources.strBuCoFirmwarePackageFilePattern;
            dialog.Title = Properties.Resources.strSelectUpdatePackageTitle;
            // Returns null when the user cancels the dialog; otherwise it returns the full path of
            // the chosen file.
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        public void ShowLoadPackageError()
        {
            // Dispatch lets this be called from the presenter's worker threads while the box is
            // shown on the window's thread.
            Dispatch(() => MessageBox.Show(this, Properties.Resources.strLoadPackageError, Properties.Resources.strPackageErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        public void ShowUpdateUploadFailed()
        {
            Dispatch(() => MessageBox.Show(this, Properties.Resources.strFailedToUploadConfig, Properties.Resources.strPackageErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        public void AlertUserInstallAbort()
        {
            Dispatch(() => MessageBox.Show(this, Properties.Resources.strInstallationAborted, Properties.Resources.strAbortTitle, MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        /// <summary>
        /// Asks before the BuCo goes into maintenance mode; reboot tells that it restarts after it.
        /// </summary>
        public bool AlertUserMaintMode(bool reboot)
        {
            // answer is written inside the dispatched lambda and read after Dispatch returns. The
            // result therefore depends on Dispatch running the lambda before it returns; otherwise
            // false is returned.
            bool answer = false;
            // reboot picks the text: true asks the user to confirm maintenance mode, and false
            // shows the maintenance warning.
            Dispatch(() => answer = MessageBox.Show(this, reboot ? Properties.Resources.strConfirmMaintenanceMode : Properties.Resources.strMaintModeWarning,
                Properties.Resources.strContinueUpdateTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes);
            return answer;
        }

        public void ShowUpdateDownloadFailed()
        {
            Dispatch(() => MessageBox.Show(this, Properties.Resources.strPackageDownloadFail, Properties.Resources.strPackageDownloadFailTitle, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        public void ShowFirmwareDetails(string details)
        {
            // This box is shown without Dispatch and uses the window's own title.
            MessageBox.Show(this, details, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
