using System.Linq;
using System.Windows;
using BuCoClient.Properties;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page for one sensor box: its name (when NameSensorbox) and the sensors to use. The wizard
    /// shows the same page again for the next box, so Show reads everything from Sensorbox anew.
    /// </summary>
    public class SensorsSelectPresenter : WizardPagePresenterBase<ISensorsSelectView>
    {
        public Hardware Sensorbox { get; set; }
        public bool NameSensorbox { get; set; }

        public SensorsSelectPresenter(ISensorsSelectView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);

            View.EditSensorboxName = NameSensorbox;
            View.SensorboxName = Sensorbox.Name;
            View.SensorboxType = Sensorbox.Type;
            View.IPIOName = Sensorbox.IPIO != null ? Sensorbox.IPIO.NameOrID : null;
            View.Sensors = Sensorbox.Sensors;

            // The header is formatted from the box type and IPIO name, so it is read after them.
            Wizard.View = View;
            Wizard.Header = View.Header;
        }

        public override bool NextPressed()
        {
            if (!NameSensorbox)
                return true;

            string name = (View.SensorboxName ?? "").Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(Resources.strNameCannotBeEmpty, Resources.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Names are unique over all hardware of the BuCo, as IPIOSensorboxes checks them.
            if (name != Sensorbox.Name && Sensorbox.BuCo.Hardware.Any(h => h.Name == name && h != Sensorbox))
            {
                MessageBox.Show(Resources.strNameAlreadyExist, Resources.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            Sensorbox.Name = name;
            return true;
        }
    }
}
