/*
 * Supplies the title, header and cancel-warning texts of the remote wizard, under
 * Wizard.RemoteWizard. Show displays the wizard by making its view visible.
 */
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class RemoteWizardCatalog
    /// </summary>
    internal class RemoteWizardCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the RemoteWizardCatalog class. 
        /// </summary>
        public RemoteWizardCatalog() : 
                base("Wizard.RemoteWizard")
        {
            this.AddProperty(new TextProperty("Title", "Remote wizard"));
            this.AddProperty(new TextProperty("Header", "Remote wizard"));
            // The warning header and message pair up for the prompt about losing unsaved work when
            // the wizard is cancelled.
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
            // Unlike the step catalogs, which pass a view to the wizard control, this resolves the
            // wizard view from the container and sets Visible, so the wizard appears as its own
            // view.
            App.Container.Resolve<IRemoteWizardView>().Visible = true;
        }

        #endregion
    }
}
