/*
 * A user control where the user picks which kind of hardware to replace using radio buttons. Each
 * click handler sets Type, and Type raises change notifications for itself and for
 * SupportsSkipDiscover, so XAML bound under LayoutRoot refreshes. Dispatch lets callers on other
 * threads run work on the control's UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;
using BuCoClient.Properties;

namespace BuCoClient.Views
{
    [Obsolete]
    public partial class ReplaceTypeView : UserControl, IReplaceTypeView
    {
        private Wizard.Interfaces.ReplaceType type;
        private bool skipDiscover;
        private bool isOnline;

        public bool SupportsSkipDiscover
        {
            // This has no setter because it is worked out from Type: it is true only for Actuator
            // and IPIO. For example, clicking the Remote radio makes it false.
            get { return ((Type == ReplaceType.Actuator) || (Type == ReplaceType.IPIO)); }
        }

        public ReplaceTypeView()
        {
            InitializeComponent();

            // The binding source is set on LayoutRoot instead of on the control itself, so XAML
            // inside binds to this control's properties and any DataContext a parent gives the
            // control stays as it is.
            LayoutRoot.DataContext = this;

        }
        public string Header
        {
            get { return "Welcome"; }
        }

        public ReplaceType Type 
        {
            get { return type; }
            // SupportsSkipDiscover must be announced here too, because it depends on Type; without
            // this, bindings to it would keep showing the old value.
            set { type = value; Changed("Type"); Changed("SupportsSkipDiscover"); }
        }

        public bool SkipDiscover
        {
            get { return skipDiscover; }
            set { skipDiscover = value; Changed("SkipDiscover"); }
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set { isOnline = value; Changed("IsOnline"); }
        }

        private void ActuatorRadio_Click(object sender, RoutedEventArgs e)
        {
            Type = ReplaceType.Actuator;
        }

        private void RemoteRadio_Click(object sender, RoutedEventArgs e)
        {
            Type = ReplaceType.Remote;
        }

        private void IPIORadio_Click(object sender, RoutedEventArgs e)
        {
            Type = ReplaceType.IPIO;
        }

        private void BuCoRadio_Click(object sender, RoutedEventArgs e)
        {
            Type = ReplaceType.BuCo;
        }

        private void SensorRadio_Click(object sender, RoutedEventArgs e)
        {
            Type = ReplaceType.Sensor;
        }

        public bool Visible
        {
            get { return this.Visibility == Visibility.Visible; }
            set
            {
                // When false, the control is collapsed instead of hidden, so it gives up its
                // layout space.
                if (value == true)
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Collapsed;

            }
        }
        public void Dispatch(Action act)
        {
            // On the UI thread, the action runs inline. From any other thread, Invoke blocks until
            // the UI thread has run it.
            if (Dispatcher.CheckAccess())
                act();
            else
                Dispatcher.Invoke(act);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // The event is null when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
