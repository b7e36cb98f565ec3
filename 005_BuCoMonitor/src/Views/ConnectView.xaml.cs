/*
 * WPF dialog implementing IConnectView. It uses itself as DataContext, so bindings read Host, Port
 * and Username, and each setter raises PropertyChanged. A PasswordBox cannot be bound here, so the
 * password is forwarded through PasswordChanged and read straight from the control. The Connect
 * button runs the presenter-supplied Connect delegate. Only a true result sets DialogResult and
 * closes the window. A failed attempt keeps the dialog open and shows a status message in
 * ConnectLabel, which starts hidden.
 */
using AnimeoGUIControls;
using AnimeoGUIControls.CustomControls;
using BuCoMonitor.Views.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;

namespace BuCoMonitor.Views
{
    public partial class ConnectView : CustomWindow, IConnectView, INotifyPropertyChanged
    {
        string host;
        int port;
        string username;

        public ConnectView()
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent, so the named elements already exist
            // when bindings attach.
            DataContext = this;
            ConnectLabel.Visibility = System.Windows.Visibility.Hidden;
        }



        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // With no Connect delegate the click does nothing.
            if (Connect != null && Connect())
            {
                // Setting DialogResult on a window opened with ShowDialog closes it and makes
                // ShowDialog return true.
                DialogResult = true;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Password = PasswordCtrl.Password;
        }

        #region IConnectView
        public string Host
        {
            get { return host; }
            set { host = value; Changed("Host"); }
        }
        public int Port
        {
            get { return port; }
            set { port = value; Changed("Port"); }
        }
        public string Username
        {
            get { return username; }
            set { username = value; Changed("Username"); }
        }

        public string Password
        {
            get { return PasswordCtrl.Password; }
            // Writing PasswordBox.Password raises PasswordChanged, which calls this setter again.
            // The equality check stops that from recursing.
            set { if (PasswordCtrl.Password != value) { PasswordCtrl.Password = value; } Changed("Password"); }
        }

        public bool? ShowDialog(Window owner)
        {
            Owner = owner;
            return base.ShowDialog();
        }

        public Func<bool> Connect { get; set; }

        public void ShowConnecting()
        {
            ConnectLabel.Content = AnimeoGUIControls.Properties.Resources.strConnecting;
            ConnectLabel.Visibility = System.Windows.Visibility.Visible;
        }

        public void ShowConnectionFailed(bool loginFiled)
        {
            if (loginFiled)
            {
                ConnectLabel.Content = AnimeoGUIControls.Properties.Resources.strLoginFailed;
            }
            else
            {
                ConnectLabel.Content = AnimeoGUIControls.Properties.Resources.strConnectionFailed;
            }
            ConnectLabel.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        void Changed(string property)
        {
            // The handler is copied to a local so a concurrent unsubscribe between the null check
            // and the call cannot cause a null invocation.
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        /// <summary>
        /// The explicit interface member forwards to Window.Close.
        /// </summary>
        void IConnectView.Close()
        {
            this.Close();
        }
    }
}
