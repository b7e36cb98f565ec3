/*
 * Declares a headered view with a status message, a settable button caption and one event that
 * opens the wizards home.
 */
using System;

namespace BuCoClient.Views.Interfaces
{
    public delegate void VirginAction(IVirginView sender);

    public interface IVirginView : IHeaderedView
    {
        event EventHandler OpenWizardsHome;
        string StatusMessage { get; set; }
        string ButtonText { get; set; }
    }
}
