/*
 * Welcome page that supplies only a header.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IVirginWelcomeView : IView
    {
        string Header { get; }
    }
}
