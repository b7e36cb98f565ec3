/*
 * Declares a wizard window. The caller sets captions, step counts and button states, puts the
 * current page into View and handles the four button events. ShowDialog opens the window, and
 * BeginDispatch runs work on it next to the inherited Dispatch.
 */
using BuCoClient.Views.Interfaces;
using System;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void WizardAction(IWizardView view);

    public interface IWizardView : BuCoClient.Views.Interfaces.IView
    {

        String Header { get; set; }
        String NextText { get; set; }
        String PreviousText { get; set; }
        String CancelText { get; set; }
        Boolean AltNextVisible { get; set; }
        Boolean AltNextEnabled { get; set; }
        Boolean IsFirstPage { get; set; }
        Boolean IsLastPage { get; set; }
        /// <summary>
        /// NumSteps and CurrentStep are separate ints, for example step 2 of 5.
        /// </summary>
        int NumSteps { get; set; }
        int CurrentStep { get; set; }

        Boolean WarnOnClose { get; set; }

        /// <summary>
        /// View is typed as the base IView, so any page contract fits here.
        /// </summary>
        BuCoClient.Views.Interfaces.IView View { get; set; }

        Boolean NextEnabled { get; set; }
        Boolean PreviousEnabled { get; set; }
        Boolean CancelEnabled { get; set; }
        Boolean IsMaximized { get; set; }
        Boolean AllowMaximize { get; set; }

        /// <summary>
        /// Each button event passes the wizard window itself as the argument.
        /// </summary>
        event WizardAction AltNextClicked;
        event WizardAction NextClicked;
        event WizardAction PreviousClicked;
        event WizardAction CancelClicked;

        void ShowDialog(BuCoClient.Views.Interfaces.IView owner);
        void BeginDispatch(Action act);
    }
}
