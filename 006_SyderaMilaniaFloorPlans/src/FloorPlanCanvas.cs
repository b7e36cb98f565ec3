using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Utilities.DnD;
using ZalnoTo.DomainModel;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// Shows IDrawingLocation items as FloorPlanItems on a LayoutCanvas, placed at their X and Y.
    /// In design mode (and not read-only) the selected items are moved by dragging them; the new
    /// position is written back to each item.
    /// </summary>
    public class FloorPlanCanvas : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(FloorPlanCanvas));

        public static readonly DependencyProperty AutoLayoutProperty =
            DependencyProperty.Register("AutoLayout", typeof(bool), typeof(FloorPlanCanvas), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsDesignModeProperty =
            DependencyProperty.Register("IsDesignMode", typeof(bool), typeof(FloorPlanCanvas), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(FloorPlanCanvas), new UIPropertyMetadata(false));

        /// <summary>
        /// Last pointer position of a move, in canvas coordinates; null when no move can start.
        /// </summary>
        private Point? dragPoint;

        static FloorPlanCanvas()
        {
            // The items panel is a LayoutCanvas whose AutoLayout follows this control's.
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(LayoutCanvas));
            panel.SetBinding(LayoutCanvas.AutoLayoutProperty, new Binding("AutoLayout")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FloorPlanCanvas), 1)
            });
            ItemsPanelTemplate template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(FloorPlanCanvas), new FrameworkPropertyMetadata(template));
        }

        public FloorPlanCanvas()
        {
            var dropTarget = new DropTarget(this);
            dropTarget.Accepts = DnDMove;
            dropTarget.Drop = DnDDrop;
        }

        public event RoutedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        public bool AutoLayout
        {
            get { return (bool)GetValue(AutoLayoutProperty); }
            set { SetValue(AutoLayoutProperty, value); }
        }

        public bool IsDesignMode
        {
            get { return (bool)GetValue(IsDesignModeProperty); }
            set { SetValue(IsDesignModeProperty, value); }
        }

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        /// <summary>
        /// The generated containers of all items.
        /// </summary>
        public IEnumerable<FloorPlanItem> FloorPlanItems
        {
            get
            {
                return Items.Cast<object>()
                    .Select(i => ItemContainerGenerator.ContainerFromItem(i) as FloorPlanItem)
                    .Where(c => c != null).ToList();
            }
        }

        public IEnumerable<FloorPlanItem> SelectedItems
        {
            get { return FloorPlanItems.Where(i => i.IsSelected).ToList(); }
        }

        /// <summary>
        /// The data items of the selected containers. Setting it selects exactly the containers of
        /// the given items.
        /// </summary>
        public IEnumerable<object> SelectedObjects
        {
            get { return SelectedItems.Select(i => ItemContainerGenerator.ItemFromContainer(i)).ToList(); }
            set
            {
                var objects = value != null ? value.Cast<object>().ToList() : new List<object>();
                foreach (var item in FloorPlanItems)
                {
                    item.IsSelected = objects.Contains(ItemContainerGenerator.ItemFromContainer(item));
                }
            }
        }

        public void DeselectAll()
        {
            foreach (var item in SelectedItems)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Takes the item off the canvas; its data item is no longer on the floor plan.
        /// </summary>
        public void RemoveItem(FloorPlanItem item)
        {
            item.IsSelected = false;
            object data = ItemContainerGenerator.ItemFromContainer(item);
            if (data == DependencyProperty.UnsetValue)
            {
                data = item;
            }
            IDrawingLocation loc = data as IDrawingLocation;
            if (loc != null)
            {
                loc.OnFloorPlan = false;
            }
            IList list = ItemsSource as IList;
            if (list != null)
            {
                list.Remove(data);
            }
            else if (ItemsSource == null)
            {
                Items.Remove(data);
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FloorPlanItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FloorPlanItem { DesignerCanvas = this };
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            FloorPlanItem container = (FloorPlanItem)element;
            container.DesignerCanvas = this;

            IDrawingLocation loc = item as IDrawingLocation;
            if (loc != null)
            {
                // Without a stored position (NaN) the item stays where the layout puts it.
                if (!double.IsNaN(loc.X))
                {
                    Canvas.SetLeft(container, loc.X);
                }
                if (!double.IsNaN(loc.Y))
                {
                    Canvas.SetTop(container, loc.Y);
                }
                if (loc.Width.HasValue)
                {
                    container.Width = loc.Width.Value;
                }
                if (loc.Height.HasValue)
                {
                    container.Height = loc.Height.Value;
                }
                container.Loaded -= Container_Loaded;
                container.Loaded += Container_Loaded;
            }
        }

        /// <summary>
        /// Turns the item to its stored angle, around its centre as the Rotate menu does.
        /// </summary>
        private static void Container_Loaded(object sender, RoutedEventArgs e)
        {
            FloorPlanItem container = (FloorPlanItem)sender;
            IDrawingLocation loc = container.Content as IDrawingLocation;
            RotateTransform rot = container.Template != null ? container.Template.FindName("Rotation", container) as RotateTransform : null;
            if (loc != null && rot != null)
            {
                rot.CenterX = container.ActualWidth / 2;
                rot.CenterY = container.ActualHeight / 2;
                rot.Angle = loc.Angle;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragPoint = null;
            if (IsDesignMode && !ReadOnly)
            {
                dragPoint = e.GetPosition(this);
            }
            // A click beside the items clears the selection.
            if (ContainerFromElement(e.OriginalSource as DependencyObject) == null && e.ClickCount == 1)
            {
                DeselectAll();
            }
        }

        /// <summary>
        /// A drag that carries no model object and started on this canvas moves the selection in
        /// design mode; anything else is left to the other drop targets on the way.
        /// </summary>
        private DragDropEffects DnDMove(DropEventArgs e)
        {
            if (!IsDesignMode || ReadOnly || dragPoint == null || e.Obj.Object != null || !SelectedItems.Any())
            {
                e.Handled = false;
                return DragDropEffects.None;
            }
            MoveSelection(e.GetPosition(this));
            return DropEffect(e.Effects);
        }

        /// <summary>
        /// The effect shown for a placing drop: Move, else Link, else Copy, as far as the drag
        /// source allows.
        /// </summary>
        internal static DragDropEffects DropEffect(DragDropEffects allowed)
        {
            if ((allowed & DragDropEffects.Move) != DragDropEffects.None)
            {
                return DragDropEffects.Move;
            }
            return (allowed & DragDropEffects.Link) != DragDropEffects.None ? DragDropEffects.Link : allowed & DragDropEffects.Copy;
        }

        private DragDropEffects DnDDrop(DropEventArgs e)
        {
            DragDropEffects effect = DnDMove(e);
            dragPoint = null;
            return effect;
        }

        /// <summary>
        /// Moves the selected items by the pointer's travel since the last call, stores their new
        /// position on their data items and checks them for overlaps.
        /// </summary>
        private void MoveSelection(Point point)
        {
            Vector delta = point - dragPoint.Value;
            dragPoint = point;
            foreach (var item in SelectedItems)
            {
                double left = Canvas.GetLeft(item);
                double top = Canvas.GetTop(item);
                left = (double.IsNaN(left) ? 0 : left) + delta.X;
                top = (double.IsNaN(top) ? 0 : top) + delta.Y;
                Canvas.SetLeft(item, left);
                Canvas.SetTop(item, top);

                IDrawingLocation loc = ItemContainerGenerator.ItemFromContainer(item) as IDrawingLocation;
                if (loc != null)
                {
                    loc.X = left;
                    loc.Y = top;
                }
                item.DoesIntersect(true);
            }
        }
    }
}
