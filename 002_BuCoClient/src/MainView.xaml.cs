/*
 * Implements IMainView for the main presenter: menu clicks and routed commands become events,
 * raised through Raise so that an event nobody subscribed to is skipped, and the presenter's
 * questions become message boxes or a task dialog whose answer is returned. The window is its own
 * DataContext, so the XAML binds straight to properties such as IsOnline, HasConfiguration and
 * IsConfigurationMode, which announce changes through Changed. The side panel follows both the
 * selected tab and the application mode: ShowSideView runs when MainTabs' selection changes and
 * when ApplicationMode changes. The IsOnline and Configuration setters ask WPF to re-run the
 * CanExecute handlers, so commands enable or disable at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnimeoGUIControls;
using BuCoClient.AnimeoServiceReference;
using BuCoClient.Presenters;
using BuCoClient.ViewModels;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Unity;
using Utilities;
using ZalnoTo.DomainModel;

namespace BuCoClient
{
    /// <summary>
    /// The main window: the menu and commands of every job, the tabs of the main views with their side panel, and
    /// the questions MainPresenter asks.
    /// </summary>
    public partial class MainView : WindowBase, IMainView
    {
        /// <summary>
        /// Dialog filter in "description|pattern" form, shared by the save and load dialogs so both
        /// show only .buco files.
        /// </summary>
        private const string ConfigurationFileFilter = "BuCo configurations (*.buco)|*.buco";

        /// <summary>
        /// Kept so the ActiveMainView setter can find the tab container whose Content is a given
        /// view.
        /// </summary>
        private IEnumerable<MainViewContainer> mainViewCollection;
        private IView side;
        private bool hasError;
        private bool isMajorAlarmActive;
        private bool isOnline;
        /// <summary>
        /// Backing field for Configuration; HasConfiguration is computed from it.
        /// </summary>
        private Configuration configuration;

        public MainView()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;
            PropertyChanged += (s, e) =>
            {
                // IsConfigurationMode is computed from ApplicationMode, so its change is announced
                // here, and the side view is chosen again because the choice depends on the mode.
                if (e.PropertyName == "ApplicationMode")
                {
                    Changed("IsConfigurationMode");
                    ShowSideView();
                }
            };
        }

        #region IMainView Members

        public IView ActiveMainView
        {
            get
            {
                // Null when nothing is selected or the selected item is not a MainViewContainer;
                // the getter then returns null.
                var container = MainTabs.SelectedItem as MainViewContainer;
                return container == null ? null : container.Content;
            }
            // A view not found among the containers, or a null collection, makes FirstOrDefault
            // yield null, which clears the tab selection.
            set { MainTabs.SelectedItem = mainViewCollection == null ? null : mainViewCollection.FirstOrDefault(c => c.Content == value); }
        }

        public IEnumerable<MainViewContainer> MainViewCollection
        {
            get { return mainViewCollection; }
            set
            {
                mainViewCollection = value;
                // The tabs show the containers themselves; the field keeps the same collection for
                // lookups.
                MainTabs.ItemsSource = value;
            }
        }

        /// <summary>
        /// The side panel: the selected tab's side view in configuration mode, its read-only side view in operation
        /// mode.
        /// </summary>
        public IView Side
        {
            get { return side; }
            set
            {
                side = value;
                // Null empties the side panel.
                SidePanel.Content = value;
            }
        }

        public IView Expander { get; set; }

        public bool WaitCursor
        {
            get { return Mouse.OverrideCursor == Cursors.Wait; }
            // Mouse.OverrideCursor is application-wide; setting it to null hands the cursor back
            // to each element's own setting.
            set { Mouse.OverrideCursor = value ? Cursors.Wait : null; }
        }

        public bool HasError
        {
            get { return hasError; }
            // Each of these setters announces its change so bound indicators update.
            set { hasError = value; Changed("HasError"); }
        }

        public bool IsMajorAlarmActive
        {
            get { return isMajorAlarmActive; }
            set { isMajorAlarmActive = value; Changed("IsMajorAlarmActive"); }
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                Changed("IsOnline");
                // Commands whose CanExecute reads IsOnline would otherwise keep their old state
                // until WPF next re-queries on its own.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public Configuration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                Changed("Configuration");
                // HasConfiguration has no setter of its own, so its change is announced together
                // with Configuration, and commands guarded by HasConfiguration_CanExecute are
                // re-queried.
                Changed("HasConfiguration");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// A configuration is loaded (from a BuCo or a file): the screens that show one can open.
        /// </summary>
        public bool HasConfiguration
        {
            // False both when no configuration is set and when one is set but not loaded yet.
            get { return configuration != null && configuration.IsLoaded; }
        }

        public bool IsConfigurationMode
        {
            get { return ApplicationMode == ApplicationMode.Configuration; }
        }

        /// <summary>
        /// Raised by the command and click handlers below; the presenter subscribes and does the
        /// work.
        /// </summary>
        public event MainViewAction OpenWizardsHome;
        public event MainViewAction OpenConToBuco;
        public event MainViewAction DisconnectBuco;
        public event MainViewAction AboutClick;
        public event MainViewAction SaveConfigurationClick;
        public event MainViewAction LoadConfigurationClick;
        public event MainViewAction MakeConfigurationClick;
        public event MainViewAction ExtendConfigurationClick;
        public event MainViewAction OpenRemoteView;
        public event MainViewAction OpenLogsView;
        public event MainViewAction OpenMotorsView;
        public event MainViewAction OpenAddRemoteWiz;
        public event MainViewAction OpenAddSysSensorWiz;
        public event MainViewAction OpenFunctionsView;
        public event MainViewAction UpLoadConfiguration;
        public event MainViewAction RevertRunningConfig;
        public event MainViewAction OpenReplaceWizard;
        public event MainViewAction OpenReplaceActuatorWizard;
        public event MainViewAction OpenReplaceRemoteWizard;
        public event MainViewAction OpenReplaceSubCoWizard;
        public event MainViewAction OpenReplaceBuCoWizard;
        public event EventHandler<IModelObject> OpenHardwareView;
        public event MainViewAction ShowBuCoUpdates;
        public event MainViewAction RecoverConfiguration;
        public event MainViewAction OpenCoordinatesView;
        public event MainViewAppModeAction SetApplicationMode;
        public event EventHandler<GenericEventArgs<IModelObject>> ItemProperties;

        public string GetSavePath()
        {
            var dialog = new SaveFileDialog { Filter = ConfigurationFileFilter, DefaultExt = ".buco" };
            // ShowDialog returns a nullable bool; only true yields the path, while cancelling or
            // closing yields null, which callers treat as no choice.
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        public string GetLoadPath(bool BackUpFolder)
        {
            var dialog = new OpenFileDialog { Filter = ConfigurationFileFilter };
            // True starts the dialog in the backup folder; otherwise the dialog picks its own
            // starting folder.
            if (BackUpFolder)
                dialog.InitialDirectory = App.BackupDir;
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        public void DisplayError(ClientErrorType error, string additionalInfo)
        {
            string text;
            // Known save and load failures get fixed texts; any other error kind falls to the
            // resource string strFileOpenFail.
            switch (error)
            {
                case ClientErrorType.ErrorSaveConfigNotValid:
                    text = "There is no valid configuration to save.";
                    break;
                case ClientErrorType.ErrorSaveConfigIO:
                    text = "The configuration could not be written to the file.";
                    break;
                case ClientErrorType.ErrorSaveConfigFormat:
                    text = "The configuration could not be converted for saving.";
                    break;
                case ClientErrorType.ErrorLoadConfigNotValid:
                    text = "The file does not hold a valid configuration.";
                    break;
                case ClientErrorType.ErrorLoadConfigFormat:
                    text = "The configuration file is damaged or has an unknown format.";
                    break;
                default:
                    text = Properties.Resources.strFileOpenFail;
                    break;
            }
            // Extra detail, when given, goes below the main text after a blank line.
            if (!string.IsNullOrEmpty(additionalInfo))
                text += Environment.NewLine + Environment.NewLine + additionalInfo;
            MessageBox.Show(this, text, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public bool AskUploadConfigToBuCo()
        {
            // Ask returns true only for Yes, so closing the box counts as No.
            return Ask("Do you want to upload the opened configuration to the connected BuCo?");
        }

        public bool ConfirmCommitNumbersMissmatch(int configCN, int bucoCN)
        {
            // For configCN 12 and bucoCN 15 the question reads "made from commit 12 ... now at
            // commit 15".
            return Ask(string.Format("The configuration was made from commit {0} of the BuCo, but the BuCo is now at commit {1}. Do you want to go on?", configCN, bucoCN));
        }

        public bool WarnOtherClientInConfigureMode(string configureModeString)
        {
            return Ask(string.Format("Another client is in configuration mode ({0}). Do you want to take over the configuration mode?", configureModeString));
        }

        public void WarnOtherClientTakenConfigMode(string configureModeString)
        {
            MessageBox.Show(this, string.Format("Another client has taken over the configuration mode ({0}).", configureModeString), Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public bool WarnOtherClientMaintMode(string configureModeString)
        {
            // The maintenance warning, the mode details and the question each sit on their own
            // lines.
            return Ask(Properties.Resources.strMaintModeWarning + Environment.NewLine + configureModeString + Environment.NewLine + Environment.NewLine + "Do you want to end the maintenance mode?");
        }

        public void ShowUploadFailed()
        {
            MessageBox.Show(this, Properties.Resources.strFailedToUploadConfig, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public bool BuCoCommitNumberChangedReload()
        {
            return Ask("The configuration on the BuCo has been changed by another client. Do you want to load it?");
        }

        public bool AskThrowAwayLocalChanges()
        {
            return Ask("Do you want to discard the changes that are not uploaded to the BuCo?");
        }

        public bool WarnUploadBuCoIDMissmatch()
        {
            return Ask("The configuration was made for another BuCo. Do you want to upload it to this BuCo anyway?");
        }

        public ClientSaveAction AskConfigSaveAction(ref string localPath, bool showDiscard)
        {
            // Starts as Cancel, so closing the dialog without pressing any button answers Cancel.
            var result = ClientSaveAction.Cancel;
            var dialog = new TaskDialog
            {
                Cancelable = true,
                Caption = Title,
                InstructionText = "The configuration has changes. What do you want to do with them?"
            };
            // Each button's action overwrites result and then closes the dialog; result is read
            // after Show returns.
            AddButton(dialog, "Upload to the BuCo", () => result = ClientSaveAction.Upload);
            AddButton(dialog, "Save to a file", () => result = ClientSaveAction.Save);
            // Discard is offered only when the caller allows throwing the changes away.
            if (showDiscard)
                AddButton(dialog, "Discard", () => result = ClientSaveAction.Throw);
            AddButton(dialog, "Cancel", () => result = ClientSaveAction.Cancel);
            dialog.Show();

            // Save without a known path asks for one here; as localPath is passed by ref, the
            // caller receives the chosen path. If the user cancels the save dialog, the whole
            // answer becomes Cancel. A path that is already set skips the dialog.
            if (result == ClientSaveAction.Save && string.IsNullOrEmpty(localPath))
            {
                localPath = GetSavePath();
                if (localPath == null)
                    result = ClientSaveAction.Cancel;
            }
            return result;
        }

        public void ShowProgress(IView owner, ThreadStart work)
        {
            // When owner is not a Window, or is null, this window owns the progress indicator.
            ProgressIndicator2.ShowDuring(owner as Window ?? this, work);
        }

        public bool AlertNewClientVersion(VersionInfo newVersion)
        {
            // The four version parts are joined with dots, e.g. Major 2, Minor 1, Build 0,
            // Revision 7 gives 2.1.0.7.
            return Ask(string.Format("A new version {0}.{1}.{2}.{3} of the client is available. Do you want to download it?", newVersion.Major, newVersion.Minor, newVersion.Build, newVersion.Revision));
        }

        public bool NotifyUserNewBuCoVersion(VersionInfo newVersion, bool allowUserToUpgrade)
        {
            string text = string.Format("A new firmware version {0}.{1}.{2}.{3} is available for the BuCo.", newVersion.Major, newVersion.Minor, newVersion.Build, newVersion.Revision);
            // When upgrading is not allowed the user is only informed, and false is returned so
            // the caller does not start an update.
            if (!allowUserToUpgrade)
            {
                MessageBox.Show(this, text, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }
            return Ask(text + " Do you want to update the BuCo now?");
        }

        public void NotifyUserCredentialsWrongLevel(string user)
        {
            MessageBox.Show(this, string.Format("The user {0} has not the rights needed for this.", user), Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        private bool Ask(string question)
        {
            // Yes/No box owned by this window; true only for Yes.
            return MessageBox.Show(this, question, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private static void AddButton(TaskDialog dialog, string text, Action choose)
        {
            // The text serves as both the button's name and its label.
            var button = new TaskDialogButton(text, text);
            button.Click += (s, e) =>
            {
                // The choice is recorded before the dialog closes, so it is in place when Show
                // returns.
                choose();
                dialog.Close();
            };
            dialog.Controls.Add(button);
        }

        private static void Raise(MainViewAction action, IMainView sender)
        {
            // An event without subscribers is null, so it is only invoked when something listens.
            if (action != null)
                action(sender);
        }

        private void ShowSideView()
        {
            // With no selected container the side panel is emptied.
            var container = MainTabs.SelectedItem as MainViewContainer;
            if (container == null)
                Side = null;
            else
                Side = IsConfigurationMode || container.ReadOnlySideView == null ? container.SideView : container.ReadOnlySideView;
        }

        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tab contents too; only a
            // change of MainTabs itself picks a new side view.
            if (e.OriginalSource == MainTabs)
                ShowSideView();
        }

        private void Online_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands that need a connected BuCo are enabled only while online.
            e.CanExecute = IsOnline;
        }

        private void HasConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands that work on a configuration are enabled only once one is loaded.
            e.CanExecute = HasConfiguration;
        }

        #region Commands and menu

        private void WelcomeCenter_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenWizardsHome, this); }
        private void NewConfiguration_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(MakeConfigurationClick, this); }
        private void RecoverConfiguration_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(RecoverConfiguration, this); }
        private void UploadConfiguration_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(UpLoadConfiguration, this); }
        private void RevertRunningConfig_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(RevertRunningConfig, this); }
        private void RemotesView_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenRemoteView, this); }
        private void MotorsView_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenMotorsView, this); }
        private void FunctionsView_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenFunctionsView, this); }
        private void LogsView_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenLogsView, this); }
        private void CoordinatesView_Executed(object sender, ExecutedRoutedEventArgs e) { Raise(OpenCoordinatesView, this); }

        private void SensorsView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike the other views, the sensors view is not requested through an event: its
            // presenter is resolved from the Unity container and shown directly.
            App.Container.Resolve<SensorsPresenter>().Show(this);
        }

        private void HardwareView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Raised with a null model object, i.e. without a particular item to show.
            if (OpenHardwareView != null)
                OpenHardwareView(this, null);
        }

        /// <summary>
        /// The side panels execute Properties from the element of an item; its data is the item.
        /// </summary>
        private void Properties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            // A command parameter takes precedence; without one the item is the data of the
            // element that raised the command. Anything that is not a model object raises nothing.
            var item = e.Parameter as IModelObject ?? (element == null ? null : element.DataContext as IModelObject);
            if (item != null && ItemProperties != null)
                ItemProperties(this, new GenericEventArgs<IModelObject>(item));
        }

        private void LayoutMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var designView = ActiveMainView as IDesignView;
            // Enabled only when the active main view is a design view that currently allows
            // switching its design mode.
            e.CanExecute = designView != null && designView.CanToggleDesignMode;
        }

        /// <summary>
        /// Runs only after LayoutMode_CanExecute allowed it, so the active view is an IDesignView
        /// here.
        /// </summary>
        private void LayoutMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((IDesignView)ActiveMainView).ToggleDesignMode();
        }

        /// <summary>
        /// Puts the BuCo into key transfer mode while the dialog is open; closing the dialog ends it.
        /// </summary>
        private void KeyTransfer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // SetKeyTransferMode fills msg through ref: on success the text is passed to the
            // dialog, on failure it is shown as a warning. Needs a Configuration with a
            // Controller.
            string msg = "";
            if (Configuration.Controller.SetKeyTransferMode(true, ref msg))
                new KeyTransferDlg(Configuration, msg) { Owner = this }.ShowDialog();
            else
                MessageBox.Show(this, msg, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void Connect_Click(object sender, RoutedEventArgs e) { Raise(OpenConToBuco, this); }
        private void Disconnect_Click(object sender, RoutedEventArgs e) { Raise(DisconnectBuco, this); }
        private void LoadConfiguration_Click(object sender, RoutedEventArgs e) { Raise(LoadConfigurationClick, this); }
        private void SaveConfiguration_Click(object sender, RoutedEventArgs e) { Raise(SaveConfigurationClick, this); }
        private void ExtendConfiguration_Click(object sender, RoutedEventArgs e) { Raise(ExtendConfigurationClick, this); }
        private void AddRemote_Click(object sender, RoutedEventArgs e) { Raise(OpenAddRemoteWiz, this); }
        private void AddSensorBox_Click(object sender, RoutedEventArgs e) { Raise(OpenAddSysSensorWiz, this); }
        private void Replace_Click(object sender, RoutedEventArgs e) { Raise(OpenReplaceWizard, this); }
        private void ReplaceActuator_Click(object sender, RoutedEventArgs e) { Raise(OpenReplaceActuatorWizard, this); }
        private void ReplaceRemote_Click(object sender, RoutedEventArgs e) { Raise(OpenReplaceRemoteWizard, this); }
        private void ReplaceSubCo_Click(object sender, RoutedEventArgs e) { Raise(OpenReplaceSubCoWizard, this); }
        private void ReplaceBuCo_Click(object sender, RoutedEventArgs e) { Raise(OpenReplaceBuCoWizard, this); }
        private void BuCoUpdates_Click(object sender, RoutedEventArgs e) { Raise(ShowBuCoUpdates, this); }
        private void About_Click(object sender, RoutedEventArgs e) { Raise(AboutClick, this); }
        /// <summary>
        /// Closing the main window goes through the window's normal closing path.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e) { Close(); }

        private void ConfigurationMode_Click(object sender, RoutedEventArgs e)
        {
            // Requests the opposite of the current mode; the presenter decides whether the mode
            // really changes.
            var mode = IsConfigurationMode ? ApplicationMode.Operation : ApplicationMode.Configuration;
            if (SetApplicationMode != null)
                SetApplicationMode(this, mode);
            // Announced whatever the presenter did, so bindings re-read the actual mode.
            Changed("IsConfigurationMode");
        }

        /// <summary>
        /// Settings, periods and positions go straight to App.MainPresenter rather than through the
        /// view's events; positions are managed without a preselected item (null).
        /// </summary>
        private void GeneralSettings_Click(object sender, RoutedEventArgs e) { App.MainPresenter.ShowGeneralSettings(); }
        private void Periods_Click(object sender, RoutedEventArgs e) { App.MainPresenter.ShowPeriodsView(); }
        private void Positions_Click(object sender, RoutedEventArgs e) { App.MainPresenter.ManagePositions(null); }
        private void License_Click(object sender, RoutedEventArgs e)
        {
            // The license presenter is disposed once its dialog closes.
            using (var presenter = App.Container.Resolve<LicensePresenter>())
                presenter.ShowDialog(this);
        }
        private void Translation_Click(object sender, RoutedEventArgs e) { TranslationWindow.ShowCatalog(null); }

        private void MailSettings_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the configuration's current addresses and its sending
            // settings.
            var dialog = new MailSettingsView { Owner = this, ErrorsEmail = Configuration.ErrorsEmail, ServiceEmail = Configuration.ServiceEmail };
            dialog.LoadSending(Configuration);
            // Only a confirmed dialog writes the addresses and the sending settings back;
            // cancelling leaves the configuration untouched.
            if (dialog.ShowDialog() == true)
            {
                Configuration.ErrorsEmail = dialog.ErrorsEmail;
                Configuration.ServiceEmail = dialog.ServiceEmail;
                dialog.SaveSending(Configuration);
            }
        }

        private void ProjectReport_Click(object sender, RoutedEventArgs e)
        {
            // The report window works on the current configuration and blocks this window while
            // open.
            new ProjectReportView { Owner = this, Configuration = Configuration }.ShowDialog();
        }

        private void ImportMotorList_Click(object sender, RoutedEventArgs e)
        {
            // The import view model works on the configuration's controller and is disposed when
            // the import dialog closes.
            using (var model = new DumbConfigurationViewModel { Controller = Configuration.Controller })
                new ImportDumbConfigurationView { Owner = this, DataContext = model }.ShowDialog();
        }

        #endregion
    }
}
