/*
 * Fills the confirmation view from three properties set before Show: the facade's name, whether it
 * was edited rather than created, and whether finding its motors was skipped. It then puts the
 * view and its header into the wizard.
 */
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Confirms the facade just created or edited, and whether its motors were found or skipped.
    /// </summary>
    public class FacadeCreatedConfirmPresenter : WizardPagePresenterBase<IFacadeCreatedConfirmView>
    {
        public Facade Facade { get; set; }
        public FacadeConfigChoice FacadeAction { get; set; }
        public FindActuatorMethod FindMethod { get; set; }

        public FacadeCreatedConfirmPresenter(IFacadeCreatedConfirmView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            // Facade must be assigned before Show, because its Name is read here without a null
            // check.
            View.FacadeName = Facade.Name;
            View.IsEditFacade = FacadeAction == FacadeConfigChoice.EditFacade;
            View.IsSkipMotors = FindMethod == FindActuatorMethod.Skip;
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
