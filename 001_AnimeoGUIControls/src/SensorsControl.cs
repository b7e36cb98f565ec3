/*
 * Shows a list of UISensor items and chooses each item's display template by the sensor's type.
 * LoadTemplates pairs six templates from the control's resources with a predicate that checks
 * Sensor.Type. The constructor hands these pairs to a GenericTemplateSelector set on SensorsCtrl.
 * The control is its own DataContext, so replacing Sensors raises PropertyChanged and any binding
 * to it picks up the new list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    public partial class SensorsControl : UserControl, INotifyPropertyChanged
    {
        List<UISensor> sensors;
        /// <summary>
        /// Only replacing the list notifies. Adding to or removing from the same List raises
        /// nothing.
        /// </summary>
        public List<UISensor> Sensors
        {
            get
            {
                return this.sensors;
            }
            set
            {
                this.sensors = value;
                this.Changed("Sensors");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Static, so it is shared by all instances. Each constructor assigns a new list built from
        /// that instance's resources, while a selector made earlier keeps the list it was given.
        /// </summary>
        static List<KeyValuePair<DataTemplate, Predicate<object>>> templates;
        private void LoadTemplates()
        {
            templates = new List<KeyValuePair<DataTemplate, Predicate<object>>>();

            // sunsensitive template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["SunSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.Sun));

            // temperature template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["TempSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.Temp));

            // windsensor template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["WindSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.WindSpeed));

            // buttonsensor template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["ButtonSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.Switch));

            // rainsensor template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["RainSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.Rain));
            
            // winddirsensor template
            templates.Add(new KeyValuePair<DataTemplate, Predicate<object>>((DataTemplate)this.Resources["WindDirSensorTemplate"],
                s => ((UISensor)s).Sensor.Type == ZalnoTo.DomainModel.SensorType.WindDir));
        }
        public SensorsControl()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which loads the resources looked up here; before
            // that the keys aren't there.
            LoadTemplates();

            SensorsCtrl.ItemTemplateSelector = new GenericTemplateSelector(templates);

            // The whole control, not only its root, gets itself as DataContext, replacing any
            // inherited context for its own bindings.
            this.DataContext = this;
        }
    }
}
