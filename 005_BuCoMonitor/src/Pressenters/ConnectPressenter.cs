/*
 * Runs the connect dialog. It fills the view with the last host and port, then shows the view
 * modally. The view's Connect callback creates a BuCoController from the entered values. A failed
 * attempt resets the controller to null and tells the view whether the login or the connection
 * failed. Host and port are saved only when a controller survives the dialog.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoMonitor.Views;
using BuCoMonitor.Views.Interfaces;
using System.Windows;

namespace BuCoMonitor.Pressenters
{
    class ConnectPressenter
    {
        internal IConnectView View { get; private set; }
        internal bool Cancel { get; private set; }
        internal BuCoController Controller { get; private set; }
        public bool StartMonitor { get; set; }

        internal ConnectPressenter(IConnectView view)
        {
            this.View = view;
            Controller = null;
            StartMonitor = true;
            View.Connect = View_Connect;
        }

        private bool View_Connect()
        {
            View.ShowConnecting();

            // The lambda is the socket factory the controller calls with a host and port.
            Controller = new BuCoController(View.Host, View.Port, View.Username, View.Password, (h, p) => { return new BuCoSocket(h, p); }, StartMonitor);

            if (Controller.Connected)
            {
                return true;
            }

            // LoginFailed is read before the reference is dropped, so the view can pick the right
            // message.
            var loginFailed = Controller.LoginFailed;

            Controller = null;
            View.ShowConnectionFailed(loginFailed);
            return false;
        }

        internal IBuCoController Connect(Window owner)
        {
            View.Host = MonitorSettings.Default.LastHost;
            View.Port = MonitorSettings.Default.LastPort;
            // Cancel is set only when the dialog returns false. A null result leaves it false.
            Cancel = View.ShowDialog(owner) == false;

            if (Controller != null)
            {
                MonitorSettings.Default.LastHost = View.Host;
                MonitorSettings.Default.LastPort = View.Port;
                MonitorSettings.Default.Save();
            }

            return Controller;
        }
    }
}
