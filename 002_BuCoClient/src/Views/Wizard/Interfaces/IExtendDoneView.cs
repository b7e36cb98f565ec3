/*
 * Done page of an extend wizard. It raises UploadConfiguration or SaveConfiguration, and the
 * caller reports the upload through Uploading and then UploadFailed or UploadSuccessful.
 */
using System;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void ExtendDoneAction(IExtendDoneView sender);

    public interface IExtendDoneView : BuCoClient.Views.Interfaces.IView
    {
        String Header { get; }

        event ExtendDoneAction UploadConfiguration;
        event EventHandler SaveConfiguration;

        void Uploading();
        void UploadFailed();
        void UploadSuccessful();
    }
}
