using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorBoxConfigCatalog
    /// </summary>
    public class SensorBoxConfigCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorBoxConfigCatalog class. 
        /// </summary>
        public SensorBoxConfigCatalog()
            : 
                base("Wizard.SensorBoxConfig")
        {
            // The only entry here. It is used as the title when the page is shown.
            this.AddProperty(new TextProperty("Header", "Configure Sensorbox"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The page title comes from "Header".
            WizardControl.Show(App.Container.Resolve<ISensorBoxConfigView>(), this["Header"].Text);
        }

        #endregion
    }
}
