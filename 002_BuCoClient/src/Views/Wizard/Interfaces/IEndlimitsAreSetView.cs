/*
 * Wizard page that holds one EndlimitsSet flag and raises EndlimitsSetChanged with itself as
 * sender.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void EndlimitsAreSetAction(IEndlimitsAreSetView sender);

    public interface IEndlimitsAreSetView : IView
    {
        string Header { get; }
        bool EndlimitsSet { get; set; }

        event EndlimitsAreSetAction EndlimitsSetChanged;

    }
}
