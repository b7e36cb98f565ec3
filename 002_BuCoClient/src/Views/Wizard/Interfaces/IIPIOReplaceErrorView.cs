/*
 * Wizard page that lists unreachable actuators and sensors, with a Remove flag for each list so
 * the user can choose to drop them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IIPIOReplaceErrorView : IView, INotifyPropertyChanged
    {
        String Header { get; }

        IEnumerable<Actuator> UnreachableActuators { get; set; }
        IEnumerable<Sensor> UnreachableSensors { get; set; }

        bool RemoveActuators { get; set; }
        bool RemoveSensors { get; set; }
    }

}
