/*
 * Confirmation page after a facade step. The caller sets the name and the IsEditFacade and
 * IsSkipMotors flags, and the delegate takes the page as sender.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void ConfirmNonStandardFacadeAction(IFacadeCreatedConfirmView sender);

    public interface IFacadeCreatedConfirmView : IView
    {
        string Header { get; }
        string FacadeName { get; set; }
        bool IsEditFacade { get; set; }
        bool IsSkipMotors { get; set; }
    }
}
