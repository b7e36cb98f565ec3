/*
 * Wizard window that adds an error panel. Three events report save, abort or recover, the Show and
 * Hide methods switch the panel's state, and GetErrorSavePath returns the path the user chose.
 */
using System;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IExtendWizardView : IWizardView
    {

        event EventHandler ErrorSaveClicked;
        event EventHandler ErrorAbortClicked;
        event EventHandler ErrorRecoverClicked;

        void ShowDisconnectError();

        void ShowRebootError();

        void HideError();

        void ShowRecoverStarted();

        void ShowRecoverSuccessful();

        void ShowRecoverFailed();

        String GetErrorSavePath();
    }
}
