/*
 * Contract for the hardware window, shown for a BuCo with an optional preselected model object. It
 * raises AssignHardvare with the actuator hardware to assign, and Closed.
 */
using System;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Views.Interfaces {
    public interface IHardwareView : IView {

        BuCo BuCo { get; set; }

        void Show(IView owner);

        void Show(IView owner, IModelObject selectedObject);

        event EventHandler Closed;

        event EventHandler<GenericEventArgs<ActuatorHardware>> AssignHardvare;
    }
}
