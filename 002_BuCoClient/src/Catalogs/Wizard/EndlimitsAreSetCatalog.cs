/*
 * Holds the texts for the wizard step where the user confirms that motor end limits are set, under
 * the name "Wizard.EndlimitsAreSet". Show resolves that step's view from the container and opens
 * it in WizardControl with the Header text.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;
using I18n;

namespace BuCoClient.Catalogs.Wizard
{
    class EndlimitsAreSetCatalog : I18n.TextCatalog
    {
        public EndlimitsAreSetCatalog()
            : base("Wizard.EndlimitsAreSet")
        {
            AddProperty(new I18n.TextProperty("Header", "Motors - End limits Safety question."));
            AddProperty(new I18n.TextProperty("Message", "If motor end limits are not set correctly the blinds may get damaged. Are you sure that end limits has been set on all motors?"));
            // Label of the check box the user ticks to confirm the question in Message.
            AddProperty(new I18n.TextProperty("ChkBox", "Yes, end limits have been set on all motors"));

            AddProperty(new I18n.TextProperty("HeaderSmall", "What does it mean in practice?"));
            AddProperty(new I18n.TextProperty("MessageDesc", "Motor end limits are usually set when the solar shadings are installed. They define how far the solar shadings can move in either direction; if they are not set correctly the solar shadings may get damaged. So be really sure to check whether the end limits have been set."));
        }
        public override void Show() { WizardControl.Show(App.Container.Resolve<IEndlimitsAreSetView>(), this["Header"].Text); }
    }
}
