using System.ComponentModel;
using System.Linq;
using System.Windows;
using BuCoClient.Properties;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Hub of the remote pages: add a remote (discovered, or for an ISB switch or key switch),
    /// remove one, or continue. The wizard reads Action after Next. Remove is done on this page,
    /// which then stays.
    /// </summary>
    public class RemoteActionPresenter : WizardPagePresenterBase<IRemoteActionView>
    {
        public RemoteViewAction Action { get; private set; }

        public RemoteActionPresenter(IRemoteActionView view)
            : base(view)
        {
            Action = RemoteViewAction.Add;
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Action")
            {
                Action = View.Action;
                if (Wizard != null)
                    Wizard.NextEnabled = Action != RemoteViewAction.None;
            }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.Remotes = Configuration.BuCo.Remotes.ToList();
            View.SelectedRemote = View.Remotes.FirstOrDefault();
            View.Action = Action;
            Wizard.NextEnabled = Action != RemoteViewAction.None;
        }

        public override bool NextPressed()
        {
            if (Action != RemoteViewAction.Remove)
                return Action != RemoteViewAction.None;

            // The confirmation defaults to No, so pressing Enter removes nothing.
            if (View.SelectedRemote != null && MessageBox.Show(Resources.strConfirmRemoveRemote, Resources.strConfirmRemoveRemoteTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Configuration.BuCo.Remotes.Remove(View.SelectedRemote);
                View.Remotes = Configuration.BuCo.Remotes.ToList();
                View.SelectedRemote = View.Remotes.FirstOrDefault();
            }

            return false;
        }
    }
}
