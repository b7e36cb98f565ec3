/*
 * Wizard page that supplies only a header.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface ISensorBoxSelectView : IView
    {
        string Header { get; }
    }
}
