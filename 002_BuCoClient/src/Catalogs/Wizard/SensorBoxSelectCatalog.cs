using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorBoxSelectCatalog
    /// </summary>
    public class SensorBoxSelectCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorBoxSelectCatalog class. 
        /// </summary>
        public SensorBoxSelectCatalog()
            : 
                base("Wizard.SensorBoxSelect")
        {
            // The only entry here. It is used as the wizard page title.
            this.AddProperty(new TextProperty("Header", "Select Sensorbox"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The page title comes from "Header".
            WizardControl.Show(App.Container.Resolve<ISensorBoxSelectView>(), this["Header"].Text);
        }

        #endregion
    }
}
