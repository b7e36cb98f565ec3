/*
 * Wizard page that receives remote events through UpdateRemoteEvents and exposes the chosen one as
 * SelectedRemote. SelectedRemote is typed as RemoteEvent, unlike OldRemote, which is a Remote.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteDiscoverView : IView, INotifyPropertyChanged
    {
        String Header { get; }
        RemoteEvent SelectedRemote { get; set; }
        Remote OldRemote { get; set; }
        void UpdateRemoteEvents(IEnumerable<ZalnoTo.DomainModel.RemoteEvent> events);
    }
}
