using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page for the metadata of Remote (name, floor, room, purpose, owner), edited in the view. The
    /// floor names already used by the facades and the other remotes are offered for reuse.
    /// </summary>
    public class RemoteMetadataPresenter : WizardPagePresenterBase<IRemoteMetadataView>
    {
        public Remote Remote { get; set; }

        public RemoteMetadataPresenter(IRemoteMetadataView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);

            // The remote is not in the BuCo yet while it is new, so the BuCo is read through it.
            BuCo buco = Remote.BuCo;
            var facadeFloors = buco.Facades.SelectMany(f => f.Floors)
                .Select(fl => string.IsNullOrEmpty(fl.Name) ? string.Format(View.FloorFormat, fl.Number + 1) : fl.Name);
            var remoteFloors = buco.Remotes.Where(r => r != Remote).Select(r => r.Floor);
            View.ExistingFloorNames = facadeFloors.Concat(remoteFloors)
                .Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n).ToList();
            View.Remote = Remote;

            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
