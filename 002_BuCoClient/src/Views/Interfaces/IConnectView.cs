/*
 * Contract for the connection dialog. It holds the host, the port, the credentials and the recent
 * hosts. It raises events for connect, cancel and host selection. For each ConnectResult failure
 * it offers a matching Show method, and it also has messages for bad input.
 */
using System.ComponentModel;
using Utilities;
using static System.Net.IPAddress;

namespace BuCoClient.Views.Interfaces {
    public delegate void ConnectAction();
    /// <summary>
    /// Hands the chosen host to the handler as a string.
    /// </summary>
    public delegate void ConnectHostAction(string str);

    /// <summary>
    /// INotifyPropertyChanged lets bindings follow property changes that are made from outside the
    /// view.
    /// </summary>
    public interface IConnectView : IView, INotifyPropertyChanged {

        string Host {get;set;}
        /// <summary>
        /// Port is a ushort, so its range is 0 to 65535, while DefaultPort is an int.
        /// </summary>
        ushort Port {get;set;}
        int DefaultPort {get;set;}
        StringIntCollection LatestHosts {get;set;}
        bool AutoConnect {get;set;}
        string Username {get;set;}
        string StrPassword {get;set;}

        event ConnectAction ConnectClicked;
        event ConnectAction CancelClicked;
        event ConnectHostAction HostSelected;

        void ShowConnecting();
        void ShowLoading();
        void ShowConnectFailed();
        void ShowLoadFailed();
        void ShowLoginFailed();
        void ShowProtocolNotSupported();
        void ShowProtocolRequiresBuCoUpdate();
        void ShowModelNotSupported();

        void ShowInvalidPort();
        void ShowNoUsername();
        void ShowInvalidUser4AutoCon();
        /// <summary>
        /// Shows the dialog modally under the given owner.
        /// </summary>
        void ShowDialog(IView owner);
        void Close();
    }
}
