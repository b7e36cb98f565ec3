/*
 * Information page that supplies only a header and property change notification.
 */
using BuCoClient.Views.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IReplaceBuCoInfoView : IView, INotifyPropertyChanged
    {
        string Header { get; }
    }
}
