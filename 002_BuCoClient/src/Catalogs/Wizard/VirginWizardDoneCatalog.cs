/*
 * Holds the texts for the final page of the new-configuration wizard, under
 * "Wizard.VirginWizardDone", and shows that page's view in WizardControl titled with Header.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class VirginWizardDoneCatalog : I18n.TextCatalog
    {
        public VirginWizardDoneCatalog()
            : base("Wizard.VirginWizardDone")
        {
            AddProperty(new I18n.TextProperty("Header", "Virgin wizard completed"));
            AddProperty(new I18n.TextProperty("Message", "Virgin wizard completed, the configuration will be uploaded to the BuCo when you press the 'upload' button."));
        }
        public override void Show() { WizardControl.Show(App.Container.Resolve<IVirginWizardDoneView>(), this["Header"].Text); }
    }
}
