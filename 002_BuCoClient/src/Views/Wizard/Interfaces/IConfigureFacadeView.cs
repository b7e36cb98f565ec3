/*
 * Wizard page for naming a facade and choosing its GroupDirection; the IsNewFacade flag tells it
 * whether a new facade is being made.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IConfigureFacadeView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        GroupDirection Direction { get; set; }
        string FacadeName { get; set; }
        bool IsNewFacade { get; set; }
    }
}
