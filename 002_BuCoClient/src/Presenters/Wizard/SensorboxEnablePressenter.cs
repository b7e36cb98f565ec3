using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page that turns the sensor boxes of each IPIO on or off; the view's check boxes write
    /// Hardware.Use through IPIOSensorboxes. ConfiguredSensorBoxes are the boxes an earlier
    /// configuration already set up (the extend wizard), which the sensor pages need not show again.
    /// </summary>
    public class SensorboxEnablePressenter : WizardPagePresenterBase<ISensorboxEnableView>
    {
        public IEnumerable<Hardware> ConfiguredSensorBoxes { get; set; }

        public IEnumerable<Hardware> EnabledSensorboxes
        {
            get { return Configuration.BuCo.Sensorboxes.Where(h => h.Use); }
        }

        public IEnumerable<Hardware> EnabledUnconfiguredSensorboxes
        {
            get { return EnabledSensorboxes.Where(h => !IsConfigured(h)); }
        }

        public SensorboxEnablePressenter(ISensorboxEnableView view)
            : base(view)
        {
        }

        private bool IsConfigured(Hardware box)
        {
            return ConfiguredSensorBoxes != null && ConfiguredSensorBoxes.Contains(box);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);

            View.IPIOs = Configuration.BuCo.IPIOs.Select(ipio => new IPIOSensorboxes
            {
                IPIO = ipio,
                OSB1 = ipio.OutsideSensorBox1,
                OSB2 = ipio.OutsideSensorBox2,
                ISB1 = ipio.InsideSensorBox1,
                ISB2 = ipio.InsideSensorBox2,
                Outside1NotConfigured = ipio.OutsideSensorBox1 != null && !IsConfigured(ipio.OutsideSensorBox1),
                Outside2NotConfigured = ipio.OutsideSensorBox2 != null && !IsConfigured(ipio.OutsideSensorBox2),
                Inside1NotConfigured = ipio.InsideSensorBox1 != null && !IsConfigured(ipio.InsideSensorBox1),
                Inside2NotConfigured = ipio.InsideSensorBox2 != null && !IsConfigured(ipio.InsideSensorBox2),
            }).ToList();

            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
