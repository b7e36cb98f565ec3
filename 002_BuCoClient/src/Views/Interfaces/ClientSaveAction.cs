/*
 * Answer type returned by IMainView.AskConfigSaveAction, choosing among Cancel, Upload, Save and
 * Throw.
 */
namespace BuCoClient.Views.Interfaces {
    public enum ClientSaveAction { Cancel, Upload, Save, Throw }
}
