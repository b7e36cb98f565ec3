/*
 * Wizard page that lists IPIOSensorboxes entries, with a callback type that passes the page
 * itself.
 */
using ZalnoTo.DomainModel;
using System.Collections.Generic;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void SensorboxEnableAction(ISensorboxEnableView view);

    public interface ISensorboxEnableView : BuCoClient.Views.Interfaces.IView
    {
        string Header { get; }
        IEnumerable<IPIOSensorboxes> IPIOs { get; set; }
    }
}
