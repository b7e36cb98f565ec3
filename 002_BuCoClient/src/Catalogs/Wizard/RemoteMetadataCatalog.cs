/*
 * Supplies the texts of the wizard step that sets remote metadata, including a finish caption and
 * a default floor label. Show displays the step through the wizard control.
 */
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class RemoteMetadataCatalog
    /// </summary>
    public class RemoteMetadataCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the RemoteMetadataCatalog class. 
        /// </summary>
        public RemoteMetadataCatalog() : 
            base("Wizard.RemoteMetadataConfig")
        {
            this.AddProperty(new TextProperty("Title", "Set remote metadata"));
            this.AddProperty(new TextProperty("Header", "Set remote metadata"));
            // Replaces the next-button caption with "Finish" on this step.
            this.AddProperty(new TextProperty("NextButtonText", "Finish"));
            // {0} takes a floor value, so 3 gives "Floor 3".
            this.AddProperty(new TextProperty("DefaultFloorFormat", "Floor {0}"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The Header text becomes the caption for the resolved view.
            WizardControl.Show(App.Container.Resolve<IRemoteMetadataView>(), this["Header"].Text);
        }

        #endregion
    }
}
