/*
 * Contract for the floor plan side panel listing actuators and remotes; UpdateFilter asks it to
 * reapply its filter.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using System.Collections.Generic;

namespace BuCoClient.Views.Interfaces {
    public interface IFloorplanConfigSideView : IView {

        IEnumerable<Actuator> Actuators { get; set; }
        IEnumerable<Remote> Remotes { get; set; }
        IBuCoController Controller { get; set; }
        void UpdateFilter();
    }
}
