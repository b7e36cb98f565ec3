/*
 * Page logic driven by a wizard window. Show receives the wizard, the navigation methods react to
 * its buttons with two of them returning bools, and Dispose releases the logic.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IWizardPressenter : System.IDisposable
    {
        void Show(IWizardView wizard);

        bool NextPressed();
        bool PreviousPressed();
        void AltNextPressed();
        void CancelPressed();
        void Close();
    }
}
