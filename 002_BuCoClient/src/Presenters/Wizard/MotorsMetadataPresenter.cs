using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page where the installer enters the metadata (name, floor, room, inside) of every motor of the
    /// configuration; the view edits the motors directly.
    /// </summary>
    public class MotorsMetadataPresenter : WizardPagePresenterBase<IMotorsMetadataView>
    {
        public MotorsMetadataPresenter(IMotorsMetadataView view) : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = "Motors - Metadata";

            View.Configuration = Configuration;
            View.IsUseUnassignedVisible = Configuration != null && Configuration.BuCo.Actuators.Any(a => a.IsUnassigned);
        }
    }
}
