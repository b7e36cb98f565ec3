/*
 * Runs a three-step wizard over the configuration's sensor boxes: a welcome page, a page that
 * turns boxes on or off, then one sensor page reused for each enabled box in turn. The constructor
 * links the pages into Flow nodes whose previous and next delegates share Sensorboxes and
 * CurrentSensorbox, so moving back and forth walks through that list. A clone of the BuCo is taken
 * before any page edits the hardware and is merged back in OnClose when the wizard did not
 * succeed.
 */
using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using Unity;
using Utilities;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard over the sensor boxes of the current configuration, with the sensor-box pages of the
    /// virgin wizard: welcome, the boxes to use, then the name and sensors of each enabled box.
    /// The pages edit the configuration's hardware directly; a cancel puts it back as it was.
    /// </summary>
    public class SensorBoxWizardPressenter : WizardPresenterBase<ISensorBoxWizardView>
    {
        private Flow<IWizardPressenter> startpage;

        private List<Hardware> Sensorboxes { get; set; }

        private Hardware CurrentSensorbox { get; set; }

        /// <summary>
        /// Snapshot of the BuCo taken at construction, before any page can change the hardware;
        /// used only to restore it after an unsuccessful run.
        /// </summary>
        private BuCo before;

        public SensorBoxWizardPressenter(ISensorBoxWizardView view)
            : base(view)
        {
            var SensorBoxWelcomeP = App.Container.Resolve<SensorBoxWelcomePresenter>();
            var SensorboxWelcome = new Flow<IWizardPressenter>(SensorBoxWelcomeP) { Tag = 1 };

            var SensorboxEnableP = App.Container.Resolve<SensorboxEnablePressenter>();
            var SensorboxEnable = new Flow<IWizardPressenter>(SensorboxEnableP) { Tag = 2 };

            var SensorsSelectP = App.Container.Resolve<SensorsSelectPresenter>();
            var SensorsSelect = new Flow<IWizardPressenter>(SensorsSelectP) { Tag = 3 };

            this.before = this.Configuration.BuCo.Clone();
            this.View.NumSteps = 3;
            this.startpage = SensorboxWelcome;

            // NumSensorBoxes counts all sensor boxes, whether or not Use is set.
            SensorBoxWelcomeP.ShowSkip = false;
            SensorBoxWelcomeP.NumSensorBoxes = this.Configuration.BuCo.Sensorboxes.Count();

            SensorboxWelcome.SetPrevNext(Flow<IWizardPressenter>.NullCond, delegate
            {
                // The enable page reads Configuration.BuCo in its Show, so the configuration is
                // passed on just before it is shown.
                SensorboxEnableP.Configuration = this.Configuration;

                return SensorboxEnable;
            });

            SensorboxEnable.SetPrevNext(() => SensorboxWelcome, delegate
            {
                // The enabled list is read again each time Next leaves the enable page, so going
                // back and changing the choices restarts at the first enabled box.
                this.Sensorboxes = SensorboxEnableP.EnabledSensorboxes.ToList();
                // With no enabled sensorbox, the wizard ends here.
                this.CurrentSensorbox = this.Sensorboxes.FirstOrDefault();

                SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                if (this.CurrentSensorbox == null)
                    return null;

                // With NameSensorbox set, the sensor page's NextPressed checks the name and stores
                // it on the box.
                SensorsSelectP.NameSensorbox = true;
                return SensorsSelect;
            });

            SensorsSelect.SetPrevNext(delegate
            {
                // With three enabled boxes and the current one at index 2, Prev shows index 1;
                // from index 0 it returns to the enable page.
                int pos = this.Sensorboxes.IndexOf(this.CurrentSensorbox);
                if (pos > 0)
                {
                    this.CurrentSensorbox = this.Sensorboxes[pos - 1];
                    SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                    return SensorsSelect;
                }

                return SensorboxEnable;
            }, delegate
            {
                // After the last enabled sensorbox the wizard ends.
                int pos = this.Sensorboxes.IndexOf(this.CurrentSensorbox) + 1;
                // With two boxes and the current one at index 1, pos is 2, which is not less than
                // 2, so null ends the wizard.
                if (pos < this.Sensorboxes.Count)
                {
                    this.CurrentSensorbox = this.Sensorboxes[pos];
                    SensorsSelectP.Sensorbox = this.CurrentSensorbox;
                    return SensorsSelect;
                }

                return null;
            });
        }

        public bool ShowDialog(IView owner)
        {
            this.View.CurrentStep = (int)this.startpage.Tag;
            return base.ShowDialog(owner, this.startpage);
        }

        protected override void OnClose()
        {
            base.OnClose();

            // A cancelled run merges the snapshot back into the live BuCo, undoing the Use and
            // name edits the pages made.
            if (!this.Successful)
                this.Configuration.BuCo.Merge(this.before);

            this.Dispose();
        }
    }
}
