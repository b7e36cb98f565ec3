/*
 * Supplies the header pattern and the four sensor-box position names for the sensor selection
 * step. Show displays that step through the wizard control.
 */
using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorsSelectCatalog
    /// </summary>
    public class SensorsSelectCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorsSelectCatalog class. 
        /// </summary>
        public SensorsSelectCatalog()
            : 
                base("Wizard.SensorsSelect")
        {
            // The placeholders are reversed, so the second format argument leads. Arguments
            // "Front" and "Outside sensor-box" give "Configure Outside sensor-box - Front".
            this.AddProperty(new TextProperty("Header", "Configure {1} - {0}"));
            // The OSB and ISB keys name outside and inside boxes, and the suffix 2 labels the
            // extension unit.
            this.AddProperty(new TextProperty("OSB1", "Outside sensor-box"));
            this.AddProperty(new TextProperty("OSB2", "Outside sensor-box extension"));
            this.AddProperty(new TextProperty("ISB1", "Inside sensor-box"));
            this.AddProperty(new TextProperty("ISB2", "Inside sensor-box extension"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // Show passes the Header text as read, placeholders included.
            WizardControl.Show(App.Container.Resolve<ISensorsSelectView>(), this["Header"].Text);
        }

        #endregion
    }
}
