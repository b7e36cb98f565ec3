/*
 * Zooms and pans the content of a work area's ScrollViewer. The work area's ZoomLevel is the
 * single input: the mouse wheel writes it, and the PropertyChanged handler turns each change into
 * a ratio against the last applied level. That ratio multiplies one shared ScaleTransform, which
 * is installed as the content's LayoutTransform. Scrolling is then adjusted so that the viewport
 * centre stays in place. Holding Space and pressing a mouse button inside the viewer captures the
 * mouse for drag panning until the button is released. Dispose detaches the event handlers.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// Interface that has to be implemented by all object that should be zoomable
    /// </summary>
    public interface IZoomableWorkArea : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting ZoomLevel must raise PropertyChanged with the name ZoomLevel, and replacing
        /// ScrollViewer must raise it with the name ScrollViewer, because ZoomManager reacts only
        /// to those names.
        /// </summary>
        int ZoomLevel { get; set; }
        ScrollViewer ScrollViewer { get; }
    }

    /// <summary>
    /// Provides support for pan and zoom functions of a canvas inside a ScrollViewer
    /// </summary>
    public class ZoomManager : IDisposable
    {
        #region FIELDS
        private IZoomableWorkArea ZoomArea;
        private ScaleTransform scaleTransform;
        /// <summary>
        /// Pan state: the mouse position and scroll offsets are captured on mouse down, and the
        /// target offset is recomputed on each move.
        /// </summary>
        private Point scrollTarget;
        private Point scrollStartPoint;
        private Point scrollStartOffset;
        private FrameworkElement designerCanvas;

        private FrameworkElement DesignerCanvas { get { return designerCanvas; } }
        /// <summary>
        /// The zoom level already applied to scaleTransform, in percent. Each change is applied as
        /// a ratio to this value, so the transform accumulates.
        /// </summary>
        private int ZoomLevel = 100;
        #endregion FIELDS

        #region CONSTRUCTORS
        public ZoomManager(IZoomableWorkArea zoomArea)
        {
            ZoomArea = zoomArea;
            // The starting level is read before subscribing, so the first ZoomLevel change is
            // measured against it.
            ZoomLevel = zoomArea.ZoomLevel;
            scaleTransform = new ScaleTransform();
            Init();
            INotifyPropertyChanged inpc = ZoomArea;
            inpc.PropertyChanged += new PropertyChangedEventHandler(changed_PropertyChanged);
            SetCanvas();
        }

        ~ZoomManager()
        {
            Dispose(false);
        }
        #endregion CONSTRUCTORS

        #region METHODS
        private void SetCanvas()
        {
            var oldDesignerCanvas = designerCanvas;
            designerCanvas = ZoomArea.ScrollViewer != null ? ZoomArea.ScrollViewer.Content as FrameworkElement : null;

            // When the content changes, the old element's LayoutTransform is removed so it does
            // not keep the shared scale. The new content only gets the transform at the next
            // ZoomLevel change.
            if (oldDesignerCanvas != null && oldDesignerCanvas != designerCanvas)
            {
                oldDesignerCanvas.LayoutTransform = null;
            }
        }

        private void Init()
        {
            // Mouse handlers are attached only when the work area is itself a FrameworkElement,
            // because the handlers cast it to one.
            FrameworkElement feZoomArea = ZoomArea as FrameworkElement;
            if (feZoomArea != null)
            {
                feZoomArea.PreviewMouseWheel += new MouseWheelEventHandler(ScrollViewer_PreviewMouseWheel);
                feZoomArea.PreviewMouseDown += new MouseButtonEventHandler(ZoomArea_PreviewMouseDown);
                feZoomArea.PreviewMouseMove += new MouseEventHandler(ZoomArea_PreviewMouseMove);
                feZoomArea.PreviewMouseUp += new MouseButtonEventHandler(ZoomArea_PreviewMouseUp);
                feZoomArea.CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, cmdZoomIn));
            }
        }

        private void cmdZoomIn(Object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// The viewport centre in content units is scaled, and half the viewport is subtracted to
        /// get the new offset. For example, with a viewport height of 400, an offset of 300 and a
        /// scale of 2, the centre at 500 moves to 1000, so the new offset is 800.
        /// </summary>
        private void Zoom(double scale)
        {
            if (ZoomArea.ScrollViewer != null)
            {
                double offsetY = ZoomArea.ScrollViewer.ViewportHeight / 2;
                double offsetToCenterY = (ZoomArea.ScrollViewer.VerticalOffset + offsetY) * scale - offsetY;
                double offsetX = ZoomArea.ScrollViewer.ViewportWidth / 2;
                double offsetToCenterX = (ZoomArea.ScrollViewer.HorizontalOffset + offsetX) * scale - offsetX;

                scaleTransform.ScaleX *= scale;
                scaleTransform.ScaleY *= scale;

                ZoomArea.ScrollViewer.ScrollToHorizontalOffset(offsetToCenterX);
                ZoomArea.ScrollViewer.ScrollToVerticalOffset(offsetToCenterY);
            }
        }

        private void changed_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ScrollViewer")
            {
                SetCanvas();
            }
            if (e.PropertyName == "ZoomLevel")
            {
                if (DesignerCanvas != null && DesignerCanvas.LayoutTransform != scaleTransform)
                {
                    DesignerCanvas.LayoutTransform = scaleTransform;
                }
                // Math.Max with 1d makes this floating-point division; a level going from 100 to
                // 150 gives a ratio of 1.5. A stored level of zero or less falls back to 100.
                double scale = Math.Max(1d, ZoomArea.ZoomLevel) / (ZoomLevel > 0 ? ZoomLevel : 100);
                Zoom(scale);
                // Recording the new level after zooming makes the next change relative to this
                // one.
                ZoomLevel = ZoomArea.ZoomLevel;
            }
        }

        private void ScrollViewer_PreviewMouseWheel(Object sender, MouseWheelEventArgs e)
        {
            // Integer division by 10 turns a 120 wheel delta into 12 percent per notch. The result
            // is clamped to at least 1, and the write returns here through PropertyChanged.
            ZoomArea.ZoomLevel = Math.Max(1, ZoomArea.ZoomLevel + e.Delta / 10);
        }

        private void ZoomArea_PreviewMouseUp(Object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)ZoomArea;
            if (fe.IsMouseCaptured)
            {
                fe.Cursor = Cursors.Arrow;
                fe.ReleaseMouseCapture();
            }
        }

        private void ZoomArea_PreviewMouseMove(Object sender, MouseEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)ZoomArea;
            if (fe.IsMouseCaptured)
            {
                Point currentPoint = e.GetPosition(fe);
                // The offset moves opposite to the mouse, so the content follows the cursor;
                // dragging 30 pixels right lowers the horizontal offset by 30.
                Point deltaPoint = new Point(scrollStartPoint.X - currentPoint.X, scrollStartPoint.Y - currentPoint.Y);
                scrollTarget.X = scrollStartOffset.X + deltaPoint.X;
                scrollTarget.Y = scrollStartOffset.Y + deltaPoint.Y;
                ZoomArea.ScrollViewer.ScrollToHorizontalOffset(scrollTarget.X);
                ZoomArea.ScrollViewer.ScrollToVerticalOffset(scrollTarget.Y);
            }
        }

        private void ZoomArea_PreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (ZoomArea.ScrollViewer != null && ZoomArea.ScrollViewer.IsMouseOver && Keyboard.IsKeyDown(Key.Space))
            {
                FrameworkElement fe = (FrameworkElement)ZoomArea;
                scrollStartPoint = e.GetPosition(fe);
                scrollStartOffset.X = ZoomArea.ScrollViewer.HorizontalOffset;
                scrollStartOffset.Y = ZoomArea.ScrollViewer.VerticalOffset;
                // The hand cursor appears only when the content is larger than the viewport in
                // some direction, meaning there is something to pan.
                fe.Cursor = (ZoomArea.ScrollViewer.ExtentWidth > ZoomArea.ScrollViewer.ViewportWidth) ||
                            (ZoomArea.ScrollViewer.ExtentHeight > ZoomArea.ScrollViewer.ViewportHeight) ? Cursors.Hand : Cursors.Arrow;
                fe.CaptureMouse();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (ZoomArea != null)
            {
                INotifyPropertyChanged inpc = ZoomArea;
                // Delegate equality lets a newly created delegate remove the handler added in the
                // constructor. The disposing flag is not consulted, so the finalizer path unhooks
                // the same handlers.
                inpc.PropertyChanged -= new PropertyChangedEventHandler(changed_PropertyChanged);
            }

            FrameworkElement fe = ZoomArea as FrameworkElement;
            if (fe != null)
            {
                fe.PreviewMouseWheel -= new MouseWheelEventHandler(ScrollViewer_PreviewMouseWheel);
                fe.PreviewMouseDown -= new MouseButtonEventHandler(ZoomArea_PreviewMouseDown);
                fe.PreviewMouseMove -= new MouseEventHandler(ZoomArea_PreviewMouseMove);
                fe.PreviewMouseUp -= new MouseButtonEventHandler(ZoomArea_PreviewMouseUp);
            }
        }
        #endregion METHODS
    }
}
