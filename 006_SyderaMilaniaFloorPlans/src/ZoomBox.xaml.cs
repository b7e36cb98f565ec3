/*
 * Provides a minimap that shows which part of a scrolled surface is visible and lets the user drag
 * that window to scroll. Setting WorkArea binds ZoomLevel two-way and ScrollViewer one-way to the
 * work area. The ScrollViewer change then makes Init hook LayoutUpdated on the viewer's content.
 * On every layout pass, InvalidateScale fits the zoomed content into the template's ZoomCanvas,
 * and the thumb is sized and placed to match the viewport. Dragging the thumb reverses that
 * mapping to set the scroll offsets. The template must supply parts named ZoomThumb and
 * ZoomCanvas.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// Provides a control that allows the user to zoom in on a section of a supplied surface
    /// </summary>
    public partial class ZoomBox : Control
    {
        #region FIELDS
        /// <summary>
        /// Its change callback hooks the new viewer's content, or forgets the content when the
        /// viewer is cleared.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.Register("ScrollViewer", typeof(ScrollViewer), typeof(ZoomBox), new UIPropertyMetadata(new PropertyChangedCallback(ScrollViewerChanged)));
        /// <summary>
        /// Defaults to 100 and is validated to stay above zero, so SetValue with zero or a negative
        /// number throws instead of storing it.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(int), typeof(ZoomBox), new UIPropertyMetadata(100), new ValidateValueCallback(ValidateZoomLevel));
        public static readonly DependencyProperty WorkAreaProperty =
            DependencyProperty.Register("WorkArea", typeof(IZoomableWorkArea), typeof(ZoomBox), new UIPropertyMetadata(new PropertyChangedCallback(PropertyChangedCallback)));

        /// <summary>
        /// Template parts, set in OnApplyTemplate; designerCanvas is the content of ScrollViewer
        /// and is set in Init.
        /// </summary>
        private Thumb zoomThumb;
        private Canvas zoomCanvas;
        private FrameworkElement designerCanvas;
        #endregion FIELDS

        #region CONSTRUCTORS
        public ZoomBox()
        {
            InitializeComponent();
        }
        #endregion CONSTRUCTORS

        #region PROPERTIES
        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }

        public int ZoomLevel
        {
            get { return (int)GetValue(ZoomLevelProperty); }
            set
            {
                SetValue(ZoomLevelProperty, value);
            }
        }

        public IZoomableWorkArea WorkArea
        {
            get
            {
                return (IZoomableWorkArea)GetValue(WorkAreaProperty);
            }
            set
            {
                SetValue(WorkAreaProperty, value);
            }
        }
        #endregion PROPERTIES

        #region METHODS
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are required because InvalidateScale reads ZoomCanvas and the layout
            // handler moves ZoomThumb.
            zoomThumb = Template.FindName("ZoomThumb", this) as Thumb;
            if (zoomThumb == null)
            {
                throw new Exception("ZoomThumb template is missing!");
            }

            zoomCanvas = Template.FindName("ZoomCanvas", this) as Canvas;
            if (zoomCanvas == null)
            {
                throw new Exception("ZoomCanvas template is missing!");
            }

            zoomThumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        }

        private static void ScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomBox zoombox = d as ZoomBox;
            if (e.NewValue != null)
            {
                // Init returns early if ScrollViewer is null, and it throws if the content is not
                // a FrameworkElement.
                zoombox.Init();
            }
            else
            {
                zoombox.designerCanvas = null;
            }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomBox zoombox = d as ZoomBox;

            // remove old EventHandler
            if (zoombox.designerCanvas != null)
            {
                // A new delegate over the same instance and method compares equal, so this removes
                // the handler that Init added.
                zoombox.designerCanvas.LayoutUpdated -= new EventHandler(zoombox.DesignerCanvas_LayoutUpdated);

            }

            // unbind ZoomLevelProperty
            BindingOperations.ClearBinding(zoombox, ZoomBox.ZoomLevelProperty);

            IZoomableWorkArea newWorkArea = e.NewValue as IZoomableWorkArea;
            if (newWorkArea != null)
            {
                // The value is clamped to at least 1 so ValidateZoomLevel does not reject it when
                // the work area reports zero or less.
                zoombox.ZoomLevel = newWorkArea.ZoomLevel > 0 ? newWorkArea.ZoomLevel : 1;
                // bind ZoomLevelProperty
                Binding b = new Binding("ZoomLevel");
                b.Source = newWorkArea;
                b.Mode = BindingMode.TwoWay;
                zoombox.SetBinding(ZoomBox.ZoomLevelProperty, b);

                // bind ScrollViewer            
                Binding sv = new Binding("ScrollViewer");
                sv.Source = newWorkArea;
                // Binding ScrollViewer fires ScrollViewerChanged, which runs Init on the new
                // viewer's content.
                zoombox.SetBinding(ZoomBox.ScrollViewerProperty, sv);

                zoombox.IsEnabled = true;
            }
            else
            {
                zoombox.IsEnabled = false;
                // Clearing the value also drops the binding and, if a viewer was set, triggers
                // ScrollViewerChanged with null.
                d.ClearValue(ZoomBox.ScrollViewerProperty);
            }
        }

        private static bool ValidateZoomLevel(Object obj)
        {
            return ((int)obj) > 0;
        }

        private void Thumb_DragDelta(Object sender, DragDeltaEventArgs e)
        {
            if (ScrollViewer != null)
            {
                double scale;
                double xOffset;
                double yOffset;
                InvalidateScale(out scale, out xOffset, out yOffset);

                // The thumb moves in minimap pixels, so dividing by scale gives scroll units; with
                // scale 0.2 a 10 pixel drag scrolls 50 units.
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + e.HorizontalChange / scale);
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + e.VerticalChange / scale);
            }
        }

        private void DesignerCanvas_LayoutUpdated(Object sender, EventArgs e)
        {
            if (ScrollViewer != null)
            {
                double scale; double xOffset; double yOffset;
                InvalidateScale(out scale, out xOffset, out yOffset);

                // The viewport is measured in zoomed content units, so multiplying by scale gives
                // its size on the minimap; the offsets add the letterbox margins from
                // InvalidateScale.
                zoomThumb.Width = ScrollViewer.ViewportWidth * scale;
                zoomThumb.Height = ScrollViewer.ViewportHeight * scale;
                Canvas.SetLeft(zoomThumb, xOffset + ScrollViewer.HorizontalOffset * scale);
                Canvas.SetTop(zoomThumb, yOffset + ScrollViewer.VerticalOffset * scale);
            }
        }

        private void Init()
        {
            if (ScrollViewer == null) return;

            designerCanvas = ScrollViewer.Content as FrameworkElement;
            if (designerCanvas == null)
            {
                throw new Exception("DesignerCanvas must be a FrameworkElement");
            }

            designerCanvas.LayoutUpdated += new EventHandler(DesignerCanvas_LayoutUpdated);
        }

        /// <summary>
        /// The zoomed content size is the actual size times ZoomLevel/100. The smaller of the two
        /// fit ratios is kept so both sides fit, and the leftover space is split evenly. For
        /// example, 2000x1000 content at zoom 50 becomes 1000x500; in a 200x200 canvas the ratios
        /// are 0.2 and 0.4, so scale is 0.2, xOffset is 0 and yOffset is (200 - 100)/2 = 50.
        /// </summary>
        private void InvalidateScale(out double scale, out double xOffset, out double yOffset)
        {
            double scaleX = (double)designerCanvas.ActualWidth * ((double)ZoomLevel / 100f);
            double scaleY = (double)designerCanvas.ActualHeight * ((double)ZoomLevel / 100f);
            double zoomW = (double)zoomCanvas.ActualWidth;
            double zoomH = (double)zoomCanvas.ActualHeight;
            double tmpScaleX = zoomW / scaleX;
            double tmpScaleY = zoomH / scaleY;
            scale = tmpScaleX < tmpScaleY ? tmpScaleX : tmpScaleY;
            // A content size of zero gives division by zero, which produces NaN or infinity, so
            // scale falls back to 1.
            if (double.IsInfinity(scale) || double.IsNaN(scale))
            {
                scale = 1;
            }

            xOffset = (zoomW - scale * scaleX) / 2;
            yOffset = (zoomH - scale * scaleY) / 2;
        }
        #endregion METHODS
    }
}
