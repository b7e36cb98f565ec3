using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page choosing the switch sensor an ISB remote or key switch belongs to. Next is enabled once
    /// a switch is selected; the wizard reads Switch after Next.
    /// </summary>
    public class RemoteSwitchSelectPresenter : WizardPagePresenterBase<IRemoteSwitchSelectView>
    {
        public Sensor Switch
        {
            get { return View.SelectedSwitch; }
        }

        public RemoteSwitchSelectPresenter(IRemoteSwitchSelectView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSwitch" && Wizard != null)
                Wizard.NextEnabled = View.SelectedSwitch != null;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            var switches = Configuration.BuCo.Sensors.Where(s => s.Type == SensorType.Switch).ToList();
            var selected = View.SelectedSwitch;
            View.Switches = switches;
            View.SelectedSwitch = switches.Contains(selected) ? selected : switches.FirstOrDefault();
            Wizard.NextEnabled = View.SelectedSwitch != null;
        }
    }
}
