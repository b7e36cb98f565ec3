/*
 * A home window that turns button clicks and status-hint actions into GoToAction events carrying
 * this view, leaving the actual work to whoever subscribed. Navigation buttons minimize the
 * window, raise their event and restore it once the handler returns. The status flags are not
 * stored here: each one is forwarded to StepInfoCtrl, which holds that state. Setting
 * Configuration also passes its license to ServicesCtrl and raises a change notification. The
 * startup preference is written straight to application settings.
 */
using BuCoClient.Properties;
using System;
using BuCoClient.Views.Interfaces;
using BuCoClient.Presenters;
using I18n;
using Unity;

namespace BuCoClient.Views
{

    public partial class WizardsHomeView : ToolWindowBase, IWizardsHomeView
    {
        /// <summary>
        /// Backing field for Configuration. Assign it only through the property so the license
        /// hand-off and the change notification stay in step.
        /// </summary>
        ZalnoTo.DomainModel.Configuration configuration;

        /// <summary>
        /// Every write saves the settings immediately, so the preference survives a restart without
        /// a separate save step.
        /// </summary>
        public bool ShowAtStartup
        {
            get { return Settings.Default.ShowWizardsHome; }
            set
            {
                Settings.Default.ShowWizardsHome = value;
                Settings.Default.Save();
            }
        }

        public WizardsHomeView()
        {
            InitializeComponent();
            // Bindings inside LayoutRoot resolve against this view's own properties, so Changed
            // notifications from Configuration reach them.
            LayoutRoot.DataContext = this;
        }

        #region Button events

        private void MakeProjButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The null check skips raising when nothing is subscribed, because invoking a null
            // event would throw NullReferenceException. Every other handler here follows the same
            // pattern.
            if (MakeProjectClick != null)
                MakeProjectClick(this);
        }

        private void LoadProjButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (LoadProjectClick != null)
                LoadProjectClick(this);
        }

        private void EditProjButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (EditProjectClick != null)
                EditProjectClick(this);
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F4 opens the translation window, passing null rather than a specific catalog.
            if (e.Key == System.Windows.Input.Key.F4)
            {
                TranslationWindow.ShowCatalog(null);
            }
        }

        #endregion

        private void BtnGoToSysLogView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The window is minimized so it does not cover what the handler opens, and it is
            // restored only after the handler returns. If the handler shows a modal dialog, the
            // window comes back when that dialog closes. If it opens a non-modal window, this one
            // is restored at once.
            MinimizeView();
            if (ShowSystemLogs != null)
                ShowSystemLogs(this);
            NormalizeView();
        }

        private void BtnGoToSensorLogView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowSensorLogs != null)
                ShowSensorLogs(this);
            NormalizeView();
        }

        private void BtnGoToRemoteVIew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowManageRemotes != null)
                ShowManageRemotes(this);
            NormalizeView();
        }

        private void BtnAddRemote_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowAddRemote != null)
                ShowAddRemote(this);
            NormalizeView();
        }

        private void BtnReplaceRemote_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowReplaceRemote != null)
                ShowReplaceRemote(this);
            NormalizeView();
        }

        private void BtnAddSensor_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowAddSensor != null)
                ShowAddSensor(this);
            NormalizeView();
        }

        private void BtnGoToSensorView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MinimizeView();
            if (ShowManageSensors != null)
                ShowManageSensors(this);
            NormalizeView();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Activating the owner hands focus back to the main window when this tool window
            // closes; otherwise focus could go to another application. The owner is set in
            // Show(IView).
            if (Owner != null)
                Owner.Activate();
        }

        #region Events from stepinfocontrol

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void StepInfoCtrl_NotConnectedActionPressed(object sender, EventArgs e)
        {
            if (ShowConnectClick != null)
                ShowConnectClick(this);
        }

        private void StepInfoCtrl_VirginActionPressed(object sender, EventArgs e)
        {
            if (MakeProjectClick != null)
                MakeProjectClick(this);
        }

        private void StepInfoCtrl_ServiceExpireActionPressed(object sender, EventArgs e)
        {
            // The presenter is resolved from the container and shown as a dialog owned by the main
            // presenter's view. This hint does not go through any of this view's events.
            var presenter = App.Container.Resolve<LicensePresenter>();
            if (presenter != null)
            {
                presenter.ShowDialog(App.MainPresenter.View);
            }
        }

        private void StepInfoCtrl_ErrorsActionPressed(object sender, EventArgs e)
        {
            if (ShowSystemLogs != null)
                ShowSystemLogs(this);
        }

        private void StepInfoCtrl_NoSensorsActionPressed(object sender, EventArgs e)
        {
            if (ShowAddSensor != null)
                ShowAddSensor(this);
        }

        private void StepInfoCtrl_UnassignedMotorsActionPressed(object sender, EventArgs e)
        {
            if (EditProjectClick != null)
                EditProjectClick(this);
        }

        private void StepInfoCtrl_NoRemotesActionPressed(object sender, EventArgs e)
        {
            if (ShowAddRemote != null)
                ShowAddRemote(this);
        }

        /// <summary>
        /// Unlike the other hint actions, this only minimizes the window and raises no event, and
        /// nothing restores it here. Both group-based hints (unassigned motors, no groups) use it.
        /// </summary>
        private void StepInfoCtrl_UnassignedMotorsGroupBasedActionPressed(object sender, EventArgs e)
        {

            MinimizeView();
        }

        #endregion

        #region IWizardsHomeView Members

        public ZalnoTo.DomainModel.Configuration Configuration
        {
            get
            {
                return configuration;
            }

            set
            {
                configuration = value;
                // The license is pushed only when both the configuration and its BuCo are
                // non-null. Assigning null leaves ServicesCtrl with the license it already had.
                // Changed is raised in every case.
                if (configuration != null && configuration.BuCo != null)
                {
                    ServicesCtrl.License = configuration.BuCo.License;
                }
                Changed("Configuration");
            }
        }

        /// <summary>
        /// IsLocal and the flags below only pass values through to StepInfoCtrl. Reading one
        /// returns whatever the control currently holds.
        /// </summary>
        public bool IsLocal
        {
            get { return StepInfoCtrl.IsLocal; }
            set { StepInfoCtrl.IsLocal = value; }
        }

        public bool IsNotConnected
        {
            get { return StepInfoCtrl.IsNotConnected; }
            set { StepInfoCtrl.IsNotConnected = value; }
        }

        public bool IsVirgin
        {
            get { return StepInfoCtrl.IsVirgin; }
            set { StepInfoCtrl.IsVirgin = value; }
        }

        public bool IsServiceExpire
        {
            get { return StepInfoCtrl.IsServiceExpire; }
            set { StepInfoCtrl.IsServiceExpire = value; }
        }

        public bool IsServiceAlreadyExpired
        {
            get { return StepInfoCtrl.IsServiceAlreadyExpired; }
            set { StepInfoCtrl.IsServiceAlreadyExpired = value; }
        }

        public bool IsErrors
        {
            get { return StepInfoCtrl.IsErrors; }
            set { StepInfoCtrl.IsErrors = value; }
        }
        public bool IsNoSensors
        {
            get { return StepInfoCtrl.IsNoSensors; }
            set { StepInfoCtrl.IsNoSensors = value; }
        }
        public bool IsUnassignedMotors
        {
            get { return StepInfoCtrl.IsUnassignedMotors; }
            set { StepInfoCtrl.IsUnassignedMotors = value; }
        }
        public bool IsUnassignedMotorsGroupBased
        {
            get { return StepInfoCtrl.IsUnassignedMotorsGroupBased; }
            set { StepInfoCtrl.IsUnassignedMotorsGroupBased = value; }
        }
        public bool IsNoGroups
        {
            get { return StepInfoCtrl.IsNoGroups; }
            set { StepInfoCtrl.IsNoGroups = value; }
        }
        public bool IsNoRemotes
        {
            get { return StepInfoCtrl.IsNoRemotes; }
            set { StepInfoCtrl.IsNoRemotes = value; }
        }

        /// <summary>
        /// Subscribers receive this view as the argument. The click and hint handlers above raise
        /// these events; an event with no subscriber is silently skipped.
        /// </summary>
        public event GoToAction MakeProjectClick;

        public event GoToAction LoadProjectClick;

        public event GoToAction EditProjectClick;

        public event GoToAction ShowConnectClick;

        public event GoToAction ShowSystemLogs;

        public event GoToAction ShowSensorLogs;

        public event GoToAction ShowAddRemote;

        public event GoToAction ShowManageRemotes;

        public event GoToAction ShowReplaceRemote;

        public event GoToAction ShowAddSensor;

        public event GoToAction ShowManageSensors;

        #endregion


        #region IView

        /// <summary>
        /// 'new' hides the base Show instead of overriding it, so a caller holding a base reference
        /// gets the base Show without an owner. The cast throws InvalidCastException if the given
        /// IView is not a Window.
        /// </summary>
        new public void Show(IView owner)
        {
            Owner = (System.Windows.Window)owner;
            base.Show();
        }

        public void ShowConnect()
        {
        }

        /// <summary>
        /// While minimized, the window appears in the taskbar so the user can bring it back.
        /// NormalizeView removes it from the taskbar again.
        /// </summary>
        public void MinimizeView() 
        {
            WindowState = System.Windows.WindowState.Minimized;
            ShowInTaskbar = true;
        }

        public void NormalizeView() 
        {
            // Activate brings the window to the front and Focus gives it keyboard focus, so
            // KeyDown events such as F4 reach this window again.
            this.WindowState = System.Windows.WindowState.Normal;
            ShowInTaskbar = false;
            this.Activate();
            this.Focus();
        }

        public void ShowConfigurationVirgin()
        {
        }

        public void ShowConnected()
        {
        }

        public bool AskDeleteOldConfig()
        {
            // No is the default button, so pressing Enter declines. Only an explicit Yes returns
            // true.
            return (System.Windows.MessageBox.Show(
                "This action will remove the current configuration! Are you sure you want to do this?",
                "Remove current configuration?",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning,
                System.Windows.MessageBoxResult.No)) == System.Windows.MessageBoxResult.Yes;
        }

        #endregion

        #region IWindow member

        /// <summary>
        /// The getter returns true only for Visible, so Hidden and Collapsed both count as not
        /// visible. Setting true calls the parameterless Window.Show, which keeps any owner set
        /// earlier. Setting false hides the window rather than closing it, so it can be shown
        /// again.
        /// </summary>
        public override bool Visible
        {
            get { return (Visibility == System.Windows.Visibility.Visible); }
            set
            {
                if (value)
                    Show();
                else
                    Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #endregion

        /// <summary>
        /// The explicit interface event forwards subscriptions to the window's own Closed event, so
        /// interface consumers are notified when the window actually closes.
        /// </summary>
        event EventHandler IWizardsHomeView.Closed
        {
            add
            {
                this.Closed += value;
            }
            remove
            {
                this.Closed -= value;
            }
        }
    }
}
