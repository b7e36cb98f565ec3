/*
 * Presenter for the sensors window: it lists the sensor boxes and sensors marked Use in the
 * current BuCo, narrows the sensor list to the selected box, and opens the sensor box wizard on
 * request. The lists are filled only in OnConfigurationChanged, not in the constructor.
 */
using System;
using System.Linq;
using ZalnoTo.DomainModel;
using Unity;
using Utilities;
using BuCoClient.Views.Interfaces;
using BuCoClient.Presenters.Wizard;

namespace BuCoClient.Presenters
{
    public class SensorsPresenter : PresenterBase<ISensorsView>
    {
        public SensorsPresenter(ISensorsView view)
            : base(view)
        {
            view.SensorBoxSelected += new System.EventHandler(view_SensorBoxSelected);
            view.SensorsWizardClick += new System.EventHandler(view_SensorsWizardClick);           
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            // Sensors is given the unevaluated Where query, while SensorBoxes gets a list fixed at
            // this moment.
            View.Sensors = Configuration.BuCo.Sensors.Where(s => s.Use);
            View.SensorBoxes = Configuration.BuCo.Sensorboxes.Where(s => s.Use).ToList();
        }

        private void view_SensorsWizardClick(object sender, EventArgs e)
        {
            SensorBoxWizardPressenter senBoxWiz = App.Container.Resolve<SensorBoxWizardPressenter>();

            senBoxWiz.ShowDialog(View);
        }

        private void view_SensorBoxSelected(object sender, EventArgs e)
        {
            // No selected box means all used sensors of the configuration; otherwise only the used
            // sensors of that box.
            if (View.SelectedSensorBox == null)
            {
                View.Sensors = Configuration.BuCo.Sensors.Where(s => s.Use);
            }
            else
            {
                View.Sensors = View.SelectedSensorBox.Sensors.Where(s => s.Use);
            }
        }

        public void Show(IView owner)
        {
            View.Show(owner);
        }

        public void ShowDialog(IView owner)
        {
            View.ShowDialog(owner);
        }
    }
}
