/*
 * Holds the texts for the wizard step where each motor gets a name, under "Wizard.NameMotors".
 * Show resolves the step's view from the container and opens it in WizardControl with the plain
 * Header as title.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class NameMotorsCatalog : I18n.TextCatalog
    {
        public NameMotorsCatalog()
            : base("Wizard.NameMotors")
        {
            // Outside and inside variants of the header; Show below uses only Header.
            AddProperty(new I18n.TextProperty("HeaderOutside", "Name motors - Seen from outside"));
            AddProperty(new I18n.TextProperty("HeaderInside", "Name motors - Seen from inside"));
            AddProperty(new I18n.TextProperty("Header", "Name motors"));
            AddProperty(new I18n.TextProperty("InfoLabel", "Name motors. Give each motor a descriptive name so that you can distinguish them easier"));
            AddProperty(new I18n.TextProperty("NameActuatorLabel", "Name"));
        }
        public override void Show() { WizardControl.Show(App.Container.Resolve<INameMotorsView>(), this["Header"].Text); }
    }
}
