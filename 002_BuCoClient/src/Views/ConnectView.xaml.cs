/*
 * The connect dialog gathers a host, port, user and password, and shows how the attempt went. The
 * window is its own DataContext, so the XAML binds to these properties by name, and each setter
 * passes its property name to Changed. Choosing a recent host fills Host and Port and raises
 * HostSelected. The buttons only raise ConnectClicked or CancelClicked. The presenter subscribed
 * to those events does the connecting and reports each stage through the Show methods, which all
 * write to the same status text.
 */
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views
{
    /// <summary>
    /// The connect dialog: host, port, user and password, the recent hosts, and the state of the attempt.
    /// </summary>
    public partial class ConnectView : WindowBase, IConnectView
    {
        private string host;
        private ushort port;
        private int defaultPort;
        private StringIntCollection latestHosts;
        private bool autoConnect;
        private string username;

        public ConnectView()
        {
            InitializeComponent();
            // Setting the window as its own DataContext is what lets the XAML bind to Host, Port
            // and the other properties here.
            DataContext = this;
        }

        public string Host
        {
            get { return host; }
            set { host = value; Changed("Host"); }
        }

        public ushort Port
        {
            get { return port; }
            set { port = value; Changed("Port"); }
        }

        public int DefaultPort
        {
            get { return defaultPort; }
            set { defaultPort = value; Changed("DefaultPort"); }
        }

        public StringIntCollection LatestHosts
        {
            get { return latestHosts; }
            set { latestHosts = value; Changed("LatestHosts"); }
        }

        public bool AutoConnect
        {
            get { return autoConnect; }
            set { autoConnect = value; Changed("AutoConnect"); }
        }

        public string Username
        {
            get { return username; }
            set { username = value; Changed("Username"); }
        }

        /// <summary>
        /// A PasswordBox can't be bound, so the password is read from it and written to it.
        /// </summary>
        public string StrPassword
        {
            get { return PasswordCtrl.Password; }
            // Nothing is kept in a field, so a read always returns what the box holds at that
            // moment.
            set { PasswordCtrl.Password = value; }
        }

        public event ConnectAction ConnectClicked;
        public event ConnectAction CancelClicked;
        public event ConnectHostAction HostSelected;

        public void ShowConnecting() { ShowStatus(Properties.Resources.strConnecting); }
        public void ShowLoading() { ShowStatus("Loading the configuration..."); }
        public void ShowConnectFailed() { ShowStatus("The connection to the BuCo failed."); }
        public void ShowLoadFailed() { ShowStatus("The configuration could not be loaded from the BuCo."); }
        public void ShowLoginFailed() { ShowStatus("The user name or the password is wrong."); }
        public void ShowProtocolNotSupported() { ShowStatus("The BuCo speaks a protocol version this client does not support."); }
        public void ShowProtocolRequiresBuCoUpdate() { ShowStatus("The firmware of the BuCo should be updated to work with this client."); }
        public void ShowModelNotSupported() { ShowStatus("The configuration of the BuCo has a model version this client does not support."); }
        public void ShowInvalidPort() { ShowStatus("The port must be a number from 1 to 65535."); }
        public void ShowNoUsername() { ShowStatus("Enter a user name."); }
        public void ShowInvalidUser4AutoCon() { ShowStatus("Only the operator can connect automatically."); }

        /// <summary>
        /// The owner is set only when the view is a Window; for any other IView the cast yields
        /// null and the dialog opens with no owner. base.ShowDialog blocks until the window closes.
        /// </summary>
        public void ShowDialog(IView owner)
        {
            Owner = owner as Window;
            base.ShowDialog();
        }

        private void ShowStatus(string text)
        {
            // Each message replaces the one before, so only the latest stage of the attempt is
            // shown.
            StatusText.Text = text;
        }

        private void RecentHosts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = RecentHosts.SelectedItem as NameValue;
            // A cleared selection gives null, and returning here keeps the Host and Port already
            // entered.
            if (selected == null)
                return;
            Host = selected.Name;
            // The cast keeps the low 16 bits of the stored int: 10000 stays 10000, while 70000
            // becomes 4464.
            Port = (ushort)selected.Value;
            // Host and Port are set before HostSelected is raised, so a handler that reads them
            // sees the chosen host.
            if (HostSelected != null)
                HostSelected(selected.Name);
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing.
            if (ConnectClicked != null)
                ConnectClicked();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked();
        }
    }
}
