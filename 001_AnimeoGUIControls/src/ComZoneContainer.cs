/*
 * Holds a comfort zone's actuators, wrapping each item in an ActuatorContainer, and owns the
 * bubbling ActuatorDoubleClick event that those containers raise. Clearing the zone also clears
 * the IsSelected flag of each generated actuator container.
 */
using System.Windows;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Comfort-zone level of the ZonesControl: its items are the zone's actuators, each in an
    /// ActuatorContainer.
    /// </summary>
    public class ComZoneContainer : ZoneContainer
    {
        /// <summary>
        /// Carries the double-clicked actuator.
        /// </summary>
        public class ActuatorArgs : RoutedEventArgs
        {
            public Actuator Actuator { get; set; }

            /// <summary>
            /// The actuator is also passed on as the event source.
            /// </summary>
            public ActuatorArgs(RoutedEvent routedEvent, Actuator actuator)
                : base(routedEvent, actuator)
            {
                Actuator = actuator;
            }

            /// <summary>
            /// Casts to the typed delegate so that handlers are called directly with ActuatorArgs.
            /// </summary>
            protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
            {
                ((ActuatorEventHandler)genericHandler)(genericTarget, this);
            }
        }

        public delegate void ActuatorEventHandler(object sender, ActuatorArgs e);

        public static readonly RoutedEvent ActuatorDoubleClickEvent =
            EventManager.RegisterRoutedEvent("ActuatorDoubleClick", RoutingStrategy.Bubble,
            typeof(ActuatorEventHandler), typeof(ComZoneContainer));

        public event ActuatorEventHandler ActuatorDoubleClick
        {
            add { this.AddHandler(ActuatorDoubleClickEvent, value); }
            remove { this.RemoveHandler(ActuatorDoubleClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ActuatorContainer();
        }

        /// <summary>
        /// An ActuatorContainer put straight into Items is used as its own container; any other
        /// item gets a new one from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ActuatorContainer;
        }

        /// <summary>
        /// Clears the zone and every actuator in it.
        /// </summary>
        public override void ClearSelection()
        {
            // The base call clears only the zone's attached IsSelected; the loop then clears the
            // actuators, skipping items whose container has not been generated.
            base.ClearSelection();
            foreach (object item in Items)
            {
                ActuatorContainer container = ItemContainerGenerator.ContainerFromItem(item) as ActuatorContainer;
                if (container != null)
                    container.IsSelected = false;
            }
        }
    }
}
