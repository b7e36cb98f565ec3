/*
 * Supplies the texts of the wizard step that discovers remotes, including start and stop labels
 * and a message for each remote found. Show displays the step through the wizard control.
 */
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class RemoteDiscoverCatalog
    /// </summary>
    public class RemoteDiscoverCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the RemoteDiscoverCatalog class. 
        /// </summary>
        public RemoteDiscoverCatalog() : 
            base("Wizard.RemoteDiscoverConfig")
        {
            this.AddProperty(new TextProperty("Title", "Discover remotes"));
            this.AddProperty(new TextProperty("Header", "Discover remotes"));
            this.AddProperty(new TextProperty("StartDiscover", "Discover remote"));
            this.AddProperty(new TextProperty("StopDiscover", "Stop discover"));
            // {0} is the found remote's id number. The entry declares no parameter list, so
            // nothing in this catalog fills {0}.
            this.AddProperty(new TextProperty("FoundRemoteText", "A remote was found with id nr: {0}"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The Header text becomes the caption for the resolved view.
            WizardControl.Show(App.Container.Resolve<IRemoteDiscoverView>(), this["Header"].Text);
        }

        #endregion
    }
}
