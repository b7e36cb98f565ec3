/*
 * Wizard page with a single Skip flag and property change notification.
 */
using System.ComponentModel;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteConfigSkipView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        bool Skip { get; set; }
    }
}
