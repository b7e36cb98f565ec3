/*
 * Wizard window with the same error-panel events and methods as the extend wizard, plus
 * GetErrorSaveConfigType.
 */
using System;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IVirginWizardView : IWizardView, BuCoClient.Views.Interfaces.IView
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

        /// <summary>
        /// Returns a nullable ConfigurationType, so callers must handle a null result where no type
        /// is given.
        /// </summary>
        ConfigurationType? GetErrorSaveConfigType();
    }
}
