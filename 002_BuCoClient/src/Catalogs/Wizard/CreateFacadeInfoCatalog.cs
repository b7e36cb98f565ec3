/*
 * Supplies the header and two explanatory messages for the wizard step that introduces facade
 * setup, under Wizard.CreateFacadeInfo. Show displays that step through the wizard control with
 * the Header text as caption.
 */
using System.Linq;
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class CreateFacadeInfoCatalog
    /// </summary>
    internal class CreateFacadeInfoCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the CreateFacadeInfoCatalog class. 
        /// </summary>
        public CreateFacadeInfoCatalog() : 
            base("Wizard.CreateFacadeInfo")
        {
            this.AddProperty(new TextProperty("Header", "Facades configuration information - Let's have fun!"));
            this.AddProperty(new TextProperty("Message", "Great, all motors and solar shadings are working properly! Let us now find out exactly where they are on our building."));
            // Message2 states the facade limits shown to the user: the whole facade must be
            // visible from one standpoint, with at most 20 solar shadings per floor and at most 8
            // floors.
            this.AddProperty(new TextProperty("Message2", "First we need to divide our building into different facades. A general facade rule is that you must be able to see the whole facade from your standpoint. Also it should not have more than 20 solar shadings on one floor. And not more than 8 floors. I think you will manage!"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The Header entry registered above is the caption passed with the resolved view.
            WizardControl.Show(App.Container.Resolve<ICreateFacadeInfoView>(), this["Header"].Text);
        }

        #endregion
    }
}
