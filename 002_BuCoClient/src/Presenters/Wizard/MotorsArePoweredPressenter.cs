/*
 * Gates the wizard's Next button on the view's powered confirmation. The flag starts false, each
 * change event copies it to NextEnabled, and Show applies it again when the page is displayed.
 */
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
    {
    class MotorsArePoweredPressenter : WizardPagePresenterBase<IMotorsArePoweredView>
        {
        #region Constuctors

        public MotorsArePoweredPressenter(IMotorsArePoweredView view ):base(view)
            {
            View.PoweredChanged += new MotorsArePoweredAction(View_PoweredChanged);
            View.Powered = false;
            }

        #endregion

        #region Methods

        private void View_PoweredChanged(IMotorsArePoweredView sender)
            {
            // Before Show attaches a wizard there is nothing to update, and Show applies the flag
            // itself afterwards.
            if (Wizard != null)
                {
                Wizard.NextEnabled = View.Powered;
                }
            }

        #endregion

        #region IPresenterImplementation

        public override void Show(IWizardView wizard)
            {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            Wizard.NextEnabled = View.Powered;
            }

        #endregion
        } 
    }
