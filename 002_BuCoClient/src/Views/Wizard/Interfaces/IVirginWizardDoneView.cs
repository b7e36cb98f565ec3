/*
 * Done page that raises upload or save requests, shows upload progress and result through three
 * methods, and returns a path from GetSavePath.
 */
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void VirginWizardDoneAction(IVirginWizardDoneView sender);

    public interface IVirginWizardDoneView : IView
    {
        string Header { get; }

        event VirginWizardDoneAction UploadConfiguration;
        event VirginWizardDoneAction SaveConfiguration;

        void Uploading();
        void UploadFailed();
        void UploadSuccessful();

        string GetSavePath();
    }
}
