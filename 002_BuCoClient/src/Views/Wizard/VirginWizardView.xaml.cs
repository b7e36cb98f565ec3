/*
 * Hosts a wizard in a window and lays an error overlay over it. The presenter-facing methods
 * ShowDisconnectError, ShowRebootError and HideError only set bindable visibility and enabled
 * properties, and the XAML redraws from the change notices because the window is its own
 * DataContext. The error texts switch between disconnect and recovery wording based only on
 * RecoverVisible. Overlay button clicks go out as the three Error*Clicked events, and the
 * presenter reports recovery progress back through the ShowRecover* methods. Closing can be vetoed
 * by a prompt, and a completed close is passed on as the base wizard's cancel trigger.
 */
using System;
using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using Microsoft.Win32;

namespace BuCoClient.Views.Wizard
{
    public partial class VirginWizardView : WizardBase, IVirginWizardView
    {
        /// <summary>
        /// Backing delegates for the three custom events, combined and removed by their accessors
        /// and invoked by the button handlers; each is null while it has no subscriber.
        /// </summary>
        private EventHandler errorSaveClicked;
        private EventHandler errorAbortClicked;
        private EventHandler errorRecoverClicked;

        /// <summary>
        /// In WPF, Collapsed gives up layout space and Hidden keeps it, so the error parts start
        /// Collapsed while the progress and wait indicators start Hidden.
        /// </summary>
        private Visibility showError = Visibility.Collapsed;
        private Visibility recoverVisible = Visibility.Collapsed;

        /// <summary>
        /// Assigned in the constructor before DataContext is set, so the WindowTitle binding reads
        /// a loaded catalog; a missing resource leaves it null and the CatalogUpdated subscription
        /// then throws.
        /// </summary>
        private TextCatalog Catalog = null;
        private Visibility showProgress = Visibility.Hidden;
        private Visibility waitForBuCoVisible = Visibility.Hidden;
        private bool recoverEnabled = false;

        /// <summary>
        /// Gives the base class the Wizard control named in the XAML, which exists only after
        /// InitializeComponent; that is why InitializeWizardBase runs after it.
        /// </summary>
        protected override WizardControl WizardCtrl => Wizard;

        public VirginWizardView()
        {
            Catalog = (TextCatalog)Application.Current.Resources["VirginWizardCatalog"];
            InitializeComponent();
            DataContext = this;
            InitializeWizardBase();

            // An update re-announces only the title, because the other texts in this window are
            // fixed English strings.
            Catalog.CatalogUpdated += CatalogUpdated;
            Closing += VirginWizardView_Closing;
            Closed += VirginWizardView_Closed;
            var sbAnimation = (Storyboard)Resources["ST_SearchAnim"];
            // The null check skips the animation when the window resources hold no such entry.
            if(sbAnimation != null)
                sbAnimation.Begin();
        }

        private void CatalogUpdated(TextCatalog catalog)
        {
            Changed("WindowTitle");
        }

        /// <summary>
        /// The catalog's Title text serves as a format string with Header as {0}; for example,
        /// "Setup - {0}" with Header "Step 2" becomes "Setup - Step 2".
        /// </summary>
        public string WindowTitle => string.Format(Catalog["Title"].Text, Header);

        /// <summary>
        /// ErrorHeader, ErrorMessage and ProgressMessage depend only on RecoverVisible, so its
        /// setter raises a change notice for all three.
        /// </summary>
        public string ErrorHeader
        {
            get
            {
                if (RecoverVisible == Visibility.Visible)
                    return "Error Recovery";
                return "Disconnected";
            }
        }

        public string ErrorMessage
        {
            get
            {
                if (RecoverVisible == Visibility.Visible)
                    return "Problems have been discovered on the System, attempting recovery.";
                return "You got disconnected from the BuCo, trying to reconnect.";
            }
        }

        public string ProgressMessage
        {
            get
            {
                if (RecoverVisible == Visibility.Visible)
                    return "Recovering...";
                return "Reconnecting...";
            }
        }


        public Visibility ShowError
        {
            get { return showError; }
            // ErrorBackgroundVisible is derived from this value, so its binding is notified here
            // as well.
            set { showError = value; Changed("ShowError"); Changed("ErrorBackgroundVisible"); }
        }

        /// <summary>
        /// Maps Hidden to Collapsed, so the background shows only when the error is fully visible.
        /// </summary>
        public Visibility ErrorBackgroundVisible => ShowError == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RecoverVisible
        {
            get { return recoverVisible; }
            set { recoverVisible = value; Changed("RecoverVisible"); Changed("ErrorHeader"); Changed("ErrorMessage"); Changed("ProgressMessage"); }
        }

        public Visibility ShowProgress
        {
            get { return showProgress; }
            set
            {
                showProgress = value;
                Changed("ShowProgress");
            }
        }

        public bool RecoverEnabled
        {
            get { return recoverEnabled; }
            set { recoverEnabled = value; Changed("RecoverEnabled"); }
        }

        public Visibility WaitForBuCoVisible
        {
            get { return waitForBuCoVisible; }
            set { waitForBuCoVisible = value; Changed("WaitForBuCoVisible"); }
        }

        /// <summary>
        /// Explicit accessors store handlers in the private fields, which lets the click handlers
        /// invoke them directly.
        /// </summary>
        public event EventHandler ErrorSaveClicked
        {
            add { errorSaveClicked = (EventHandler)Delegate.Combine(errorSaveClicked, value); }
            remove { errorSaveClicked = (EventHandler)Delegate.Remove(errorSaveClicked, value); }
        }

        public event EventHandler ErrorAbortClicked
        {
            add { errorAbortClicked = (EventHandler)Delegate.Combine(errorAbortClicked, value); }
            remove { errorAbortClicked = (EventHandler)Delegate.Remove(errorAbortClicked, value); }
        }

        public event EventHandler ErrorRecoverClicked
        {
            add { errorRecoverClicked = (EventHandler)Delegate.Combine(errorRecoverClicked, value); }
            remove { errorRecoverClicked = (EventHandler)Delegate.Remove(errorRecoverClicked, value); }
        }

        private void VirginWizardView_Closed(object sender, EventArgs e)
        {
            // Closed fires only when Closing was not cancelled, and the close is then reported to
            // the presenter as a cancel.
            TriggerCancelClicked();
        }

        private void VirginWizardView_Closing(object sender, CancelEventArgs e)
        {
            if (WarnOnClose)
            {
                // No is the default button; answering No cancels the close and keeps the wizard
                // open.
                if (MessageBox.Show(Catalog["WarnCancelMessage"].Text, Catalog["WarnCancelHeader"].Text, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A disconnect keeps the progress visible with the "Reconnecting..." text and hides the
        /// recover controls.
        /// </summary>
        public void ShowDisconnectError()
        {
            ShowError = Visibility.Visible;
            ShowProgress = Visibility.Visible;
            RecoverVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Progress stays hidden until the user starts a recovery, and the recover button is
        /// enabled for that.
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

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no presenter has subscribed.
            errorSaveClicked?.Invoke(this, new EventArgs());
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            errorAbortClicked?.Invoke(this, new EventArgs());
        }

        private void RecoverButton_Click(object sender, RoutedEventArgs e)
        {
            errorRecoverClicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Disabling the button prevents a second recovery while one runs; the success and failure
        /// methods enable it again.
        /// </summary>
        public void ShowRecoverStarted()
        {
            ShowProgress = Visibility.Visible;
            RecoverEnabled = false;
        }

        public void ShowRecoverSuccessful()
        {
            ShowProgress = Visibility.Hidden;
            RecoverEnabled = true;
            // The message box blocks the caller until the user dismisses it.
            MessageBox.Show("The recover seems to have been successful, this is not a guarantee that no problems could be encountered later in the wizard.",
                "Recover Successful", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowRecoverFailed()
        {
            ShowProgress = Visibility.Hidden;
            RecoverEnabled = true;
            MessageBox.Show("The recovery attempt has failed! This can happen for several reasons, for example the connection to the BuCo was lost. You could attempt to start another recover.",
                "Recover Failed!!", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public string GetErrorSavePath()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                AddExtension = true,
                CheckPathExists = true,
                Filter = "BuCo configuration files (*.buco)|*.buco|All files (*.*)|*.*",
                OverwritePrompt = true,
                Title = "Save backup configuration",
                FileName = "CommissioningBackup.buco"
            };

            var result = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog gives null to
            // the caller.
            if (!result.HasValue || !result.Value)
                return null;

            return saveFileDialog.FileName;
        }

        public ConfigurationType? GetErrorSaveConfigType()
        {
            var configType = MessageBox.Show(
                "Do you want a Facade Based configuration (recommended)? Press No and you will get a Group Based configuration.",
                "Configuration Type question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            // Yes maps to FacadeBased and No to GroupBased; Cancel or closing the box returns
            // null.
            switch (configType)
            {
                case MessageBoxResult.Yes:
                    return ConfigurationType.FacadeBased;
                case MessageBoxResult.No:
                    return ConfigurationType.GroupBased;
                default:
                    return null;
            }
        }

        public override void ShowDialog(IView owner)
        {
            // The owner must be a Window, or the cast throws; the base modal show then blocks
            // until the wizard closes.
            Owner = (Window)owner;
            base.ShowDialog();
        }
    }
}
