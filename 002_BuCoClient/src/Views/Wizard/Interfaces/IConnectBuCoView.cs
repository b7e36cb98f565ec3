/*
 * Wizard page for connecting and logging in. Host, Port and the credentials are read from it. The
 * three events start connect, disconnect or login, and each Show method puts the page into one
 * state of that process or reports one kind of failure.
 */
using BuCoClient.Views.Interfaces;
using Utilities;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void ConnectBuCoAction(IConnectBuCoView sender);

    public interface IConnectBuCoView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        string Host { get; set; }
        int Port { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        /// <summary>
        /// IsBoCoVirgin, RequiresLogin and Online are state flags that the caller sets next to the
        /// connection fields.
        /// </summary>
        bool IsBoCoVirgin { get; set; }
        bool RequiresLogin { get; set; }
        bool Online { get; set; }
        string FilePath { get; set; }
        bool IgnoreOldConfiguration { get; set; }

        event ConnectBuCoAction ConnectClicked;
        event ConnectBuCoAction DisconnectClicked;
        event ConnectBuCoAction LoginClicked;

        /// <summary>
        /// Each Show method stands for one state; the caller picks which one to call as connecting
        /// and login go ahead or fail.
        /// </summary>
        void ShowDisconnected();
        void ShowConnecting();
        void ShowConnected();
        void ShowConnectionFailed();
        void ShowLoggingIn();
        void ShowLoggedIn();
        void ShowLoginFailed();
        void ShowNoClearAccess();
        void ShowErrorProtocolNotSupported();
    }
}
