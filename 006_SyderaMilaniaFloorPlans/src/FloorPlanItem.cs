/*
 * A selectable item on a floor plan canvas that handles its own selection by mouse and Space key,
 * highlights the items related to its content on hover, rotates in 45-degree steps and detects
 * overlap with the canvas's other items. Selection state lives in the IsSelected dependency
 * property, and every change is reported to the owning canvas as a SelectionChanged event with the
 * item as source. A plain click, or Space, on an unselected item clears the canvas selection and
 * switches the canvas's AutoLayout off before selecting, while Ctrl or Shift toggles only this
 * item. DoesIntersect compares this item's box with the other items and raises Intersects and
 * IntersectionLeave as overlap starts and ends. DesignerCanvas is assigned from outside; while it
 * is null, clicks neither select nor raise DoubleClick, and hover lights up only the item itself.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Utilities;
using ZalnoTo.DomainModel;

namespace Sydera.Milania.FloorPlans
{
    public partial class FloorPlanItem : ContentControl, IDisposable
    {
        /// <summary>
        /// Sets the item as its own DataContext so bindings without an explicit source resolve
        /// against the item's own properties such as IsSelected, IsHighlighted and ReadOnly.
        /// </summary>
        public FloorPlanItem()
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.Loaded += new RoutedEventHandler(DesignerItem_Loaded);
        }

        /// <summary>
        /// Points the default style key at this type so the theme style for FloorPlanItem, not the
        /// one for ContentControl, supplies the template.
        /// </summary>
        static FloorPlanItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FloorPlanItem),
                new FrameworkPropertyMetadata(typeof(FloorPlanItem)));
        }

        public FloorPlanCanvas DesignerCanvas
        {
            get { return this.designerCanvas; }
            set { this.designerCanvas = value; }
        }

        /// <summary>
        /// Owning canvas; the constructor never sets it, and the selection, highlighting and
        /// intersection code all reach the other items through it.
        /// </summary>
        private FloorPlanCanvas designerCanvas;

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsSelected.  
        //This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
              typeof(FloorPlanItem), new FrameworkPropertyMetadata(false,
                  new PropertyChangedCallback(IsSelectedChanged)));

        /// <summary>
        /// Set true on the item under the mouse and on the containers of its content's related
        /// items, and cleared again on leave; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool),
              typeof(FloorPlanItem), new UIPropertyMetadata(false));

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(FloorPlanItem), new UIPropertyMetadata(false));

        /// <summary>
        /// Tunnelling event raised by OnPreviewMouseDown for a left-button press with a click count
        /// above one, so handlers on ancestors see it before the item does.
        /// </summary>
        public static readonly RoutedEvent DoubleClickEvent =
           EventManager.RegisterRoutedEvent("DoubleClick", RoutingStrategy.Tunnel,
           typeof(RoutedEventHandler), typeof(FloorPlanItem));

        public event RoutedEventHandler DoubleClick
        {
            add { this.AddHandler(DoubleClickEvent, value); }
            remove { this.RemoveHandler(DoubleClickEvent, value); }
        }

        /// <summary>
        /// Raised by DoesIntersect only when called with raiseEvent true, carrying the overlap, the
        /// other item and the part of the other item's box the overlap falls into.
        /// </summary>
        public static readonly RoutedEvent IntersectsEvent =
            EventManager.RegisterRoutedEvent("Intersects", RoutingStrategy.Tunnel,
            typeof(IntersectsEventHandler), typeof(FloorPlanItem));

        public delegate void IntersectsEventHandler(object sender, IntersectsEventArgs e);

        public event IntersectsEventHandler Intersects
        {
            add { this.AddHandler(IntersectsEvent, value); }
            remove { this.RemoveHandler(IntersectsEvent, value); }
        }

        /// <summary>
        /// Public fields filled by DoesIntersect before raising: rect is the overlap of the two
        /// boxes, alignment is the corner or side of the intersected item's box it lies in, and
        /// intersectedItem is the other item.
        /// </summary>
        public class IntersectsEventArgs : RoutedEventArgs
        {
            public ContentAlignment alignment;
            public Rect rect;
            public FloorPlanItem intersectedItem;

            public IntersectsEventArgs(RoutedEvent routedEvent, object source)
                : base(routedEvent, source)
            {
            }
        }

        /// <summary>
        /// Plain field behind IntersectsWithOtherItem, written by DoesIntersect on this item and on
        /// the items it compares against.
        /// </summary>
        private bool intersectsWithOtherItem;
        public bool IntersectsWithOtherItem
        {
            get { return intersectsWithOtherItem; }
            set
            {
                bool oldValue = intersectsWithOtherItem;
                intersectsWithOtherItem = value;
                // Only a true-to-false change raises IntersectionLeave; setting false twice, or
                // any change to true, raises nothing.
                if (oldValue && !value)
                {
                    this.RaiseEvent(new RoutedEventArgs(IntersectionLeaveEvent));
                }
            }
        }

        public static readonly RoutedEvent IntersectionLeaveEvent =
            EventManager.RegisterRoutedEvent("IntersectionLeave", RoutingStrategy.Tunnel,
            typeof(RoutedEventHandler), typeof(FloorPlanItem));

        public event RoutedEventHandler IntersectionLeave
        {
            add { this.AddHandler(IntersectionLeaveEvent, value); }
            remove { this.RemoveHandler(IntersectionLeaveEvent, value); }
        }

        /// <summary>
        /// On a single click, Ctrl or Shift toggles this item alone and focuses it when it becomes
        /// selected, while a plain click on an unselected item replaces the whole selection with
        /// it. A plain click on an item that is already selected changes nothing, so a multi-item
        /// selection survives. Repeated clicks raise DoubleClick when the left button is down.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (designerCanvas != null)
            {
                if (e.ClickCount == 1)
                {
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)
                    {
                        this.IsSelected = !this.IsSelected;
                        if (this.IsSelected)
                        {
                            this.Focus();
                        }
                        // Marking the preview handled keeps the paired bubbling MouseDown and
                        // later preview handlers from seeing this click.
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        if (!this.IsSelected)
                        {
                            designerCanvas.DeselectAll();
                            // AutoLayout is switched off on the canvas whenever a plain click
                            // picks a new item.
                            designerCanvas.AutoLayout = false;
                            this.IsSelected = true;
                            this.Focus();
                            e.Handled = true;
                            return;
                        }
                    }
                }
                else
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        this.RaiseEvent(new RoutedEventArgs(FloorPlanItem.DoubleClickEvent, this));
                    }
                }
            }
            // Reached for an already selected item, a multi-click or a missing canvas; the preview
            // is left unhandled so the bubbling MouseDown still runs, where OnMouseDown then stops
            // it.
            e.Handled = false;
        }

        // Prevend draging on objects of the floorplan in the designer by media.
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            e.Handled = true;
        }

        /// <summary>
        /// Hover highlighting applies only when Content is an IDrawingLocation. The containers of
        /// its RelatedItems are looked up through the canvas's ItemContainerGenerator, and items
        /// without a FloorPlanItem container are skipped.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IDrawingLocation loc = base.Content as IDrawingLocation;
            if (loc != null)
            {
                if (designerCanvas != null)
                {
                    var items = loc.RelatedItems;
                    if (items != null)
                    {
                        FloorPlanItem cont;
                        foreach (var item in items)
                        {
                            cont = designerCanvas.ItemContainerGenerator.ContainerFromItem(item) as FloorPlanItem;
                            if (cont != null)
                            {
                                cont.IsHighlighted = true;
                            }
                        }
                    }
                }
                this.IsHighlighted = true;
            }
        }

        /// <summary>
        /// Mirrors OnMouseEnter by clearing IsHighlighted on the same containers and on this item,
        /// so a related item lit from two neighbours is cleared by whichever leave comes first.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IDrawingLocation loc = base.Content as IDrawingLocation;
            if (loc != null)
            {
                if (designerCanvas != null)
                {
                    var items = loc.RelatedItems;
                    if (items != null)
                    {
                        FloorPlanItem cont;
                        foreach (var item in items)
                        {
                            cont = designerCanvas.ItemContainerGenerator.ContainerFromItem(item) as FloorPlanItem;
                            if (cont != null)
                            {
                                cont.IsHighlighted = false;
                            }
                        }
                    }
                }
                this.IsHighlighted = false;
            }
        }

        /// <summary>
        /// Space acts only while this item itself holds keyboard focus. With Ctrl or Shift it
        /// toggles selection without focusing or marking the key handled, so the key still goes on
        /// to base processing. Without modifiers it selects the item exclusively, like a plain
        /// click, and does nothing if the item is already selected or there is no canvas.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space && Keyboard.FocusedElement == this)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)
                {
                    this.IsSelected = !this.IsSelected;
                }
                else
                {
                    if (!this.IsSelected && designerCanvas != null)
                    {
                        designerCanvas.DeselectAll();
                        designerCanvas.AutoLayout = false;
                        this.IsSelected = true;
                        this.Focus();
                        e.Handled = true;
                        return;
                    }
                }
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Takes the context menu from the template part named Menu; a template without that part
        /// sets ContextMenu to null, replacing any menu set earlier.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.ContextMenu = this.Template.FindName("Menu", this) as ContextMenu;
            base.OnApplyTemplate();
        }

        private void DesignerItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Template != null)
            {
                this.Template.FindName("PART_ContentPresenter", this);
            }
        }

        /// <summary>
        /// Runs on every IsSelected change in either direction and reports it to the canvas with
        /// the item as the event source; an item without a canvas changes state without raising
        /// anything.
        /// </summary>
        private static void IsSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FloorPlanItem item = (FloorPlanItem)obj;
            if (item.DesignerCanvas != null)
            {
                item.DesignerCanvas.RaiseEvent(new RoutedEventArgs(FloorPlanCanvas.SelectionChangedEvent, item));
            }
        }

        /// <summary>
        /// Each call adds 45 degrees around the item's current centre, so eight calls give 360 and
        /// a ninth gives 405, since the angle is not wrapped. The new angle is copied into an
        /// IDrawingLocation content so the model holds the rotation; without a template part named
        /// Rotation nothing happens.
        /// </summary>
        private void Rotate_Clicked(object sender, RoutedEventArgs e)
        {
            RotateTransform rot = this.Template.FindName("Rotation", this) as RotateTransform;

            if (rot != null)
            {
                rot.CenterX = this.ActualWidth / 2;
                rot.CenterY = this.ActualHeight / 2;
                rot.Angle += 45;
                IDrawingLocation loc = this.Content as IDrawingLocation;
                if (loc != null)
                {
                    loc.Angle = rot.Angle;
                }
            }
        }

        /// <summary>
        /// Check if the item intersects with other items.
        /// If it does set the property IntersectsWithOtherItem to true, like the event
        /// </summary>
        /// <param name="raiseEvent">rais the event IntersectsEvent on intersection</param>
        /// <returns></returns>
        public Boolean DoesIntersect(Boolean raiseEvent)
        {
            // This item's box is built from its attached Canvas position and
            // ActualWidth/ActualHeight, while each other item's box is its rendered descendant
            // bounds mapped into the canvas's coordinates, so a transform on that item is
            // included.
            Rect rect = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);
            // The scan stops at the first overlap, so items checked before it get their flag
            // cleared and items after it keep theirs. With no overlap, every other item is cleared
            // and this item's flag ends false.
            foreach (var item in this.designerCanvas.FloorPlanItems)
            {
                // An item whose bounds or transform cannot be computed, for example one that is
                // not a descendant of the canvas, is skipped by the empty catch.
                try
                {
                    if (item == this)
                        continue;

                    Rect itemRect = VisualTreeHelper.GetDescendantBounds(item);
                    Rect itemRectTransformed = item.TransformToAncestor(this.designerCanvas).TransformBounds(itemRect);

                    if (rect.IntersectsWith(itemRectTransformed))
                    {
                        this.IntersectsWithOtherItem = true;
                        item.IntersectsWithOtherItem = true;

                        if (raiseEvent)
                        {
                            var eventargs = new IntersectsEventArgs(FloorPlanItem.IntersectsEvent, this);
                            eventargs.intersectedItem = item;
                            Rect interSect = Rect.Intersect(rect, itemRectTransformed);

                            // The first matching test wins. A corner quadrant of the other item
                            // that holds the overlap or is covered by it is checked first, then
                            // the left, right, top and bottom halves in that order; an overlap
                            // matching none leaves alignment at the field's default value.
                            if (itemRectTransformed.TopLeftQuadrant().Contains(interSect) ||
                                interSect.Contains(itemRectTransformed.TopLeftQuadrant()))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.TopLeft;
                            }
                            else if (itemRectTransformed.TopRightQuadrant().Contains(interSect) ||
                                interSect.Contains(itemRectTransformed.TopRightQuadrant()))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.TopRight;
                            }
                            else if (itemRectTransformed.BottomLeftQuadrant().Contains(interSect) ||
                                interSect.Contains(itemRectTransformed.BottomLeftQuadrant()))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.BottomLeft;
                            }
                            else if (itemRectTransformed.BottomRightQuadrant().Contains(interSect) ||
                                interSect.Contains(itemRectTransformed.BottomRightQuadrant()))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.BottomRight;
                            }
                            else if (itemRectTransformed.LeftHalf().Contains(interSect))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.MiddleLeft;
                            }
                            else if (itemRectTransformed.RightHalf().Contains(interSect))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.MiddleRight;
                            }
                            else if (itemRectTransformed.TopHalf().Contains(interSect))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.TopCenter;
                            }
                            else if (itemRectTransformed.BottomHalf().Contains(interSect))
                            {
                                eventargs.alignment = System.Drawing.ContentAlignment.BottomCenter;
                            }
                            eventargs.rect = interSect;
                            this.RaiseEvent(eventargs);
                        }
                        // Returns true without looking at the remaining items, whether or not the
                        // event was raised.
                        return true;
                    }
                    else
                    {
                        item.IntersectsWithOtherItem = false;
                    }
                }
                catch (Exception) { }
            }
            this.IntersectsWithOtherItem = false;
            return false;
        }
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~FloorPlanItem()
        {
            Dispose(false);
        }
        #endregion
    }
}
