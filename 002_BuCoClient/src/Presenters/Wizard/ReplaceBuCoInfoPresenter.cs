using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Last page of the BuCo branch of the replace wizard: tells how the BuCo is replaced.
    /// </summary>
    public class ReplaceBuCoInfoPresenter : WizardPagePresenterBase<IReplaceBuCoInfoView>
    {
        public ReplaceBuCoInfoPresenter(IReplaceBuCoInfoView view)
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
