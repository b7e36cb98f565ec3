/*
 * Wizard page for selecting one remote from a list, with property change notification.
 */
using System.ComponentModel;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteSelectView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        IEnumerable<Remote> Remotes { get; set; }
        Remote SelectedRemote { get; set; }

    }
}
