/*
 * Wizard page that connects to a BuCo controller over a socket, logs in and decides whether the
 * wizard may move on. Connect and login run inside ProgressIndicator2.ShowDuring over the wizard
 * window and send their view updates back through View.Dispatch. UpdateViewConnectionStatus turns
 * the controller's state into view flags and the Next button, and a failure disposes and clears
 * the controller. NextEnabled holds the page's own Next state, which Show applies to the wizard
 * each time the page appears.
 */
using System;
using System.Windows;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    public class ConnectBuCoPressenter : WizardPagePresenterBase<IConnectBuCoView>
    {
        /// <summary>
        /// The getter returns the remote or local controller according to View.Online. The setter
        /// casts the value to both types, so the one it is not becomes null and assigning null
        /// clears both.
        /// </summary>
        public IBuCoController Controller
        {
            get
            {
                if (View.Online)
                {
                    return RemoteController;
                }
                else
                {
                    return LocalController;
                }
            }
            set
            {
                RemoteController = value as BuCoController;
                LocalController = value as LocalController;
            }
        }

        private LocalController LocalController { get; set; }

        private BuCoController RemoteController { get; set; }

        private bool NextEnabled { get; set; }

        public ConnectBuCoPressenter(IConnectBuCoView view)
            : base(view)
        {
            View.ConnectClicked += View_ConnectClicked;
            View.DisconnectClicked += View_DisconnectClicked;
            View.LoginClicked += View_LoginClicked;

            // The last host and port from settings are the starting values of the fields.
            View.Host = Settings.Default.LastHost;
            View.Port = Settings.Default.LastPort;

            if (RemoteController != null)
            {
                View.Host = RemoteController.Host;
                View.Port = RemoteController.Port;
                View.Online = true;
                var conf = new Configuration(RemoteController.RunningConfig, RemoteController);
                UpdateViewConnectionStatus(true);
            }
            else if (LocalController != null)
            {
                View.Online = false;
                View.FilePath = LocalController.Filename;
                View.ShowDisconnected();
            }
            else
            {
                View.Online = true;
                View.ShowDisconnected();
            }
        }

        /// <summary>
        /// Checks run in order: failed login, a user level other than Clear, then an unsupported
        /// protocol; only a passing login at Clear level with a supported protocol enables Next.
        /// </summary>
        private void View_LoginClicked(IConnectBuCoView sender)
        {
            View.ShowLoggingIn();
            ProgressIndicator2.ShowDuring((Window)Wizard, () =>
            {
                try
                {
                    // A null password is sent as an empty string.
                    var loginSuccessful = RemoteController.Login(View.Username, View.Password ?? "", true);
                    // Protocol checks only count after a successful login.
                    var wrongProtocolVersion = loginSuccessful && (RemoteController.IsProtocolTooNew || RemoteController.IsProtocolTooOld || RemoteController.DoesProtocolBreakCompatibility);

                    View.Dispatch(() =>
                    {
                        if (!loginSuccessful)
                            View.ShowLoginFailed();
                        else if (RemoteController.UserLevel != UserLevel.Clear)
                            View.ShowNoClearAccess();
                        else if (wrongProtocolVersion)
                        {
                            View.ShowLoginFailed();
                            // An unsupported protocol disposes and drops the controller, resets
                            // the view flags and shows the disconnected state with a protocol
                            // error, the same steps UpdateViewConnectionStatus takes.
                            RemoteController.Dispose();
                            RemoteController = null;

                            View.IsBoCoVirgin = false;
                            View.RequiresLogin = false;
                            View.IgnoreOldConfiguration = false;

                            Wizard.NextEnabled = NextEnabled = false;

                            View.ShowDisconnected();
                            View.ShowErrorProtocolNotSupported();
                        }
                        else
                        {
                            View.ShowLoggedIn();
                            Wizard.NextEnabled = NextEnabled = true;
                        }
                    });
                }
                catch
                {
                    View.ShowLoginFailed();
                }
            });
        }

        /// <summary>
        /// Any previous controller is disposed before a new one is built. If the constructor
        /// throws, RemoteController stays null and UpdateViewConnectionStatus shows the page as
        /// disconnected with Next off.
        /// </summary>
        private void View_ConnectClicked(IConnectBuCoView sender)
        {
            View.ShowConnecting();
            ProgressIndicator2.ShowDuring((Window)Wizard, () =>
                                                      {
                                                          try
                                                          {
                                                              if (RemoteController != null)
                                                              {
                                                                  RemoteController.Dispose();
                                                                  RemoteController = null;
                                                              }
                                                              RemoteController = new BuCoController(View.Host, View.Port, "<default-user>", "<default-password>", (h, p) => new BuCoSocket(h, p), false);
                                                          }
                                                          catch (Exception)
                                                          {
                                                              RemoteController = null;
                                                          }
                                                          View.Dispatch(() => UpdateViewConnectionStatus(true));
                                                      });
        }

        private void View_DisconnectClicked(IConnectBuCoView sender)
        {
            // Controller resolves through View.Online, so the remote controller is only disposed
            // while the view is in online mode; assigning null then clears both controllers.
            var rc = Controller as BuCoController;
            if (rc != null) rc.Dispose();
            Controller = null;
            Wizard.NextEnabled = NextEnabled = false;
            View.ShowDisconnected();
        }

        /// <summary>
        /// NextEnabled is reapplied so that showing the page again restores the Next state it last
        /// computed.
        /// </summary>
        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            if (RemoteController != null)
            {
                // With a live controller the virgin flag is re-read from its running config; login
                // is required unless the user level is Clear and the BuCo is virgin.
                var conf = new Configuration(RemoteController.RunningConfig, RemoteController);
                View.IsBoCoVirgin = conf.Virgin;
                View.RequiresLogin = conf.Controller.UserLevel != UserLevel.Clear || !View.IsBoCoVirgin;
            }

            Wizard.NextEnabled = NextEnabled;
        }

        public override bool NextPressed()
        {
            return base.NextPressed();
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Maps the controller's state to the view, checked in order: no controller, failed login,
        /// unsupported protocol, connected, and otherwise a failed connection; an exception at any
        /// step counts as a failed connection.
        /// </summary>
        private void UpdateViewConnectionStatus(bool updateLogin)
        {
            try
            {
                if (RemoteController == null)
                {
                    View.IsBoCoVirgin = false;
                    View.RequiresLogin = false;
                    View.IgnoreOldConfiguration = false;
                    Wizard.NextEnabled = NextEnabled = false;
                    View.ShowDisconnected();
                }
                else if (RemoteController.LoginFailed)
                {
                    View.IsBoCoVirgin = false;
                    View.RequiresLogin = true;
                    View.IgnoreOldConfiguration = false;
                    Wizard.NextEnabled = NextEnabled = false;
                    View.ShowConnected();
                }
                else if (RemoteController.IsProtocolTooNew || RemoteController.IsProtocolTooOld || RemoteController.DoesProtocolBreakCompatibility)
                {
                    RemoteController.Dispose();
                    RemoteController = null;

                    View.IsBoCoVirgin = false;
                    View.RequiresLogin = false;
                    View.IgnoreOldConfiguration = false;

                    Wizard.NextEnabled = NextEnabled = false;

                    View.ShowDisconnected();
                    View.ShowErrorProtocolNotSupported();
                }
                else if (RemoteController.Connected)
                {
                    // The running config tells whether the BuCo is virgin; a user level other than
                    // Clear first triggers a login with the built-in user and password.
                    var conf = new Configuration(RemoteController.RunningConfig, RemoteController);
                    View.IsBoCoVirgin = conf.Virgin;
                    if (RemoteController.UserLevel != UserLevel.Clear)
                        RemoteController.Login("<default-user>", "<default-password>", false);
                    // IgnoreOldConfiguration takes the RequiresLogin value from before it is
                    // updated below.
                    View.IgnoreOldConfiguration = View.RequiresLogin;
                    if (updateLogin)
                    {
                        // Next is enabled only for a virgin BuCo reached at Clear level: a virgin
                        // one at Clear gives RequiresLogin false and Next on, while a non-virgin
                        // one gives RequiresLogin true and Next off until the login handler
                        // succeeds.
                        View.RequiresLogin = RemoteController.UserLevel != UserLevel.Clear || !View.IsBoCoVirgin;
                        NextEnabled = View.IsBoCoVirgin && !View.RequiresLogin;
                        if (Wizard != null)
                            Wizard.NextEnabled = NextEnabled;
                    }
                    else
                    {
                        // Without updateLogin only the user level decides RequiresLogin, and Next
                        // is left as it was.
                        View.RequiresLogin = RemoteController.UserLevel != UserLevel.Clear;
                    }
                    View.ShowConnected();
                }
                else
                {
                    
                    if (Wizard != null)
                        Wizard.NextEnabled = NextEnabled = false;
                    // A controller that neither failed login nor connected is disposed and
                    // cleared.
                    RemoteController.Dispose();
                    RemoteController = null;
                    View.ShowConnectionFailed();
                }
            }
            catch
            {
                if (Wizard != null)
                    Wizard.NextEnabled = NextEnabled = false;
                // The controller is only disposed if it still exists, since the exception may come
                // after it was cleared.
                if (RemoteController != null)
                {
                    RemoteController.Dispose();
                    RemoteController = null;
                }
                View.ShowConnectionFailed();
            }
        }
    }
}
