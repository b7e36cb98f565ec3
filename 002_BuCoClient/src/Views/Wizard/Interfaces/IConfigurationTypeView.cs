/*
 * Wizard page that exposes a read-only header and a settable ConfigurationType, with property
 * change notification.
 */
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IConfigurationTypeView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        ConfigurationType ConfigType { get; set; }
    }
}
