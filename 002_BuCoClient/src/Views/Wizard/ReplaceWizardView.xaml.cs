/*
 * A dialog window that hosts a WizardControl for the hardware-replacement wizard and exposes that
 * control through IReplaceWizardView. Most properties pass straight through to Wizard. The window
 * adds page-position rules on top: IsFirstPage disables Previous, and IsLastPage swaps the Next
 * caption for the Finish resource string, while nextText keeps the normal caption so it can be
 * restored. Next and Previous clicks on the wizard are re-raised as this view's events. Closing
 * the window by any route raises CancelClicked. Dispatch and BeginDispatch move work onto the UI
 * thread, either waiting for it or not.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;
using BuCoClient.Properties;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for ReplaceWizardView.xaml
    /// </summary>
    public partial class ReplaceWizardView : Window, IReplaceWizardView
    {
        #region IWizardView Members

        private bool warnOnClose;
        private bool isFirstPage;
        private bool isLastPage;
        private bool allowMaximize;

        public string WindowTitle
        {
            get { return "Replace System Hardware Wizard"; }
        }
        /// <summary>
        /// Caption for Next on pages that are not the last one. It is kept apart from
        /// Wizard.NextText because that text is overwritten with Finish on the last page.
        /// </summary>
        private String nextText = "Next";

        public ReplaceWizardView()
        {
            // Makes XAML bindings resolve against this window's own properties, such as
            // WarnOnClose.
            DataContext = this;

            InitializeComponent();

            // initialize the title with a default
            Title = WindowTitle;

            // Wizard button events are re-raised with this window as the argument. The Close
            // handler is empty, so the close button forwards nothing itself.
            Wizard.NextClicked += new WizardControl.WizardEventDelegate(Wizard_NextClicked);
            Wizard.PreviousClicked += new WizardControl.WizardEventDelegate(Wizard_PreviousClicked);
            Wizard.CloseClicked += new WizardControl.WizardEventDelegate(Wizard_CloseClicked);

            // Cancel is signalled from Closed, after the window is gone. Closing does nothing and
            // never cancels the close.
            this.Closing += new CancelEventHandler(VirginWizardView_Closing);
            this.Closed += new EventHandler(VirginWizardView_Closed);
        }

        void Wizard_CloseClicked(WizardControl wizard)
        {
        }

        void Wizard_PreviousClicked(WizardControl wizard)
        {
            if (PreviousClicked != null)
                PreviousClicked.Invoke(this);
        }

        void Wizard_NextClicked(WizardControl wizard)
        {
            if (NextClicked != null)
                NextClicked.Invoke(this);
        }

        void VirginWizardView_Closed(object sender, EventArgs e)
        {
            // This runs after every close, including the one caused by setting Visible to false.
            if (CancelClicked != null)
                CancelClicked.Invoke(this);
        }

        void VirginWizardView_Closing(object sender, CancelEventArgs e)
        {
        }

        public bool WarnOnClose
        {
            get { return warnOnClose; }
            set { warnOnClose = value; Changed("WarnOnClose"); }
        }
        public bool IsFirstPage
        {
            get { return isFirstPage; }
            set 
            {
                isFirstPage = value;
                // Setting this to true disables Previous, but setting it to false does not enable
                // it again, so callers must set PreviousEnabled themselves.
                if (isFirstPage == true)
                    Wizard.PreviousEnabled = false;
                Changed("IsFirstPage");
            }
        }
        public bool IsLastPage
        {
            get { return isLastPage; }
            set 
            { 
                isLastPage = value;

                // Example: after NextText is set to "Continue", setting IsLastPage to true shows
                // the Finish string, and setting it back to false restores "Continue".
                if (isLastPage == true)
                    Wizard.NextText = BuCoClient.Properties.Resources.strBtnFinish;
                else
                    Wizard.NextText = nextText;
                Changed("IsLastPage");
            }
        }
        public void ShowDialog(IView owner)
        {
            // The owner must really be a Window, or the cast throws InvalidCastException.
            // base.ShowDialog blocks until the window closes.
            Owner = (Window)owner;
            base.ShowDialog();
        }

        public string Header
        {
            get { return Wizard.Header; }
            set { Wizard.Header = value; }
        }

        public string NextText
        {
            get { return Wizard.NextText; }
            // On the last page the new caption is only stored, so Finish stays on screen. In that
            // case the getter returns the shown text, not the value just set.
            set { nextText = value; if (IsLastPage == false) Wizard.NextText = value; }
        }
        public string PreviousText
        {
            get { return Wizard.PreviousText; }
            set { Wizard.PreviousText = value; }
        }
        public string CancelText
        {
            get { return Wizard.CancelText; }
            set { Wizard.CancelText = value; }
        }

        public IView View
        {
            get { return Wizard.View; }
            set { Wizard.View = value; }
        }

        public bool NextEnabled
        {
            get { return Wizard.NextEnabled; }
            set { Wizard.NextEnabled = value; }
        }
        public bool PreviousEnabled
        {
            get { return Wizard.PreviousEnabled; }
            set { Wizard.PreviousEnabled = value; }
        }
        public bool CancelEnabled
        {
            get { return Wizard.CancelEnabled; }
            set { Wizard.CancelEnabled = value; }
        }

        public int NumSteps
        {
            get { return Wizard.NumSteps; }
            set { Wizard.NumSteps = value; }

        }
        public int CurrentStep
        {
            get { return Wizard.CurrentStep; }
            set { Wizard.CurrentStep = value; }
        }


        public bool IsMaximized
        {
            get { return WindowState == WindowState.Maximized; }
            set
            {
                if (value == true)
                {
                    // Requests to maximize are dropped silently while maximizing is not allowed.
                    if (AllowMaximize == false)
                        return;

                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
        }

        public bool AllowMaximize
        {
            get { return allowMaximize; }
            set
            {
                // Taking away permission to maximize first returns a maximized window to its
                // normal size.
                if (value == false)
                {
                    if (IsMaximized == true)
                        IsMaximized = false;
                }
                allowMaximize = value;
            }
        }
        #endregion

        #region These are all sheered off from the WizardControl

        /// <summary>
        /// These are plain stored values. They are not passed on to the Wizard control.
        /// </summary>
        public bool AltNextVisible { get; set; }
        public bool AltNextEnabled { get; set; }

        public event WizardAction AltNextClicked;
        public event WizardAction NextClicked;
        public event WizardAction PreviousClicked;
        public event WizardAction CancelClicked;

        public bool AskReplaceOverwriteRemoteConfig(string remoteOld, string remoteNew)
        {
            // Returns true only when the user answers Yes; any other result counts as a refusal.
            MessageBoxResult result = MessageBox.Show(String.Format("You are trying to replace a remote({0}) with an already configured remote({1})! This will throw away the configuration of the already configured remote. Are you sure you want to do this?", remoteOld, remoteNew), "", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
                return true;

            return false;
        }

        public bool Visible
        {
            get { return this.Visibility == Visibility.Visible; }
            set
            {
                // True shows the window without blocking. False closes it, which raises
                // CancelClicked through the Closed handler. WPF does not allow a closed window to
                // be shown again.
                if (value == true)
                    this.Show();
                else
                    this.Close();
            }
        }
        public void Dispatch(Action act)
        {
            if (Dispatcher.CheckAccess())
                act();
            else
                Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Unlike Dispatch, calls from other threads queue the action and return at once. On the UI
        /// thread, it still runs inline.
        /// </summary>
        public void BeginDispatch(Action act)
        {
            if (Dispatcher.CheckAccess())
                act();
            else
                Dispatcher.BeginInvoke(act);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // The event is null when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

    }
    #endregion
}
