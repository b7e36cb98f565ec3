/*
 * Holds the texts for the wizard question of whether all motors are powered, under
 * "Wizard.MotorsArePowered". Show resolves the matching view and opens it in WizardControl, titled
 * with the Header text.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class MotorsArePoweredCatalog : I18n.TextCatalog
    {
        public MotorsArePoweredCatalog()
            : base("Wizard.MotorsArePowered")
        {
            AddProperty(new I18n.TextProperty("Header", "Motors - System consistency question."));
            AddProperty(new I18n.TextProperty("Message", "Are all the motors powered?"));
            // Label of the confirmation check box for the Message question.
            AddProperty(new I18n.TextProperty("ChkBox", "Yes, I am certain that all motors are powered!"));

            AddProperty(new I18n.TextProperty("HeaderSmall", "What does it mean in practise?"));
            AddProperty(new I18n.TextProperty("MessageDesc", "Well, if a motor is not powered then it will not be found and it will not be included in the configuration. So please check that someone has tested that all motors has power."));
        }
        public override void Show() { WizardControl.Show(App.Container.Resolve<IMotorsArePoweredView>(), this["Header"].Text); }
    }
}
