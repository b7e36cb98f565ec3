/*
 * Supplies the texts for the wizard step that locates motors on a facade, under
 * "Wizard.FindMotorsStateMin". It holds three header variants, button labels, the info texts shown
 * as the finder moves on, a done message and two confirmation warnings, each split into a header
 * and a message. Show resolves the step's view and opens it in WizardControl. The plain Header is
 * the title passed there; the outside and inside variants are only stored here for other code to
 * pick.
 */
using Unity;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Controls;

namespace BuCoClient.Catalogs.Wizard
{
    class FindMotorsStateMinCatalog : I18n.TextCatalog
    {
        public FindMotorsStateMinCatalog() : base("Wizard.FindMotorsStateMin")
        {
            AddProperty(new I18n.TextProperty("HeaderOutside", "Configure a new facade, locate motors on Facade - Seen from outside"));
            AddProperty(new I18n.TextProperty("HeaderInside", "Configure a new facade, locate motors on Facade - Seen from inside"));
            AddProperty(new I18n.TextProperty("Header", "Configure a new Facade, locate motors on Facade"));
            // Labels for the start, next, redo and secure buttons of the finder.
            AddProperty(new I18n.TextProperty("StartButton", "Start"));
            AddProperty(new I18n.TextProperty("NextButton", "Next"));
            AddProperty(new I18n.TextProperty("RedoButton", "Redo Selected"));
            AddProperty(new I18n.TextProperty("SecureButton", "Secure motors"));
            // The info texts follow the steps of a run: start, the repeated selection rounds, the
            // secured state, the extra check rounds and the end.
            AddProperty(new I18n.TextProperty("InfoFirstText", "Click on the 'Play' button to start the Visual Click Finder."));
            AddProperty(new I18n.TextProperty("InfoNextText", "1.Take a look at the real facade and look for all solar shadings that are in 50% down position. 2.Click on the cells below corresponding to the 'windows' with solar shadings in 50% position. 3.When all the corresponding cells have been selected then click on the Forward button blinking at the center bottom of the screen. 4.Repeat steps 1, 2 and 3 until all motors have been identified."));
            AddProperty(new I18n.TextProperty("InfoSecureText", "All motors are currently secured, click on 'secure motors' button again to resume."));
            AddProperty(new I18n.TextProperty("InfoCheckText", "The following cycles will make an extra check to avoid any mistakes."));
            AddProperty(new I18n.TextProperty("InfoDoneText", "All motors on this facade has been identified and located, press Next to continue."));

            AddProperty(new I18n.TextProperty("DoneHeader", "Motors have been located!"));
            AddProperty(new I18n.TextProperty("DoneMessage", "We have now identified the location of all the motors on this facade, press next to continue."));
            // Warning shown when a round is confirmed with no cells selected; its message allows
            // that an empty round can be correct.
            AddProperty(new I18n.TextProperty("NoActuatorsSelectedWarningHeader", "No motors selected"));
            AddProperty(new I18n.TextProperty("NoActuatorsSelectedWarningMessage", "You have not selected any window cells for this iteration. Do you still want to continue (sometimes this is a correct observation)?"));
            // Warning shown before a restart, which discards the motors already located on the
            // facade.
            AddProperty(new I18n.TextProperty("RestartClearWarningHeader", "Restarting Visual Click Finder for this facade"));
            AddProperty(new I18n.TextProperty("RestartClearWarningMessage", "By restarting you will lose any already located motors on this facade, do you still want to continue?"));
        }

        public override void Show() { WizardControl.Show(App.Container.Resolve<IFindMotorsStateMinView>(), this["Header"].Text); }
    }
}
