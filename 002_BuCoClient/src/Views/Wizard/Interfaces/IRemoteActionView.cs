/*
 * Wizard page for choosing a RemoteViewAction, given a list of remotes, with the selected remote
 * read back.
 */
using System;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    /// <summary>
    /// None is the first member, so it is the default value of an unset Action.
    /// </summary>
    public enum RemoteViewAction { None, Add, AddISB, AddISBKeySW, Remove, Continue };

    public interface IRemoteActionView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        RemoteViewAction Action { get; set; }

        IEnumerable<Remote> Remotes { get; set; }
        Remote SelectedRemote { get; set; }
    }
}
