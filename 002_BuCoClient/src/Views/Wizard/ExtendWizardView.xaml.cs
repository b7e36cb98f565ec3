/*
 * A modal WPF window titled "Extend Configuration Wizard" that serves as its own binding source
 * and hosts the wizard control named in its XAML. A controller drives an error overlay through the
 * public Show and Hide methods, which set visibility and enabled properties. Each setter raises
 * change notifications, including for the texts derived from it, so the bound view updates. Button
 * clicks are passed back to the controller as events. Closing the window can ask for confirmation,
 * and a completed close is reported as a cancel.
 */
#region Using

using System;
using System.ComponentModel;
using System.Windows;

using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using Microsoft.Win32;

#endregion

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    ///     Interaction logic for ExtendWizardView.xaml
    /// </summary>
    public partial class ExtendWizardView : WizardBase, IExtendWizardView
    {
        /// <summary>
        /// The error overlay and recover controls start Collapsed, while the progress and wait
        /// indicators start Hidden, so those indicators keep their layout space even when they are
        /// not shown.
        /// </summary>
        private Visibility showError = Visibility.Collapsed;
        private Visibility recoverVisible = Visibility.Collapsed;
        private Visibility showProgress = Visibility.Hidden;
        private Visibility waitForBuCoVisible = Visibility.Hidden;

        public ExtendWizardView()
        {
            // Bind the DataContext
            DataContext = this;
            // DataContext is assigned before InitializeComponent so that bindings created while
            // the XAML loads resolve against this window's properties straight away.
            InitializeComponent();
            Title = WindowTitle;

            // Wizard, which WizardCtrl returns, is assigned by InitializeComponent, so any base
            // setup that reaches it must run after that call.
            InitializeWizardBase();

            Closing += VirginWizardView_Closing;
            Closed += VirginWizardView_Closed;
        }

        /// <summary>
        /// Closed only fires when no Closing handler cancelled the close, so every close that
        /// actually happens, confirmed or not, is reported to listeners as a cancel.
        /// </summary>
        private void VirginWizardView_Closed(object sender, EventArgs e)
        {
            TriggerCancelClicked();
        }

        /// <summary>
        /// With WarnOnClose false, the window closes without asking. Otherwise No is the default
        /// button, so pressing Enter keeps the wizard open, and only an explicit Yes lets the close
        /// go ahead.
        /// </summary>
        private void VirginWizardView_Closing(object sender, CancelEventArgs e)
        {
            if (!WarnOnClose)
            {
                return;
            }

            var result = MessageBox.Show("Canceling the Wizard will throw away all that you have made so far, unless you have saved it to file. Are you sure you want to leave the Wizard?",
                                         "Configuration will be lost!",
                                         MessageBoxButton.YesNo,
                                         MessageBoxImage.Exclamation,
                                         MessageBoxResult.No);

            if (result == MessageBoxResult.No)
            {
                // Prevent the form from closing
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The Save, Abort and Recover handlers raise their events only when something has
        /// subscribed; with no subscriber, a click does nothing.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (ErrorSaveClicked != null)
                ErrorSaveClicked(this, new EventArgs());
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ErrorAbortClicked != null)
                ErrorAbortClicked(this, new EventArgs());
        }

        private void RecoverButton_Click(object sender, RoutedEventArgs e)
        {
            if (ErrorRecoverClicked != null)
                ErrorRecoverClicked(this, new EventArgs());
        }

        #region Events

        #region ErrorSaveClicked

        public event EventHandler ErrorSaveClicked;

        #endregion

        #region ErrorAbortClicked

        public event EventHandler ErrorAbortClicked;

        #endregion

        #region ErrorRecoverClicked

        public event EventHandler ErrorRecoverClicked;

        #endregion

        #endregion //Events

        #region Properties

        #region WizardCtrl

        protected override WizardControl WizardCtrl
        {
            get { return Wizard; }
        }

        #endregion //WizardCtrl

        #region WindowTitle

        public string WindowTitle { get { return "Extend Configuration Wizard"; } }

        #endregion //WindowTitle

        #region ErrorHeader

        /// <summary>
        /// ErrorHeader, ErrorMessage and ProgressMessage all switch on RecoverVisible: Visible
        /// selects the recovery wording, and Collapsed or Hidden selects the disconnect wording.
        /// </summary>
        public string ErrorHeader
        {
            get { return RecoverVisible == Visibility.Visible ? "Error Recovery" : "Disconnected"; }
        }
        #endregion //ErrorHeader

        #region ErrorMessage

        public string ErrorMessage
        {
            get { return RecoverVisible == Visibility.Visible ? "Problems have been discovered on the system, attempting to recover." : "You got disconnected from the BuCo, trying to reconnect..."; }
        }

        #endregion //ErrorMessage

        #region ProgressMessage

        public string ProgressMessage
        {
            get { return RecoverVisible == Visibility.Visible ? "Recovering..." : "Reconnecting..."; }
        }

        #endregion //ProgressMessage

        #region ShowError

        public Visibility ShowError
        {
            get { return showError; }
            // The setter also notifies ErrorBackgroundVisible because that property is computed
            // from ShowError. A Hidden value maps the background to Collapsed.
            set
            {
                showError = value;
                Changed("ShowError");
                Changed("ErrorBackgroundVisible");
            }
        }
        #endregion //ShowError

        #region ErrorBackgroundVisible

        public Visibility ErrorBackgroundVisible
        {
            get { return ShowError == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion //ErrorBackgroundVisible

        #region RecoverVisible

        public Visibility RecoverVisible
        {
            get { return recoverVisible; }
            // ErrorHeader, ErrorMessage and ProgressMessage have no setters of their own, so this
            // setter must notify them. Without that, bound texts would keep the previous mode's
            // wording.
            set
            {
                recoverVisible = value;
                Changed("RecoverVisible");
                Changed("ErrorHeader");
                Changed("ErrorMessage");
                Changed("ProgressMessage");
            }
        }
        #endregion //RecoverVisible

        #region ShowProgress

        public Visibility ShowProgress
        {
            get { return showProgress; }
            set
            {
                showProgress = value;
                Changed("ShowProgress");
            }
        }
        #endregion //ShowProgress

        #region RecoverEnabled

        private bool recoverEnabled;

        public bool RecoverEnabled
        {
            get { return recoverEnabled; }
            set
            {
                recoverEnabled = value;
                Changed("RecoverEnabled");
            }
        }
        #endregion //RecoverEnabled
        #region WaitForBuCoVisible

        public Visibility WaitForBuCoVisible
        {
            get { return waitForBuCoVisible; }
            set
            {
                waitForBuCoVisible = value;
                Changed("WaitForBuCoVisible");
            }
        }

        #endregion //WaitForBuCoVisible

        #endregion //Properties

        #region Methods
        /// <summary>
        /// Disconnect mode shows the overlay with progress running and no recover controls, which
        /// gives the "Reconnecting..." texts.
        /// </summary>
        public void ShowDisconnectError()
        {
            ShowError = Visibility.Visible;
            ShowProgress = Visibility.Visible;
            RecoverVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Recovery mode shows the overlay with the recover controls enabled. Progress stays hidden
        /// until ShowRecoverStarted is called.
        /// </summary>
        public void ShowRebootError()
        {
            ShowError = Visibility.Visible;
            ShowProgress = Visibility.Hidden;
            RecoverVisible = Visibility.Visible;
            RecoverEnabled = true;
        }

        public void HideError()
        {
            ShowError = Visibility.Collapsed;
            ShowProgress = Visibility.Hidden;
            RecoverVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Disabling Recover here stops a second attempt from being started while one is running.
        /// ShowRecoverSuccessful and ShowRecoverFailed turn it back on, and the overlay itself
        /// stays as it was.
        /// </summary>
        public void ShowRecoverStarted()
        {
            ShowProgress = Visibility.Visible;
            RecoverEnabled = false;
        }

        /// <summary>
        /// MessageBox.Show blocks until the user dismisses it, so the caller resumes only after the
        /// result has been acknowledged.
        /// </summary>
        public void ShowRecoverSuccessful()
        {
            ShowProgress = Visibility.Hidden;
            RecoverEnabled = true;
            MessageBox.Show("The recover was successful, this is not a guarantee that no problems could be encountered later in the wizard.",
                            "Recover Successful",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
        }

        public void ShowRecoverFailed()
        {
            ShowProgress = Visibility.Hidden;
            RecoverEnabled = true;
            MessageBox.Show("The recovery attempt has failed! This can happen for several reasons, for example that the connection to the BuCo was lost. You may attempt to start another recover.",
                            "Recover Failed!!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is cancelled or closed. For example, if
        /// the user accepts the suggested name, the result is ExtendBackup.buco in the folder the
        /// dialog opened in.
        /// </summary>
        public string GetErrorSavePath()
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                Filter = "BuCo configuration files (*.buco)|*.buco|All files (*.*)|*.*",
                OverwritePrompt = true,
                Title = "Save backup configuration",
                FileName = "ExtendBackup.buco"
            };

            var res = dlg.ShowDialog();
            return (!res.HasValue || !res.Value) ? null : dlg.FileName;
        }

        /// <summary>
        /// The owner is cast straight to Window, so an IView that is not a Window throws
        /// InvalidCastException. Window.ShowDialog then blocks until this window closes.
        /// </summary>
        public override void ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            ShowDialog();
        }
        #endregion //Methods
    }
}
