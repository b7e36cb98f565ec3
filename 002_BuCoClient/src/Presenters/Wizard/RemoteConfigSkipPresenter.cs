using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page that lets the installer skip the remote pages; the wizard reads Skip after Next.
    /// </summary>
    public class RemoteConfigSkipPresenter : WizardPagePresenterBase<IRemoteConfigSkipView>
    {
        public bool Skip
        {
            get { return View.Skip; }
        }

        public RemoteConfigSkipPresenter(IRemoteConfigSkipView view)
            : base(view)
        {
            // One choice is always checked; continuing with the remotes is the default.
            View.Skip = false;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
