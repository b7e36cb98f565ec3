/*
 * Wizard page where the user chooses the next facade step, such as creating a new facade or
 * finishing. The presenter mirrors the view's Action and SelectedFacade through PropertyChanged.
 * On Show it fills the view from the BuCo's facades and counts its unused actuators.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    public class FacadeActionPresenter : WizardPagePresenterBase<IFacadeActionView>
    {
        public Facade SelectedFacade { get; set; }
        public FacadeConfigChoice Action { get; set; }

        public FacadeActionPresenter(IFacadeActionView view)
            : base(view)
        {
            // Default choice until the view reports another one.
            Action = FacadeConfigChoice.CreateNewFacade;
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Action":
                    this.Action = View.Action;
                    break;

                case "SelectedFacade":
                    this.SelectedFacade = View.SelectedFacade;
                    break;
            }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            this.Wizard.View = View;
            View.ExistingFacades = Configuration.BuCo.Facades;
            View.SelectedFacade = View.ExistingFacades.FirstOrDefault();
            View.MotorsLeftToConfigure = Configuration.BuCo.Actuators.Count(a => a.IsUsed == false);
            // With unused motors left, the stored choice is offered (for example, with 3 left the
            // view gets Action); with 0 left, the choice becomes Done.
            View.Action = View.MotorsLeftToConfigure > 0 ? Action : FacadeConfigChoice.Done;

            this.Wizard.Header = View.Header;
            // Going back is allowed only while no facade exists yet.
            this.Wizard.PreviousEnabled = !View.ExistingFacades.Any();
        }
    }
}
