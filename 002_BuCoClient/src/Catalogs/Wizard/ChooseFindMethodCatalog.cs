/*
 * Supplies the texts of the wizard step where the user chooses whether they view the facade from
 * outside or inside. The texts are registered under Wizard.ChooseFindMethod, and Show displays the
 * step through the wizard control.
 */
using System.Linq;
using I18n;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    /// <summary>
    /// Class ChooseFindMethodCatalog
    /// </summary>
    internal class ChooseFindMethodCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the ChooseFindMethodCatalog class. 
        /// </summary>
        public ChooseFindMethodCatalog() : 
            base("Wizard.ChooseFindMethod")
        {
            // Header doubles as the step caption that Show passes to the wizard control, so this
            // key must exist.
            this.AddProperty(new TextProperty("Header", "Creating a new Facade, locate motors."));
            this.AddProperty(new TextProperty("Message", "Choose point of view from where you will identify the solar shadings."));

            // The question and the two radio labels form one choice: OutsideRadioText and
            // InsideRadioText are the answers to ChooseQuestionText.
            this.AddProperty(new TextProperty("ChooseQuestionText", "Where are you Standing? Are you looking at the facade from the outside or from the inside?"));
            this.AddProperty(new TextProperty("OutsideRadioText", "Looking from the outside"));
            this.AddProperty(new TextProperty("InsideRadioText", "Looking from the inside"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The view comes from the application's Unity container. The Header text is read each
            // time Show runs, so it reflects the catalog's current text.
            WizardControl.Show(App.Container.Resolve<IChooseFindMethodView>(), this["Header"].Text);
        }

        #endregion
    }
}
