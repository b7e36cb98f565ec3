using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    // ***********************************************
    // ***** VirginWelcomeCatalog
    // ***********************************************

    /// <summary>
    /// This class contains context sensitive help for VirginWelcomeView
    /// </summary>
    public class VirginWelcomeCatalog : TextCatalog
    {
        /// <summary>
        /// Initializes the Catalog with english text.
        /// </summary>
        public VirginWelcomeCatalog()
            : base("Wizard.VirginWelcome")
        {
            // Keys "Header" and "Message" are looked up by name elsewhere; renaming them breaks
            // that lookup.
            AddProperty(new TextProperty("Header", "Make New Configuration Wizard - commissioning has never been so easy!"));
            AddProperty(new TextProperty("Message", "Welcome to the Make New Configuration Wizard! This wizard will help you, step by step, to make commissioning of a building. The wizard will offer you ways to identify each component within the building. Click the 'Next' button to begin!"));
        }

        /// <summary>
        /// Shows this catalog
        /// </summary>
        public override void Show()
        {
            // The view is resolved fresh from the container on each call and shown with the header
            // text as its title.
            WizardControl.Show(App.Container.Resolve<IVirginWelcomeView>(), this["Header"].Text);
        }
    }
}
