/*
 * Wizard page that supplies only a header and has no inputs or events.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IExtendNothingFoundView : IView
    {
        string Header { get; }
    }
}
