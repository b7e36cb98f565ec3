/*
 * Wizard page for picking an actuator from a list. It implements INotifyPropertyChanged so that
 * listeners can follow changes to its properties, and the caller also sets OldActuator and
 * SelectNewActuator on it.
 */
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IActuatorSelectView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        IEnumerable<Actuator> Actuators { get; set; }
        Actuator SelectedActuator { get; set; }
        Actuator OldActuator { get; set; }
        bool SelectNewActuator { get; set; }
    }
}
