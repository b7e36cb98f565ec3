/*
 * A wizard page that shows a fixed "Welcome" header and lets the wizard host toggle its visibility
 * and run code on its UI thread. It binds to itself, so its XAML reads Header directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;
using Action = System.Action;

namespace BuCoClient.Views.Wizard {
	/// <summary>
	/// Interaction logic for ExtendWelcomeView.xaml
	/// </summary>
	public partial class ExtendWelcomeView : IExtendWelcomeView {
		#region Public properties

        public string Header { get { return "Welcome"; } }

        #endregion

        #region Construction
        public ExtendWelcomeView() {
            // Set before InitializeComponent so bindings created while the XAML loads already
            // resolve against this view.
            DataContext = this;
			this.InitializeComponent();
		}
		#endregion

        #region IView

        public bool Visible {
            // Hidden counts as not visible, and false collapses the page so it takes no layout
            // space.
            get { return Visibility == Visibility.Visible; }
            set {
                if (value) {
                    Visibility = Visibility.Visible;
                } else {
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        public void Dispatch(Action act) {
            // Off the UI thread, Invoke blocks the caller until the action finishes; on it, the
            // action runs inline.
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.Invoke(act);
            } else {
                act();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
