/*
 * Contract for choosing the sensors of one sensor box, with its name, IPIO name and hardware type.
 * EditSensorboxName sets whether the name can be edited.
 */
using System.Collections.Generic;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    public interface ISensorsSelectView : IView {
        string Header { get; }
        bool EditSensorboxName { get; set; }
        string SensorboxName { get; set; }
        string IPIOName { get; set; }
        HardwareType SensorboxType { get; set; }
        IEnumerable<Sensor> Sensors { get; set; }
    }
}
