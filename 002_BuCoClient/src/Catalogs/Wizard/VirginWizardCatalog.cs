/*
 * Holds the texts for the new-configuration wizard window itself, under "Wizard.VirginWizard".
 * Unlike the step catalogs, Show does not go through WizardControl: it resolves the wizard view
 * and makes it visible.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class VirginWizardCatalog : I18n.TextCatalog
    {
        public VirginWizardCatalog()
            : base("Wizard.VirginWizard")
        {
            // Title and Header hold the same text, each with one placeholder.
            AddProperty(new I18n.TextProperty("Title", "animeo IP Visual Configuration - {0}"));
            AddProperty(new I18n.TextProperty("Header", "animeo IP Visual Configuration - {0}"));
            // Warning shown when the user cancels the wizard, since unsaved work is lost.
            AddProperty(new I18n.TextProperty("WarnCancelHeader", "Configuration will be lost!"));
            AddProperty(new I18n.TextProperty("WarnCancelMessage", "Canceling the Make New Configuration Wizard will throw away all that you have made so far, unless you have saved it to file. Are you sure you want to leave the wizard?"));
        }
        public override void Show() { App.Container.Resolve<IVirginWizardView>().Visible = true; }
    }
}
