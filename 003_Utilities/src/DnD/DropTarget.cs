/*
 * Connects a WPF element's preview drag-over and drop events to delegates supplied by the caller.
 * Each handler reads a DropObject from the drag data and wraps it in a DropEventArgs. That
 * argument carries the element, the original source, the key states, the allowed effects and a
 * position function. The delegate's returned DragDropEffects become the event's effects. Accepts
 * gives the drag-over feedback and Drop performs the drop. Drag-over reports None unless both
 * delegates are set.
 */
using System;
using System.Windows;

namespace Utilities.DnD
{
  public class DropTarget
  {
    public delegate DragDropEffects DropDelegate(DropEventArgs e);

    public FrameworkElement Target { get; private set; }
    public DropDelegate Accepts { get; set; }
    public DropDelegate Drop { get; set; }

    public DropTarget()
    {
      // No events are hooked here, and Target cannot be set later from outside the class.
      Target = null;
    }

    public DropTarget(FrameworkElement target)
    {
      Target = target;
      // Preview events tunnel, so these handlers run before elements inside the target see the
      // drag.
      Target.PreviewDrop += Target_PreviewDrop;
      Target.PreviewDragOver += Target_PreviewDragOver;
    }

    ~DropTarget()
    {
      Drop = null;
      Accepts = null;

      if (Target != null)
      {
        Target.PreviewDrop -= Target_PreviewDrop;
        Target.PreviewDragOver -= Target_PreviewDragOver;
      }
    }

    public void Target_PreviewDrop(object sender, DragEventArgs e)
    {
      // Starting at None covers three cases: no Drop delegate, no DropObject in the data, or a
      // delegate that rejects the drop.
      e.Effects = DragDropEffects.None;

      if (Drop != null)
      {
        var el = sender as FrameworkElement;
        var originalEl = e.OriginalSource as FrameworkElement;
        var obj = e.Data.GetData(typeof(DropObject)) as DropObject;

        if (obj != null)
          e.Effects = Drop(new DropEventArgs(this, el, originalEl, obj, e));
      }

      // A rejected drop stays unhandled, so it keeps routing to other elements.
      e.Handled = e.Effects != DragDropEffects.None;
    }

    public void Target_PreviewDragOver(object sender, DragEventArgs e)
    {
      e.Effects = DragDropEffects.None;

      // Drop is required too, so the cursor never shows acceptance for a drop that could not
      // complete.
      if (Accepts != null && Drop != null)
      {
        var el = sender as FrameworkElement;
        var originalEl = e.OriginalSource as FrameworkElement;
        var obj = e.Data.GetData(typeof(DropObject)) as DropObject;

        if (obj != null)
        {
          var args = new DropEventArgs(this, el, originalEl, obj, e);
          e.Effects = Accepts(args);
          // Handled defaults to true; Accepts may clear it to let the event keep routing.
          e.Handled = args.Handled;
          return;
        }
      }

      // Data that cannot be used is marked handled with None, so the drag shows no-drop and stops
      // here.
      e.Handled = true;
    }
  }

  public class DropEventArgs : EventArgs
  {
    public DropTarget Sender { get; private set; }
    public FrameworkElement SenderElement { get; private set; }
    public FrameworkElement OriginalSenderElement { get; private set; }
    public DropObject Obj { get; private set; }
    public DragDropKeyStates KeyStates { get; private set; }
    public DragDropEffects Effects { get; private set; }
    public bool Handled { get; set; }

    public DropEventArgs(DropTarget sender, FrameworkElement senderElement, FrameworkElement originalSenderElement,
        DropObject obj, DragDropKeyStates keyStates, PositionDelegate positionDelegate)
    {
      Sender = sender;
      SenderElement = senderElement;
      // If the original source is not a FrameworkElement, this falls back to the sender element.
      OriginalSenderElement = originalSenderElement != null ? originalSenderElement : senderElement;
      Obj = obj;
      KeyStates = keyStates;
      GetPosition = positionDelegate;
      Handled = true;
    }

    public DropEventArgs(DropTarget sender, FrameworkElement senderElement, FrameworkElement originalSenderElement,
        DropObject obj, DragEventArgs e)
      : this(sender, senderElement, originalSenderElement, obj, e.KeyStates, e.GetPosition)
    {
      // The delegate-based constructor leaves Effects at None.
      Effects = e.AllowedEffects;
    }

    public delegate Point PositionDelegate(IInputElement relativeTo);
    public PositionDelegate GetPosition;
  }

}
