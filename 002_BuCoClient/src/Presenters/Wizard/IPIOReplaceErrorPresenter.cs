using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page telling what replacing OldIPIO by NewIPIO will remove, as IPIO.Replace does it: the
    /// actuators of the old IPIO that have no link to other hardware, and the sensors of an old
    /// sensor box whose box on the new IPIO is missing or already has sensors. Next is enabled once
    /// the user has agreed to each removal that applies.
    /// </summary>
    public class IPIOReplaceErrorPresenter : WizardPagePresenterBase<IIPIOReplaceErrorView>
    {
        public IPIO OldIPIO { get; set; }
        public IPIO NewIPIO { get; set; }

        public bool HasErrors
        {
            get { return UnreachableActuators().Any() || UnreachableSensors().Any(); }
        }

        public IPIOReplaceErrorPresenter(IIPIOReplaceErrorView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "RemoveActuators" || e.PropertyName == "RemoveSensors") && Wizard != null)
                UpdateNext();
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.UnreachableActuators = UnreachableActuators();
            View.UnreachableSensors = UnreachableSensors();
            UpdateNext();
        }

        void UpdateNext()
        {
            Wizard.NextEnabled = (View.RemoveActuators || !View.UnreachableActuators.Any())
                && (View.RemoveSensors || !View.UnreachableSensors.Any());
        }

        List<Actuator> UnreachableActuators()
        {
            if (OldIPIO == null || NewIPIO == null)
                return new List<Actuator>();

            // Replace drops the links to the old IPIO's hardware and reassigns each actuator to
            // any hardware it still has a link to.
            BuCo buco = OldIPIO.BuCo;
            return buco.Actuators.Where(a => a.Hardware != null && a.Hardware.IPIO_ID == OldIPIO.ID)
                .Where(a => !buco.ActuatorHardware.Any(ah => ah.ActuatorID == a.ID && ah.Hardware != null && ah.Hardware.IPIO_ID != OldIPIO.ID))
                .ToList();
        }

        List<Sensor> UnreachableSensors()
        {
            var lost = new List<Sensor>();
            if (OldIPIO == null || NewIPIO == null)
                return lost;

            // The new IPIO's boxes as Replace sees them: in the old IPIO's BuCo.
            BuCo buco = OldIPIO.BuCo;
            foreach (Hardware oldBox in new[] { OldIPIO.OutsideSensorBox1, OldIPIO.OutsideSensorBox2, OldIPIO.InsideSensorBox1, OldIPIO.InsideSensorBox2 })
            {
                if (oldBox == null)
                    continue;
                Hardware newBox = buco.Hardware.FirstOrDefault(h => h.IPIO_ID == NewIPIO.ID && h.Type == oldBox.Type);
                if (newBox == null || newBox.Sensors.Any())
                    lost.AddRange(oldBox.Sensors);
            }
            return lost;
        }
    }
}
