using System;
using System.Windows;

namespace BuCoMonitor.Views.Interfaces
{
    /// <summary>
    /// Connect dialog; Connect is called on each attempt and returns true when the dialog may
    /// close.
    /// </summary>
    interface IConnectView
    {
        string Host { get; set; }
        int Port { get; set; }
        string Username { get; }
        string Password { get; }
        Func<bool> Connect { set; }
        void ShowConnecting();
        void ShowConnectionFailed(bool loginFailed);
        bool? ShowDialog(Window owner);
        void Close();
    }
}
