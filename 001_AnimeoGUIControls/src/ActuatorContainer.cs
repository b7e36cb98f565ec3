/*
 * Lets the user select actuators inside a comfort zone with the mouse. The selection lives in each
 * container's IsSelected, not in the zone's own selection. A plain click therefore clears every
 * sibling container's flag before setting its own. The click is marked handled so the enclosing
 * ZoneContainer does not also act on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Container of one actuator inside a comfort zone. A click selects it alone in its zone
    /// (Control toggles it); a double click raises ComZoneContainer.ActuatorDoubleClick.
    /// </summary>
    public class ActuatorContainer : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(ActuatorContainer), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        static ActuatorContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActuatorContainer), new FrameworkPropertyMetadata(typeof(ActuatorContainer)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
                return;

            // The first press of a double click arrives with ClickCount 1 and has already selected
            // this actuator alone, so the second press only raises the event.
            if (e.ClickCount == 2)
            {
                RaiseEvent(new ComZoneContainer.ActuatorArgs(ComZoneContainer.ActuatorDoubleClickEvent, Content as Actuator));
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                IsSelected = !IsSelected;
            }
            else
            {
                ItemsControl zone = ItemsControl.ItemsControlFromItemContainer(this);
                if (zone != null)
                {
                    foreach (object item in zone.Items)
                    {
                        // Items whose container has not been generated give null and are skipped.
                        ActuatorContainer container = zone.ItemContainerGenerator.ContainerFromItem(item) as ActuatorContainer;
                        if (container != null)
                            container.IsSelected = false;
                    }
                }
                IsSelected = true;
            }
            e.Handled = true;
        }
    }
}
