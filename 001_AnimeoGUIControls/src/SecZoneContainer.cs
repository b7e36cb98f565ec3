/*
 * Items control that wraps each item in a ComZoneContainer whose ReadOnly follows its own, and
 * clears selection by delegating to those containers. Clicks on the template's add button are
 * raised as a NewComfortZone routed event, a hookup that exists only once the template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Declares an Error visual state in VisualStateGroup for templates of this control.
    /// </summary>
    [TemplateVisualState(Name = "Error", GroupName = "VisualStateGroup")]
    public class SecZoneContainer : ZoneContainer
    {
        #region Routed Events

        /// <summary>Defines the NewComfortZone event</summary>
        public static readonly RoutedEvent NewComfortZoneEvent =
            EventManager.RegisterRoutedEvent("NewComfortZone", RoutingStrategy.Tunnel,
            typeof(RoutedEventHandler), typeof(SecZoneContainer));

        /// <summary>
        /// Tunnel routing runs handlers from the root of the tree down to this control, so
        /// ancestors see the request before the control itself.
        /// </summary>
        public event RoutedEventHandler NewComfortZone
        {
            add { this.AddHandler(NewComfortZoneEvent, value); }
            remove { this.RemoveHandler(NewComfortZoneEvent, value); }
        }

        #endregion

        public SecZoneContainer() 
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template's add button (Themes/Generic.xaml) asks for a new comfort zone here.
            ButtonBase addButton = GetTemplateChild("PART_AddComfortZone") as ButtonBase;
            if (addButton != null)
                addButton.Click += AddComfortZone_Click;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            ComZoneContainer container = new ComZoneContainer();

            // Binds instead of copying, so later changes to this container's ReadOnly reach every
            // generated item container.
            Binding binding = new Binding("ReadOnly");
            binding.Source = this;
            container.SetBinding(ZoneContainer.ReadOnlyProperty, binding);

            return container;
        }

        public override void ClearSelection()
        {
            ComZoneContainer container;
            // Expects every item to have a generated ComZoneContainer when called.
            foreach (object item in Items)
            {
                container = ItemContainerGenerator.ContainerFromItem(item) as ComZoneContainer;
                container.ClearSelection();
            }
        }

        void AddComfortZone_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(NewComfortZoneEvent));
        }
    }
}
