/*
 * Wizard page that, when shown, places its view and header in the wizard and disables the Previous
 * button.
 */
using ZalnoTo;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    internal class ExtendWelcomePressenter : WizardPagePresenterBase<IExtendWelcomeView>
    {
        public ExtendWelcomePressenter(IExtendWelcomeView view) : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            Wizard.PreviousEnabled = false;
        }
    }
}
