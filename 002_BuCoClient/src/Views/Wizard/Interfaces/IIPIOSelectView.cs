/*
 * Wizard page for selecting one IPIO from a list; the caller sets ShowsReplacing, and the page
 * notifies on property changes.
 */
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;
using System.ComponentModel;
using System.Collections.Generic;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IIPIOSelectView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        IEnumerable<IPIO> IPIOs { get; set; }
        IPIO SelectedIPIO { get; set; }

        bool ShowsReplacing { get; set; }
    }
}
