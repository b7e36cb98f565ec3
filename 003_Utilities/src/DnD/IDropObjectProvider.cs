/*
 * Builds the DropObject for a drag from a given source and element.
 */
using System.Windows;

namespace Utilities.DnD
{
    public interface IDropObjectProvider
    {
        DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement);
    }
}
