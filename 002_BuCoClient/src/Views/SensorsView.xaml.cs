/*
 * A WPF window that lists sensors split into five groups by type (sun, wind speed, temperature,
 * switch, rain) and lets the user pick a sensor box. The caller fills Sensors and SensorBoxes.
 * Each time Sensors is set, and each time the shared selection events report a unit change, the
 * five groups are rebuilt. User actions leave the window only as events (SensorsWizardClick,
 * SensorBoxSelected) or through App.MainPresenter, which opens the hardware view for a command
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using System.Diagnostics;
using Utilities;
using BuCoClient.EventHandlers;


namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for SensorsView.xaml
    /// </summary>
    public partial class SensorsView : WindowBase, ISensorsView
    {
        /// <summary>
        /// Stays null until the Sensors setter runs, and UpdateSensors passes whatever is here
        /// straight to each group collection.
        /// </summary>
        private IEnumerable<Sensor> sensors;
        private ICollection<Hardware> sensorBoxes;
        private Hardware selectedSensorBox;

        public SensorsView(SelectionEvents events)
        {
            InitializeComponent();

            // Temperature and speed unit changes share one handler, which ignores the view and the
            // unit and only rebuilds the groups.
            events.TempratureUnitChanged += events_UnitChanged;
            events.SpeedUnitChanged += events_UnitChanged;

            // The bindings under LayoutRoot resolve against this window's properties, such as
            // SunSensors and SelectedSensorBox.
            LayoutRoot.DataContext = this;
        }


        #region Events


        public event EventHandler SensorsWizardClick;
        public event EventHandler SensorBoxSelected;


        #endregion


        #region UI events


        private void SensorBoxWizardButton_Click(object sender, RoutedEventArgs e)
        {
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (SensorsWizardClick != null) SensorsWizardClick(this, new EventArgs());
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        #endregion


        #region Events handlers


        private void events_UnitChanged(IView view, Unit unit)
        {
            UpdateSensors();
        }


        #endregion


        #region View members


        public IEnumerable<Sensor> Sensors
        {
            get
            {
                return sensors;
            }
            set
            {
                // The field is stored before UpdateSensors runs, because the groups are built from
                // the Sensors property.
                sensors = value;
                Changed("Sensors");
                UpdateSensors();
            }
        }

        public ICollection<Hardware> SensorBoxes
        {
            get
            {
                return sensorBoxes;
            }
            set
            {
                sensorBoxes = value;
                Changed("SensorBoxes");
            }
        }

        public Hardware SelectedSensorBox
        {
            get
            {
                return selectedSensorBox;
            }
            set
            {
                // The event fires on every assignment, even when the same box or null is assigned
                // again.
                selectedSensorBox = value;
                Changed("SelectedSensorBox");

                if (SensorBoxSelected != null) this.SensorBoxSelected(this, new EventArgs());
            }
        }
        
        public IEnumerable<Sensor> SunSensors
        {
            get;
            private set;
        }

        public IEnumerable<Sensor> WindSensors
        {
            get;
            private set;
        }
        
        public IEnumerable<Sensor> TempratureSensors
        {
            get;
            private set;
        }

        public IEnumerable<Sensor> SwitchSensors
        {
            get;
            private set;
        }

        public IEnumerable<Sensor> RainSensors
        {
            get;
            private set;
        }

        /// <summary>
        /// The interface's Closed event forwards to the window's own Closed event, so subscribers
        /// learn when the window closes.
        /// </summary>
        event EventHandler ISensorsView.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        /// <summary>
        /// Implements view, show as dialog
        /// </summary>
        public bool? ShowDialog(IView owner)
        {
            // The cast throws InvalidCastException when the owner view is not a Window.
            this.Owner = (Window)owner;
            return this.ShowDialog();
        }

        /// <summary>
        /// Implements view, show in owner
        /// </summary>
        public void Show(IView owner)
        {
            this.Owner = (Window)owner;
            this.Show();
        }


        #endregion


        #region Private methods


        /// <summary>
        /// Rebuilds each group as a new filtered collection and notifies its name, so bindings pick
        /// up the replacement. Wind lists the wind speed (anemometer) sensors.
        /// </summary>
        private void UpdateSensors()
        {
            // Each call creates new collection objects and notifies each name, so bound controls
            // switch to the new ones. A sensor whose type matches none of the five predicates is
            // left out of every group.
            SunSensors = new BindableQueryCollection<Sensor>(Sensors, s => s.Type == SensorType.Sun);
            Changed("SunSensors");
            WindSensors = new BindableQueryCollection<Sensor>(Sensors, s => s.Type == SensorType.WindSpeed);
            Changed("WindSensors");
            TempratureSensors = new BindableQueryCollection<Sensor>(Sensors, s => s.Type == SensorType.Temp);
            Changed("TempratureSensors");
            SwitchSensors = new BindableQueryCollection<Sensor>(Sensors, s => s.Type == SensorType.Switch);
            Changed("SwitchSensors");
            RainSensors = new BindableQueryCollection<Sensor>(Sensors, s => s.Type == SensorType.Rain);
            Changed("RainSensors");
        }


        private void CmdShowHW(object sender, ExecutedRoutedEventArgs e)
        {
            // The first argument is null, and the model object is null when the command parameter
            // is not an IModelObject.
            App.MainPresenter.ShowHardwareView(null, e.Parameter as IModelObject);
        }

        #endregion
    }
}
