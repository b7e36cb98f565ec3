/*
 * Contract for the sensors window, listing sensors and sensor boxes with one box selected. It
 * raises events for the sensors wizard, box selection and closing. ShowDialog returns a nullable
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;


namespace BuCoClient.Views.Interfaces {
    public interface ISensorsView : IView {
        IEnumerable<Sensor> Sensors { get; set; }
        ICollection<Hardware> SensorBoxes { get; set; }
        Hardware SelectedSensorBox { get; set; }

        event EventHandler SensorsWizardClick;
        event EventHandler Closed;
        event EventHandler SensorBoxSelected;

        bool? ShowDialog(IView owner);
        void Show(IView owner);
       }
}
