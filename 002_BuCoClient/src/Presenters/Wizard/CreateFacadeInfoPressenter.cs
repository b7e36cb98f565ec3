/*
 * Makes the facade info view the wizard's current page: Show runs the base setup first, which sets
 * Wizard, and then hands the wizard this view and its header.
 */
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Information page shown before the facades are created.
    /// </summary>
    public class CreateFacadeInfoPressenter : WizardPagePresenterBase<ICreateFacadeInfoView>
    {
        public CreateFacadeInfoPressenter(ICreateFacadeInfoView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
