using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page where the installer chooses how the motors of a facade are found (from outside, from inside) or
    /// skips finding them.
    /// </summary>
    public class ChooseFindMethodPressenter : WizardPagePresenterBase<IChooseFindMethodView>
    {
        public ChooseFindMethodPressenter(IChooseFindMethodView view) : base(view)
        {
        }

        public FindActuatorMethod Method
        {
            get { return View.Method; }
            set { View.Method = value; }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
