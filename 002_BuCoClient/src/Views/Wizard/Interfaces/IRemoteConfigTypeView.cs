/*
 * Wizard page that works on a handed-in Remote and shows a header.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteConfigTypeView : IView
    {
        string Header { get; }
        Remote Remote { get; set; }
    }
}
