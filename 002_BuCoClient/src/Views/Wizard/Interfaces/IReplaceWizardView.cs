/*
 * Wizard window that adds one prompt, which takes the old and new remote names and returns the
 * user's bool answer.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IReplaceWizardView : IWizardView
    {
        bool AskReplaceOverwriteRemoteConfig(string remoteOld, string remoteNew);
    }
}
