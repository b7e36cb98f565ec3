/*
 * Shows the last wizard step. It passes the upload button click and the Save command on to
 * subscribers through two events. Three state methods, which a caller runs as an upload starts,
 * fails or succeeds, switch which labels and buttons are visible and enabled.
 */
using System;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using System.Windows;
using System.Windows.Input;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaktionslogik für ExtendDoneView.xaml
    /// </summary>
    public partial class ExtendDoneView : ViewBase, IExtendDoneView
    {
        /// <summary>
        /// Passes this view to subscribers. With no subscriber the event is null, so the click does
        /// nothing rather than throwing.
        /// </summary>
        private void UploadButton_Click (object sender, RoutedEventArgs e)
        {
            if (UploadConfiguration != null)
            {
                UploadConfiguration (this);
            }
        }

        /// <summary>
        /// Handles the Save command by raising SaveConfiguration with empty EventArgs, and is
        /// skipped when nothing subscribes.
        /// </summary>
        private void Save_Executed (object sender, ExecutedRoutedEventArgs e)
        {
            if (SaveConfiguration != null)
            {
                SaveConfiguration (this, new EventArgs ());
            }
        }

        public string Header
        {
            get
            {
                return "Done";
            }
        }

        public event ExtendDoneAction UploadConfiguration;
        public event EventHandler SaveConfiguration;

        public ExtendDoneView ()
        {
            // Set before InitializeComponent so that bindings declared in the XAML resolve against
            // this view's own properties.
            DataContext = this;
            InitializeComponent ();
        }

        /// <summary>
        /// Disables both buttons and hides every result indicator, so that no second upload or save
        /// can start while one is running.
        /// </summary>
        public void Uploading ()
        {
            UploadFailedLabel.Visibility = Visibility.Hidden;
            UploadSuccessfulLabel.Visibility = Visibility.Hidden;
            UploadSuccessfulStack.Visibility = Visibility.Hidden;
            UploadSuccessfulPath.Visibility = Visibility.Hidden;
            UploadButton.IsEnabled = false;
            SaveConfigButton.IsEnabled = false;
        }

        /// <summary>
        /// Re-enables both buttons and makes the save button visible, so the user can retry the
        /// upload or save the configuration instead.
        /// </summary>
        public void UploadFailed ()
        {
            UploadFailedLabel.Visibility = Visibility.Visible;

            SaveConfigButton.Visibility = Visibility.Visible;
            SaveConfigButton.IsEnabled = true;

            UploadButton.IsEnabled = true;

            UploadSuccessfulLabel.Visibility = Visibility.Hidden;
            UploadSuccessfulStack.Visibility = Visibility.Hidden;
            UploadSuccessfulPath.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides the save button instead of disabling it and keeps upload disabled, so only the
        /// success label, stack and path stay visible.
        /// </summary>
        public void UploadSuccessful ()
        {
            UploadFailedLabel.Visibility = Visibility.Hidden;
            SaveConfigButton.Visibility = Visibility.Hidden;
            UploadSuccessfulLabel.Visibility = Visibility.Visible;
            UploadSuccessfulStack.Visibility = Visibility.Visible;
            UploadSuccessfulPath.Visibility = Visibility.Visible;
            UploadButton.IsEnabled = false;
        }
    }
}
