using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Last page of the sensor branch of the replace wizard: tells how a sensor is replaced.
    /// </summary>
    public class ReplaceSensorInfoPresenter : WizardPagePresenterBase<IReplaceSensorInfoView>
    {
        public ReplaceSensorInfoPresenter(IReplaceSensorInfoView view)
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
