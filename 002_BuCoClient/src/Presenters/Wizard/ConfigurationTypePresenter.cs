using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page where the installer chooses a facade based or a group based configuration.
    /// </summary>
    public class ConfigurationTypePresenter : WizardPagePresenterBase<IConfigurationTypeView>
    {
        public ConfigurationTypePresenter(IConfigurationTypeView view) : base(view)
        {
            // Facade based is the recommended type, so it is the one chosen at first.
            View.ConfigType = ConfigurationType.FacadeBased;
        }

        public ConfigurationType ConfigType
        {
            get { return View.ConfigType; }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
