/*
 * Callback types for the main view; the app-mode variant also receives an ApplicationMode and
 * returns a bool.
 */
using Utilities;

namespace BuCoClient.Views.Interfaces
{
    public delegate void MainViewAction(IMainView sender);
    public delegate bool MainViewAppModeAction(IMainView sender, ApplicationMode mode);
}
