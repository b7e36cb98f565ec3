/*
 * Gates the wizard's Next button on one confirmation flag from the view. The flag is cleared when
 * the presenter is built, each change event copies it to NextEnabled, and Show applies it again so
 * the gate matches the view whenever the page is displayed.
 */
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
    {
    public class EndlimitsAreSetPressenter : WizardPagePresenterBase<IEndlimitsAreSetView>
        {
        #region Constuctors

        public EndlimitsAreSetPressenter(IEndlimitsAreSetView view) : base(view)
            {
            View.EndlimitsSetChanged += new EndlimitsAreSetAction(View_EndlimitsSetChanged);
            View.EndlimitsSet = false;
            }

        #endregion

        #region Methods

        private void View_EndlimitsSetChanged(IEndlimitsAreSetView sender)
            {
            // Wizard is null until Show attaches one; Show copies the flag itself, so nothing is
            // lost by skipping the update here.
            if (Wizard != null)
                {
                Wizard.NextEnabled = View.EndlimitsSet;
                }
            }

        #endregion

        #region IPresenterImplementation

        public override void Show(IWizardView wizard)
            {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            Wizard.NextEnabled = View.EndlimitsSet;
            }

        #endregion
        }
    }
