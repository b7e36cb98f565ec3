using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class RemoteConfigTypeCatalog
    /// </summary>
    public class RemoteConfigTypeCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the RemoteConfigTypeCatalog class. 
        /// </summary>
        public RemoteConfigTypeCatalog() : 
            base("Wizard.RemoteConfigType")
        {
            // Title and Header hold the same text and are kept as separate keys so they can be
            // translated apart.
            this.AddProperty(new TextProperty("Title", "Select remote configuration type"));
            this.AddProperty(new TextProperty("Header", "Select remote configuration type"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The wizard page title comes from "Header".
            WizardControl.Show(App.Container.Resolve<IRemoteConfigTypeView>(), this["Header"].Text);
        }

        #endregion
    }
}
