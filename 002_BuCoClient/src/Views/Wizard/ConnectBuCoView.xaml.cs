/*
 * Manages the page where the user connects to a BuCo and logs in. The presenter fills the
 * connection fields and calls the Show methods to move the page between states. Each Show method
 * goes through SetState, which keeps the status text, the connected flag and the busy flag
 * together. The three buttons raise events that carry only the view, so the handler reads Host,
 * Port, Username and Password back from it.
 */
using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: host and port of the BuCo, connect and disconnect, and the login when the BuCo asks for one.
    /// The Show methods set the state text and which buttons can be used.
    /// </summary>
    public partial class ConnectBuCoView : ViewBase, IConnectBuCoView
    {
        private string host, username, password, filePath, status;
        private int port;
        /// <summary>
        /// isConnected and isBusy are changed only through SetState, which also refreshes every
        /// property derived from them.
        /// </summary>
        private bool isBoCoVirgin, requiresLogin, online, ignoreOldConfiguration, isConnected, isBusy;

        public ConnectBuCoView()
        {
            // DataContext is set before InitializeComponent, so the XAML bindings find this view
            // as soon as they are created.
            this.DataContext = this;

            InitializeComponent();
        }

        #region Bound by the page only
        public string Status { get { return status; } }

        public bool IsConnected { get { return isConnected; } }

        /// <summary>
        /// True only when the page is neither connected nor busy. After ShowConnecting (false,
        /// true) it is false; after ShowConnectionFailed (false, false) it is true again.
        /// </summary>
        public bool CanConnect { get { return !isConnected && !isBusy; } }

        public bool IsOffline { get { return !online; } }

        /// <summary>
        /// busy has no property of its own; it only feeds CanConnect, which is why CanConnect is
        /// announced alongside the other two.
        /// </summary>
        private void SetState(string text, bool connected, bool busy)
        {
            status = text;
            isConnected = connected;
            isBusy = busy;
            Changed("Status");
            Changed("IsConnected");
            Changed("CanConnect");
        }
        #endregion

        #region IConnectBuCoView implementation
        public string Header
        {
            get { return "Connect to the BuCo"; }
        }

        public string Host { get { return host; } set { host = value; Changed("Host"); } }
        public int Port { get { return port; } set { port = value; Changed("Port"); } }
        public string Username { get { return username; } set { username = value; Changed("Username"); } }
        public string Password { get { return password; } set { password = value; Changed("Password"); } }
        public bool IsBoCoVirgin { get { return isBoCoVirgin; } set { isBoCoVirgin = value; Changed("IsBoCoVirgin"); } }
        public bool RequiresLogin { get { return requiresLogin; } set { requiresLogin = value; Changed("RequiresLogin"); } }
        /// <summary>
        /// IsOffline is derived from online, so the setter announces both names.
        /// </summary>
        public bool Online { get { return online; } set { online = value; Changed("Online"); Changed("IsOffline"); } }
        public string FilePath { get { return filePath; } set { filePath = value; Changed("FilePath"); } }
        public bool IgnoreOldConfiguration { get { return ignoreOldConfiguration; } set { ignoreOldConfiguration = value; Changed("IgnoreOldConfiguration"); } }

        public event ConnectBuCoAction ConnectClicked;
        public event ConnectBuCoAction DisconnectClicked;
        public event ConnectBuCoAction LoginClicked;

        public void ShowDisconnected() { SetState("Not connected.", false, false); }
        public void ShowConnecting() { SetState(Properties.Resources.strConnecting, false, true); }
        /// <summary>
        /// requiresLogin is read at the moment of the call, so RequiresLogin must be set before
        /// ShowConnected; changing it afterwards leaves the text as it was.
        /// </summary>
        public void ShowConnected() { SetState(requiresLogin ? "Connected. Please log in." : "Connected.", true, false); }
        public void ShowConnectionFailed() { SetState("The connection to the BuCo failed. Check the host and the port.", false, false); }
        public void ShowLoggingIn() { SetState("Logging in...", true, true); }
        public void ShowLoggedIn() { SetState("Logged in.", true, false); }
        /// <summary>
        /// Passes the current isConnected through unchanged, so a failed login keeps the connection
        /// state and only clears busy.
        /// </summary>
        public void ShowLoginFailed() { SetState("The login failed. Check the user name and the password.", isConnected, false); }

        public void ShowNoClearAccess()
        {
            // Keeps the page connected and not busy.
            SetState("This user may not clear the BuCo. Log in as a user who may.", true, false);
        }

        public void ShowErrorProtocolNotSupported()
        {
            // Shown without an owner window; Header is used as the caption.
            MessageBox.Show("This BuCo uses a protocol version this program does not support.", Header, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        #endregion

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Each event carries only this view. The handler reads the entered values from the
            // view's properties.
            if (ConnectClicked != null)
                ConnectClicked(this);
        }

        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            if (DisconnectClicked != null)
                DisconnectClicked(this);
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (LoginClicked != null)
                LoginClicked(this);
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so every
            // change is copied into Password here.
            Password = PasswordInput.Password;
        }
    }
}
