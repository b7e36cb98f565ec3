/*
 * Wizard page that holds one Powered flag and raises PoweredChanged with itself as sender.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void MotorsArePoweredAction(IMotorsArePoweredView sender);

    public interface IMotorsArePoweredView : IView
    {
        string Header { get; }
        bool Powered { get; set; }

        event MotorsArePoweredAction PoweredChanged;

    }
}
