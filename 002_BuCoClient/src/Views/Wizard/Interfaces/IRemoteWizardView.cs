/*
 * Wizard window that also carries a Remote.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteWizardView : IWizardView
    {
        Remote Remote { get; set; }
    }
}
