/*
 * Shows the welcome view and its header in the wizard and disables the Previous button.
 */
using ZalnoTo.DomainModel;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
	class VirginWelcomePressenter : WizardPagePresenterBase<IVirginWelcomeView>
	{
		public VirginWelcomePressenter(IVirginWelcomeView view) : base(view) { }
		public override void Show(BuCoClient.Views.Wizard.Interfaces.IWizardView wizard)
		{
			base.Show(wizard);

			Wizard.View = View;
			Wizard.Header = View.Header;
			Wizard.PreviousEnabled = false;
		}
	}
}
