/*
 * Provides the texts for the wizard step that sets up a facade's floors and window counts, under
 * "Wizard.MotorsPerFloor", and shows that step through WizardControl titled with Header.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class MotorsPerFloorCatalog : I18n.TextCatalog
    {
        public MotorsPerFloorCatalog()
            : base("Wizard.MotorsPerFloor")
        {
            AddProperty(new I18n.TextProperty("Header", "Create a new Facade, Floors and Windows."));
            // Takes one placeholder, the facade identifier.
            AddProperty(new I18n.TextProperty("NumFloorsLabel", "How many floors does facade {0} have?"));
            AddProperty(new I18n.TextProperty("FloorNameLabel", "Floor name:"));
            AddProperty(new I18n.TextProperty("FloorNumLabel", "Number of windows on this floor:"));
            // The format is only the placeholder, so the default floor name is exactly the value
            // passed in.
            AddProperty(new I18n.TextProperty("DefaultFloorName", "{0}"));

            AddProperty(new I18n.TextProperty("LimitsWarningHeader", "Limit warning"));
            // The limits of 11 floors and 20 motors per floor appear only in this text; nothing in
            // this catalog enforces them.
            AddProperty(new I18n.TextProperty("LimitsWarningMessage", "It is recommended that you try to keep each Facade smaller than 11 floors, and maximum 20 motors per floor. Do you want to continue anyway?"));


        }
        public override void Show() { WizardControl.Show(App.Container.Resolve<IMotorsPerFloorView>(), this["Header"].Text); }
    }
}
