/*
 * Callback type whose only argument is the wizards home view.
 */
namespace BuCoClient.Views.Interfaces {
    public delegate void GoToAction(IWizardsHomeView view);
}
