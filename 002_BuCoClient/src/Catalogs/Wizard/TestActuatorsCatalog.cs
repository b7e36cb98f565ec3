/*
 * Holds the texts for the wizard step that moves all solar shadings to test the installation,
 * under "Wizard.TestActuators". Show resolves the step's view and opens it in WizardControl,
 * titled with the Header text.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class TestActuatorsCatalog : I18n.TextCatalog
    {
        public TestActuatorsCatalog()
            : base("Wizard.TestActuators")
        {
            AddProperty(new I18n.TextProperty("Header", "Test system - Move motors and Solar shadings"));
            // The quoted button name matches the BtnTest label below.
            AddProperty(new I18n.TextProperty("Message", "Now we will make a test to see if all Solar shadings move. Click on the 'Test' button to send all solar shadings to a 50% position."));
            AddProperty(new I18n.TextProperty("BtnTest", "Test"));

            AddProperty(new I18n.TextProperty("HelpHeader", "Why do we make this test?"));
            AddProperty(new I18n.TextProperty("HelpDesc", "Doing this test is an easy way to find out if all the motors and solar shadings you eventually want to control are actually alive. You can easily see on the facade whether all solar shadings have moved."));

            // The question shown after the test, with three answer labels below it.
            AddProperty(new I18n.TextProperty("HeaderTestResult", "Did all solar shadings move to a 50% position?"));
            AddProperty(new I18n.TextProperty("RadioYes", "Yes"));
            AddProperty(new I18n.TextProperty("RadioNo", "No"));
            // Answer that lets the user go on even though not all shadings moved; RadioNoMessage
            // gives the advice for the No answer.
            AddProperty(new I18n.TextProperty("RadioNoContinue", "No - Continue anyway!"));
            AddProperty(new I18n.TextProperty("RadioNoMessage", "Since not all motors moved you should look over your installation and try to run a Discover and Test again. Click on the 'Previous' button below and run another discover sequence!"));
        }

        public override void Show() { WizardControl.Show(App.Container.Resolve<ITestActuatorsView>(), this["Header"].Text); }
    }
}
