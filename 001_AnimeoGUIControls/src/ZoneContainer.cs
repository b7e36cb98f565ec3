using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Container of one zone (its DataContext is the Group) inside a ZonesControl. Its selection is
    /// the attached ZonesControl.IsSelected. A click raises ZoneSelected, a double click
    /// ZoneDoubleClick, both with the Group as OriginalSource.
    /// </summary>
    public class ZoneContainer : ItemsControl
    {
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(
            "ReadOnly", typeof(bool), typeof(ZoneContainer), new UIPropertyMetadata(false));

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        #region Routed Events

        public static readonly RoutedEvent ZoneSelectedEvent =
            EventManager.RegisterRoutedEvent("ZoneSelected", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ZoneContainer));

        public event RoutedEventHandler ZoneSelected
        {
            add { this.AddHandler(ZoneSelectedEvent, value); }
            remove { this.RemoveHandler(ZoneSelectedEvent, value); }
        }

        public static readonly RoutedEvent ZoneDoubleClickEvent =
            EventManager.RegisterRoutedEvent("ZoneDoubleClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ZoneContainer));

        public event RoutedEventHandler ZoneDoubleClick
        {
            add { this.AddHandler(ZoneDoubleClickEvent, value); }
            remove { this.RemoveHandler(ZoneDoubleClickEvent, value); }
        }

        #endregion

        public ZoneContainer()
        {
            // Each level (security zone, comfort zone) has its own style in Themes/Generic.xaml.
            DefaultStyleKey = GetType();
            Focusable = true;
        }

        /// <summary>
        /// With Control held the zone toggles its own selection; without, ZonesControl makes it
        /// the selection when it is not already part of it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
                return;

            if (e.ClickCount == 2)
            {
                RaiseEvent(new RoutedEventArgs(ZoneDoubleClickEvent, DataContext));
            }
            else
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    ZonesControl.SetIsSelected(this, !ZonesControl.GetIsSelected(this));
                RaiseEvent(new ZoneSelectedEventArgs(DataContext, Keyboard.Modifiers));
            }
            Focus();
            e.Handled = true;
        }

        public virtual void ClearSelection()
        {
            ZonesControl.SetIsSelected(this, false);
        }
    }
}
