using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorBoxWelcomeCatalog
    /// </summary>
    internal class SensorBoxWelcomeCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorBoxWelcomeCatalog class. 
        /// </summary>
        public SensorBoxWelcomeCatalog() : 
                base("Wizard.SensorBoxWelcome")
        {
            // Texts for the sensor-box welcome page. The header reads "Remote configuration".
            this.AddProperty(new TextProperty("Header", "Remote configuration"));
            this.AddProperty(new TextProperty("Message", "This configuraion will... bla.... bla... bla...."));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The page title comes from "Header".
            WizardControl.Show(App.Container.Resolve<ISensorBoxWelcomeView>(), this["Header"].Text);
        }

        #endregion
    }
}
