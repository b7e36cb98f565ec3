/*
 * Supplies the title, header and cancel-warning texts of the sensor-box wizard, under
 * Wizard.SensorBoxWizard. Show displays the wizard by making its view visible.
 */
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class SensorBoxWizardCatalog
    /// </summary>
    internal class SensorBoxWizardCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the SensorBoxWizardCatalog class. 
        /// </summary>
        public SensorBoxWizardCatalog() : 
                base("Wizard.SensorBoxWizard")
        {
            this.AddProperty(new TextProperty("Title", "Sensorbox Wizard"));
            this.AddProperty(new TextProperty("Header", "Sensorbox Wizard"));
            // The warning header and message use the same wording as the remote wizard's cancel
            // prompt.
            this.AddProperty(new TextProperty("WarnCancelHeader", "Configuration will be lost!"));
            this.AddProperty(new TextProperty("WarnCancelMessage", "Canceling the wizard will throw away all that you have made so far, unless you have saved it to file. Are you sure you want to leave the wizard?"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The wizard view is resolved from the container and shown directly rather than
            // through the wizard control, so it hosts the steps instead of being one.
            App.Container.Resolve<ISensorBoxWizardView>().Visible = true;
        }

        #endregion
    }
}
