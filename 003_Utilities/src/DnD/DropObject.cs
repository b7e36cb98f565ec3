namespace Utilities.DnD
{
  /// <summary>
  /// The payload of a drag: the dragged object and the DragSource it came from. It travels in the
  /// DataObject under the DropObject type.
  /// </summary>
  public class DropObject
  {
    public DragSource Source { get; private set; }
    public object Object { get; private set; }

    public DropObject(DragSource source, object obj)
    {
      Source = source;
      Object = obj;
    }
  }
}
