using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page choosing the remote to replace among the configuration's physical remotes (web remotes
    /// are emulated and have no device). Next is enabled once one is selected.
    /// </summary>
    public class RemoteSelectPresenter : WizardPagePresenterBase<IRemoteSelectView>
    {
        public Remote SelectedRemote
        {
            get { return View.SelectedRemote; }
        }

        public RemoteSelectPresenter(IRemoteSelectView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRemote" && Wizard != null)
                Wizard.NextEnabled = View.SelectedRemote != null;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            var remotes = Configuration.BuCo.Remotes.Where(r => !r.Emulated).ToList();
            var selected = View.SelectedRemote;
            View.Remotes = remotes;
            View.SelectedRemote = remotes.Contains(selected) ? selected : null;
            Wizard.NextEnabled = View.SelectedRemote != null;
        }
    }
}
