/*
 * Shows the functions window and gives it the security groups of each newly set configuration's
 * BuCo; when that BuCo is null, the view keeps its previous zones.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using ZalnoTo;

namespace BuCoClient.Presenters
{
    public class FunctionsPresenter : PresenterBase<IFunctionsView>
    {
        public FunctionsPresenter(IFunctionsView view)
            : base(view)
        {
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            if (Configuration.BuCo != null)
            {
                View.SecurityZones = Configuration.BuCo.SecurityGroups;
            }
        }

        public void Show(IView owner)
        {
            View.Show(owner);
        }
    }
}
