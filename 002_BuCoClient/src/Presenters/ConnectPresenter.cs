/*
 * Runs the connect dialog and the connection attempt that backs it: the constructor fills the view
 * from saved settings, and a Connect click validates the port, calls TryConnect inside a progress
 * operation, then either hands the controller to RunOnSuccess and closes the view or shows a
 * message matching the ConnectResult. Connect is the entry point: with auto-connect on and
 * showAlways false it first tries a silent connection with the saved host, port and decrypted
 * password, and opens the modal dialog only if that fails. Successful and Controller are the state
 * that the click handlers leave for Connect to read once ShowDialog returns.
 */
using System;
using System.Linq;
using BuCoClient.Properties;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Unity;
using Utilities;

namespace BuCoClient.Presenters
{
    public class ConnectPresenter : PresenterBase<IConnectView>
    {
        /// <summary>
        /// Builds a controller and classifies the outcome in result. Every failure returns null,
        /// but ProtocolRequiresBuCoUpdate returns the still-usable controller, so callers must
        /// check result as well as null. An exception from construction or from reading the
        /// controller's properties is swallowed and reported as ConnectFailed.
        /// </summary>
        private static BuCoController TryConnect(string host, int port, string username, string password, out ConnectResult result)
        {
            result = ConnectResult.Success;
            BuCoController controller = null;

            try
            {
                // The factory lambda lets the controller open its own socket for the host and port
                // it is given.
                controller = new BuCoController(host, port, username, password, (h, p) => new BuCoSocket(h, p));

                // Login failure is checked before Connected. Each rejected controller is disposed
                // before null is returned so its connection is not left open.
                if (controller.LoginFailed)
                {
                    result = ConnectResult.LoginFailed;
                    controller.Dispose();
                    return null;
                }

                if (controller.Connected)
                {
                    var version = controller.ModelVersion;
                    if (controller.IsProtocolTooNew || controller.IsProtocolTooOld)
                    {
                        result = ConnectResult.ProtocolNotSupported;
                        controller.Dispose();
                        return null;
                    }
                    // The model version check is skipped entirely when the running config has no
                    // parameters or the version is -1.
                    if (controller.RunningConfig.Parameters.Count > 0 && version != -1
                        && (version < BuCo.OldestSupportedModelVersion || version > BuCo.CurrentModelVersion))
                    {
                        result = ConnectResult.ModelNotSupported;
                        controller.Dispose();
                        return null;
                    }
                    // A compatibility break is not fatal: the controller is still returned, with
                    // only the result carrying the warning.
                    if (controller.DoesProtocolBreakCompatibility)
                    {
                        result = ConnectResult.ProtocolRequiresBuCoUpdate;
                    }
                    return controller;
                }
                // Reached when the controller was built but is not Connected.
                result = ConnectResult.ConnectFailed;
                controller.Dispose();
                controller = null;
            }
            catch
            {
                // Covers any throw in the block, including one from the constructor, which leaves
                // nothing to dispose.
                result = ConnectResult.ConnectFailed;
                controller = null;
            }
            return controller;
        }

        /// <summary>
        /// Set true only after an attempt yields a controller; Connect reads it after ShowDialog
        /// returns to decide whether to save settings.
        /// </summary>
        private bool Successful { get; set; }

        private IBuCoController Controller { get; set; }
        /// <summary>
        /// Called with the new controller before the view closes on the dialog path, or before
        /// Connect returns on the auto-connect path.
        /// </summary>
        public Action<IBuCoController> RunOnSuccess { get; set; }

        public ConnectPresenter(IConnectView view)
            : base(view)
        {
            View.Host = Settings.Default.LastHost;
            View.Port = Settings.Default.LastPort;
            View.Username = Settings.Default.LastUser;
            View.AutoConnect = Settings.Default.AutoConnect;
            View.DefaultPort = 10000;
            View.LatestHosts = Settings.Default.LatestHosts;
            View.ConnectClicked += View_ConnectClicked;
            View.CancelClicked += View_CancelClicked;
            View.PropertyChanged += View_PropertyChanged;
        }

        /// <summary>
        /// Clearing state here makes Connect see Successful as false after the dialog closes and
        /// return null.
        /// </summary>
        private void View_CancelClicked()
        {
            Controller = null;
            Successful = false;
            View.Close();
        }

        private void View_ConnectClicked()
        {
            var port = View.Port;
            // Valid TCP port range; for example 0 or 70000 shows the invalid-port message and no
            // connection is attempted.
            if (port < 1 || port > 65535)
            {
                View.ShowInvalidPort();
                return;
            }

            // Auto-connect is allowed only for the operator account, compared case-insensitively.
            // For any other user the checkbox is cleared with a message, but the connection
            // attempt still goes ahead.
            if (View.AutoConnect && !String.Equals(View.Username, "operator", StringComparison.InvariantCultureIgnoreCase))
            {
                View.ShowInvalidUser4AutoCon();
                View.AutoConnect = false;
            }

            View.ShowConnecting();

            // View updates inside this callback go through Dispatch or BeginDispatch.
            App.MainPresenter.ShowProgress(View, () =>
            {
                ConnectResult result;
                // The Controller set here is what Connect returns once the dialog has closed.
                Controller = TryConnect(View.Host, port, View.Username, View.StrPassword, out result);
                if (Controller != null)
                {
                    // The update warning is shown, but the connection is kept and treated as a
                    // success.
                    if (result == ConnectResult.ProtocolRequiresBuCoUpdate)
                    {
                        View.ShowProtocolRequiresBuCoUpdate();
                    }
                    Successful = true;
                    Settings.Default.LastUser = View.Username;
                    Settings.Default.Save();
                    App.Container.Resolve<VirginPresenter>().StatusMessage = Resources.strConnecting;
                    ((WindowBase)View).BeginDispatch(() =>
                    {
                        if (RunOnSuccess != null)
                        {
                            RunOnSuccess(Controller);
                        }
                        View.Close();
                        System.Windows.Application.Current.MainWindow.Activate();
                    });
                    return;
                }

                // Failure path: result picks the message, and any unlisted value falls back to the
                // connect-failed message.
                View.Dispatch(() =>
                {
                    switch (result)
                    {
                        case ConnectResult.ConnectFailed:
                            View.ShowConnectFailed();
                            break;
                        case ConnectResult.LoginFailed:
                            View.ShowLoginFailed();
                            break;
                        case ConnectResult.ProtocolNotSupported:
                            View.ShowProtocolNotSupported();
                            break;
                        case ConnectResult.ProtocolRequiresBuCoUpdate:
                            View.ShowProtocolRequiresBuCoUpdate();
                            break;
                        case ConnectResult.ModelNotSupported:
                            View.ShowModelNotSupported();
                            break;
                        default:
                            View.ShowConnectFailed();
                            break;
                    }
                });
            });
        }

        private void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the connected controller, or null when the user cancels. Passing true for
        /// showAlways forces the dialog even when auto-connect is set.
        /// </summary>
        public IBuCoController Connect(bool showAlways, IView owner)
        {
            Successful = false;
            if (View.AutoConnect && !showAlways)
            {
                ConnectResult result;
                // The stored password is encrypted. If decrypting throws, the error is ignored and
                // the stored text is passed on unchanged.
                string userPassword = Settings.Default.Password;
                if (!string.IsNullOrEmpty(userPassword))
                {
                    try
                    {
                        userPassword = Settings.Default.Password.Decrypt();
                    }
                    catch { }
                }
                // Host and port come from settings, but the username comes from the view, which
                // the constructor filled from LastUser.
                Controller = TryConnect(Settings.Default.LastHost, Settings.Default.LastPort, View.Username, userPassword, out result);
                if (Controller != null)
                {
                    Successful = true;
                    if (RunOnSuccess != null)
                    {
                        RunOnSuccess(Controller);
                    }
                    return Controller;
                }
            }

            // Blocks until the view closes through a successful connect or Cancel; Successful then
            // says which.
            View.ShowDialog(owner);
            if (Successful)
            {
                Settings.Default.LastHost = View.Host;
                Settings.Default.LastPort = View.Port;
                // An entry is added only if none has the same host and port; the same host on a
                // different port adds a second entry.
                if (!Settings.Default.LatestHosts.Any(e => e.Name == View.Host && e.Value == Settings.Default.LastPort))
                {
                    Settings.Default.LatestHosts.Add(new NameValue(View.Host, Settings.Default.LastPort));
                }
                if (!View.Username.Equals("sydera", StringComparison.InvariantCultureIgnoreCase))
                {
                    Settings.Default.LastUser = View.Username;  //Do not save "sydera" as it belongs to the connection pane
                }
                // The password is stored only for operator with auto-connect. If encryption
                // throws, the saved AutoConnect value is left as it was.
                if (View.AutoConnect && View.Username.Equals("operator", StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        Settings.Default.Password = View.StrPassword.Encrypt();
                        Settings.Default.AutoConnect = true;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Settings.Default.AutoConnect = false;
                }
                Settings.Default.Save();
                return Controller;
            }

            //if canelled, we want to save the state of "AutoConnect"
            if (!View.AutoConnect)
            {
                // Only a cleared checkbox is saved on cancel, so cancelling never switches
                // auto-connect on.
                Settings.Default.AutoConnect = View.AutoConnect;
                Settings.Default.Save();
            }
            return null;
        }

        /// <summary>
        /// Unhooks the three view handlers that the constructor attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            Controller = null;
            View.ConnectClicked -= View_ConnectClicked;
            View.CancelClicked -= View_CancelClicked;
            View.PropertyChanged -= View_PropertyChanged;
        }
    }
}
