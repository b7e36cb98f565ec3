using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;

using ZalnoTo;
using ZalnoTo.DomainModel;

using Utilities;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page shown when discovery found nothing to add.
    /// </summary>
    class ExtendNothingFoundPresenter : WizardPagePresenterBase<IExtendNothingFoundView>
    {
        #region Constructor

        /// <summary>
        /// Creates the wizard page presenter for the given view.
        /// </summary>
        /// <param name="view">IExtendNothingFoundView to display</param>
        public ExtendNothingFoundPresenter(IExtendNothingFoundView view)
            : base(view)
        { }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the wizard UI
        /// </summary>
        /// <param name="wizard">The wizard this page belongs to</param>
        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            // Back is disabled on this page, so the technician cannot return to the previous step
            // from here.
            Wizard.PreviousEnabled = false;
        }
        #endregion
    }
}
