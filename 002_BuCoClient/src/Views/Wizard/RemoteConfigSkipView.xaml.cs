/*
 * Wizard page where the user chooses whether to skip or continue remote configuration, using two
 * radio buttons that can also be selected by clicking the border around each one. The radio
 * buttons are the only store for this choice. The Skip property reads and writes them, and the
 * Checked handlers send user clicks back through the Skip setter so that bound listeners receive a
 * Skip change notification. Dispatch runs an action on the control's UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    public partial class RemoteConfigSkipView : UserControl, IRemoteConfigSkipView
    {
        public RemoteConfigSkipView()
        {
            InitializeComponent();
            // The binding context is the control itself, so the XAML bindings resolve against
            // Header, Skip and the other properties defined here.
            LayoutRoot.DataContext = this;
        }

        private void ContinueRadio_Checked(object sender, RoutedEventArgs e)
        {
            Skip = false;
        }

        private void SkipRadio_Checked(object sender, RoutedEventArgs e)
        {
            Skip = true;
        }

        private void borderSkip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the border only checks the radio button, and its Checked handler then
            // records the choice through Skip.
            SkipRadio.IsChecked = true;
        }

        private void borderContinue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContinueRadio.IsChecked = true;
        }

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region internalLogic
        void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region IView
        public string Header
        {
            get
            {
                return "Remote configuration";
            }
        }
        #endregion IView

        #region IRemoteConfigSkipView

        public bool Skip
        {
            get
            {
                // An unset (null) IsChecked counts as not skipping.
                return (bool)(SkipRadio.IsChecked??false);
            }
            set
            {
                // Checking a radio button fires its Checked handler, which calls this setter again
                // with the same value. The inner call finds the radio already checked, so the
                // recursion stops after one level, and Changed is raised by both calls.
                if(value)
                    SkipRadio.IsChecked = true;
                else
                    ContinueRadio.IsChecked = true;

                Changed("Skip");
            }
        }

        public bool Visible
        {
            get
            {
                return this.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if(value)
                    this.Visibility = System.Windows.Visibility.Visible;
                else
                    this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        public void Dispatch(Action act)
        {
            // On the UI thread the action runs inline; otherwise Invoke runs it on the UI thread
            // and blocks the caller until it finishes.
            if (this.Dispatcher.CheckAccess())
            {
                act();
            }
            else
            {
                this.Dispatcher.Invoke(act);
            }
        }
    }
}
