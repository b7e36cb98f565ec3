using System;
using System.Windows;
using System.Windows.Input;

namespace Utilities.DnD
{
  /// <summary>
  /// Starts a WPF drag from an element once the left button is held and the mouse has moved past
  /// the system drag distance. The provider builds the DropObject; a null one starts no drag. Like
  /// DropTarget, it is kept alive by its subscriptions as long as Source.
  /// </summary>
  public class DragSource
  {
    public FrameworkElement Source { get; private set; }
    public IDropObjectProvider Provider { get; private set; }
    public DragDropEffects Effects { get; set; }
    public bool CaptureMouse { get; set; }
    /// <summary>
    /// When set, a drag that leaves this element is cancelled.
    /// </summary>
    public FrameworkElement DragScope { get; set; }

    private bool isMouseDown;
    private bool leftScope;
    private Point startPoint;
    private FrameworkElement originalElement;

    public DragSource(FrameworkElement source, IDropObjectProvider provider)
    {
      Source = source;
      Provider = provider;
      Effects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
      CaptureMouse = true;

      Source.PreviewMouseLeftButtonDown += Source_PreviewMouseLeftButtonDown;
      Source.PreviewMouseMove += Source_PreviewMouseMove;
      Source.PreviewMouseLeftButtonUp += Source_PreviewMouseLeftButtonUp;
      Source.QueryContinueDrag += Source_QueryContinueDrag;
    }

    private void Source_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Not handled, so clicks and selection still reach the element.
      isMouseDown = true;
      startPoint = e.GetPosition(Source);
      originalElement = e.OriginalSource as FrameworkElement;
      if (CaptureMouse)
        Source.CaptureMouse();
    }

    private void Source_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      isMouseDown = false;
      if (CaptureMouse && Source.IsMouseCaptured)
        Source.ReleaseMouseCapture();
    }

    private void Source_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      if (!isMouseDown || e.LeftButton != MouseButtonState.Pressed)
        return;

      Point position = e.GetPosition(Source);
      if (Math.Abs(position.X - startPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
          Math.Abs(position.Y - startPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
        return;

      isMouseDown = false;
      StartDrag();
    }

    private void StartDrag()
    {
      try
      {
        DropObject obj = Provider.GetDropObject(this, Source, originalElement);
        if (obj == null)
          return;

        leftScope = false;
        if (DragScope != null)
          DragScope.PreviewDragLeave += DragScope_PreviewDragLeave;

        DragDrop.DoDragDrop(Source, new DataObject(typeof(DropObject), obj), Effects);
      }
      finally
      {
        if (DragScope != null)
          DragScope.PreviewDragLeave -= DragScope_PreviewDragLeave;
        if (Source.IsMouseCaptured)
          Source.ReleaseMouseCapture();
      }
    }

    private void DragScope_PreviewDragLeave(object sender, DragEventArgs e)
    {
      // DragLeave also comes when moving between children, so only a position outside the scope
      // counts.
      Point p = e.GetPosition(DragScope);
      if (p.X < 0 || p.Y < 0 || p.X > DragScope.ActualWidth || p.Y > DragScope.ActualHeight)
        leftScope = true;
    }

    private void Source_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
    {
      if (leftScope)
      {
        e.Action = DragAction.Cancel;
        e.Handled = true;
      }
    }
  }
}
