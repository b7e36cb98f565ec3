/*
 * Registers the texts for the wizard's discover step under the catalog name "Wizard.Discover" and
 * shows that step. The constructor adds headers, messages and format strings for the outcome of a
 * discover, then pulls in the texts of DiscoverProgressCatalog, so this one catalog also carries
 * the progress texts. Show asks the Unity container for the discover view and passes it to
 * WizardControl with the Header text as the title.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;


namespace BuCoClient.Catalogs.Wizard
{
    class DiscoverCatalog : I18n.TextCatalog
    {
        public DiscoverCatalog() : base("Wizard.Discover")
        {
            AddProperty(new I18n.TextProperty("Header", "Auto discover system components"));
            // The third argument is a note that the quoted button label is the DiscoverButtonText
            // property.
            AddProperty(new I18n.TextProperty("Message", "Click on 'Discover system' button to search for system components around the building.", "Reference to DiscoverButtonText property"));
            AddProperty(new I18n.TextProperty("DiscoverButtonText", "Discover system"));

            AddProperty(new I18n.TextProperty("HeaderSmall", "What does Discover really do?"));
            AddProperty(new I18n.TextProperty("MessageDesc", "During a Discover the program will 'call' system components such as motors...things that 'act'... that hear the call will respond and say - 'I am...'. The motor will then be added to a list that the BuCo later uses to find motor location... by this Discover. Also sensor-boxes and sensors will be detected by this discover."));

            // The success, too-few and too-many pairs each give a header and a message for one
            // outcome of comparing the found motor count with the expected count.
            AddProperty(new I18n.TextProperty("SuccessHeader", "Number of motors match!"));
            AddProperty(new I18n.TextProperty("SuccessMessage", "The system found all motors that should be in the configuration. Let's continue!"));

            AddProperty(new I18n.TextProperty("InconsistentNumbersHeader", "Inconsistency in number of motors, too few?"));
            AddProperty(new I18n.TextProperty("InconsistentNumbersMessage", "There is a minor problem! You stated that it should be more motors than the system discovered. Please make sure that all motors are powered and then make a discover again. Or do you want continue and add the missing motors at a later stage with the Extend Configuration Wizard?"));
            AddProperty(new I18n.TextProperty("InconsistentNumbersMoreHeader", "Inconsistency in number of motors, too many?"));
            AddProperty(new I18n.TextProperty("InconsistentNumbersMoreMessage", "We have a minor problem! The Discover found more motors than you stated. Please make sure that you are not interfering with another system or check that the number of motors you stated are correct. Or do you want to continue and later in this wizard discard some of the motors?"));

            // Callers fill three placeholders, in order: motors, sub-controllers and sensor-boxes.
            AddProperty(new I18n.TextProperty("ActuatorsFound", "The system found {0} Motors, {1} Sub-Controllers and {2} Sensor-boxes."));
            // Takes four values: new motors, unassigned motors, new sensor-boxes and unused
            // sensor-boxes.
            AddProperty(new I18n.TextProperty("ActuatorsFoundDiff", "{0} new, {1} unassinged motors. {2} new, {3} unused sensor-boxes."));

            AddProperty(new I18n.TextProperty("ActuatorsShouldBeFound", "How many motors should exist in the building?"));
            AddProperty(new I18n.TextProperty("InconsistentContinue", "Yes, I want to continue!"));
            AddProperty(new I18n.TextProperty("SDNInterfacesFound", "RS485 (SDN) system detected!"));

            // Runs after all the properties above have been added, so the progress catalog's texts
            // are merged into this catalog.
            CopyProperties(new DiscoverProgressCatalog());
        }
        /// <summary>
        /// The view comes from App.Container, so which instance is shown depends on how
        /// IDiscoverView is registered there.
        /// </summary>
        public override void Show() { WizardControl.Show(App.Container.Resolve<IDiscoverView>(), this["Header"].Text); }
    }
}
