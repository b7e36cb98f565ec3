/*
 * An abstract wizard window that wraps a WizardControl supplied by each subclass. It forwards the
 * control's header, button texts, enabled flags and step counters, and re-raises its Next,
 * Previous and AltNext clicks as its own events with the window as sender. Subclasses must call
 * InitializeWizardBase once WizardCtrl is available, or those clicks never reach subscribers;
 * Cancel is raised only when a subclass calls TriggerCancelClicked. The window also manages
 * first-page and last-page button state, maximizing limited by AllowMaximize, modal display over
 * an owner, and running actions on its UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using BuCoClient.Controls;
using BuCoClient.Properties;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard {
    /// <summary>
    /// Base window for the wizards
    /// </summary>
    public abstract class WizardBase : Window, IWizardView {
        /// <summary>
        /// Holds the caller's Next label so it can be restored after the last page's Finish label
        /// replaces it.
        /// </summary>
        private string nextText = "Next";
        private bool warnOnClose;
        private bool isFirstPage;
        private bool isLastPage;
        private bool allowMaximize;
        #region Events

        public event WizardAction AltNextClicked;
        public event WizardAction NextClicked;
        public event WizardAction PreviousClicked;
        public event WizardAction CancelClicked;

        #endregion

        /// <summary>
        /// Every forwarded property and InitializeWizardBase read this, so a null here throws
        /// NullReferenceException.
        /// </summary>
        protected abstract WizardControl WizardCtrl { get; }

        protected void InitializeWizardBase() {
            // Each call adds another subscription, so calling this twice raises every event twice.
            WizardCtrl.NextClicked += WizardCtrl_NextClicked;
            WizardCtrl.PreviousClicked += WizardCtrl_PreviousClicked;
            WizardCtrl.AltNextClicked += WizardCtrl_AltNextClicked;
        }

        private void WizardCtrl_AltNextClicked(WizardControl wizard) {
            if (AltNextClicked != null) {
                AltNextClicked(this);
            }
        }

        private void WizardCtrl_PreviousClicked(WizardControl wizard) {
            if (PreviousClicked != null) {
                PreviousClicked(this);
            }
        }

        private void WizardCtrl_NextClicked(WizardControl wizard) {
            if (NextClicked != null) {
                NextClicked(this);
            }
        }

        /// <summary>
        /// Subclasses call this themselves; no WizardCtrl click raises CancelClicked here.
        /// </summary>
        protected void TriggerCancelClicked() {
            if (CancelClicked != null) {
                CancelClicked(this);
            }
        }

        #region WizardProperties
        public bool WarnOnClose {
            get { return warnOnClose; }
            set {
                warnOnClose = value;
                Changed("WarnOnClose");
            }
        }
        public bool IsFirstPage {
            get { return isFirstPage; }
            set {
                isFirstPage = value;
                // Only disables Previous; setting false does not re-enable it, which is left to
                // PreviousEnabled.
                if (isFirstPage) {
                    WizardCtrl.PreviousEnabled = false;
                }
                Changed("IsFirstPage");
            }
        }

        public bool IsLastPage {
            get { return isLastPage; }
            set {
                isLastPage = value;
                // For example, after NextText = "Install", true shows the Finish resource string
                // and false restores "Install".
                WizardCtrl.NextText = isLastPage ? BuCoClient.Properties.Resources.strBtnFinish : nextText;
                Changed("IsLastPage");
            }
        }
        #endregion

        #region IWizardView
        public string Header {
            get { return WizardCtrl.Header; }
            set { WizardCtrl.Header = value; }
        }

        public string NextText {
            // Returns the control's text, which on the last page is the Finish label rather than
            // the stored value.
            get { return WizardCtrl.NextText; }
            set {
                nextText = value;
                // On the last page the new text is only stored, so Finish stays until IsLastPage
                // turns false.
                if (!IsLastPage) {
                    WizardCtrl.NextText = value;
                }
            }
        }

        public string PreviousText {
            get { return WizardCtrl.PreviousText; }
            set { WizardCtrl.PreviousText = value; }
        }

        public string CancelText {
            get { return WizardCtrl.CancelText; }
            set { WizardCtrl.CancelText = value; }
        }

        public IView View {
            get { return WizardCtrl.View; }
            set { WizardCtrl.View = value; }
        }

        public bool NextEnabled {
            get { return WizardCtrl.NextEnabled; }
            set { WizardCtrl.NextEnabled = value; }
        }

        public bool PreviousEnabled {
            get { return WizardCtrl.PreviousEnabled; }
            set { WizardCtrl.PreviousEnabled = value; }
        }

        public bool CancelEnabled {
            get { return WizardCtrl.CancelEnabled; }
            set { WizardCtrl.CancelEnabled = value; }
        }

        public int NumSteps {
            get { return WizardCtrl.NumSteps; }
            set { WizardCtrl.NumSteps = value; }
        }

        public int CurrentStep {
            get { return WizardCtrl.CurrentStep; }
            set { WizardCtrl.CurrentStep = value; }
        }
        public bool AltNextVisible {
            get { return WizardCtrl.AltNextVisible; }
            set { WizardCtrl.AltNextVisible = value; }
        }
        public bool AltNextEnabled {
            get { return WizardCtrl.AltNextEnabled; }
            set { WizardCtrl.AltNextEnabled = value; }
        }
        public bool IsMaximized {
            // Minimized counts as not maximized.
            get { return WindowState == WindowState.Maximized; }
            set {
                if (value) {
                    // A request to maximize is ignored unless AllowMaximize is true; notifications
                    // fire only on an actual state change.
                    if (AllowMaximize) {
                        if (WindowState != WindowState.Maximized) {
                            WindowState = WindowState.Maximized;
                            Changed("IsMaximized");
                        }
                    }
                } else {
                    // This also restores a minimized window to Normal.
                    if (WindowState != WindowState.Normal) {
                        WindowState = WindowState.Normal;
                        Changed("IsMaximized");
                    }
                }
            }
        }

        public bool AllowMaximize {
            get { return allowMaximize; }
            set {
                // Restores the window first, so it never stays maximized once maximizing is
                // disallowed.
                if (!value && IsMaximized) {
                    IsMaximized = false;
                }
                if (allowMaximize != value) {
                    allowMaximize = value;
                    Changed("AllowMaximize");
                }
            }
        }
        #endregion

        #region IView
        public virtual void ShowDialog(IView owner) {
            // The direct cast throws InvalidCastException if owner is not a Window;
            // base.ShowDialog then blocks until the window closes, and its result is discarded.
            Owner = (Window)owner;
            base.ShowDialog();
        }

        public bool Visible {
            get { return Visibility == Visibility.Visible; }
            set {
                if (value) {
                    // True shows the window modelessly; false closes it, and WPF does not allow a
                    // closed window to be shown again.
                    Show();
                } else {
                    Close();
                }
            }
        }

        public void Dispatch(Action act) {
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.Invoke(act);
            } else {
                act();
            }
        }

        // dispatched via BeginInvoke, returns without waiting for the dispatched action
        public void BeginDispatch(Action act) {
            // From the UI thread the action runs at once, before this returns; only calls from
            // other threads are queued.
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.BeginInvoke(act);
            } else {
                act();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Changed(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
