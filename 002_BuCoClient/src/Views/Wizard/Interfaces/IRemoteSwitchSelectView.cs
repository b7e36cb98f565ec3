/*
 * Wizard page for selecting one switch, typed as Sensor, from a list, with property change
 * notification.
 */
using System.ComponentModel;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteSwitchSelectView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        IEnumerable<Sensor> Switches { get; set; }
        Sensor SelectedSwitch { get; set; }
    }
}
