using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorBoxWizardDoneCatalog
    /// </summary>
    public class SensorBoxWizardDoneCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorBoxWizardDoneCatalog class. 
        /// </summary>
        public SensorBoxWizardDoneCatalog()
            : 
                base("Wizard.SensorBoxWizardDone")
        {
            // The only entry here. It is used as the wizard page title.
            this.AddProperty(new TextProperty("Header", "Sensorbox wizard done"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The page title comes from "Header".
            WizardControl.Show(App.Container.Resolve<ISensorBoxWizardDoneView>(), this["Header"].Text);
        }

        #endregion
    }
}
