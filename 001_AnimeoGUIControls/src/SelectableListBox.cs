using System.Collections;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// ListBox whose selection can be replaced from outside (ListBox.SetSelectedItems is protected).
    /// </summary>
    public class SelectableListBox : ListBox
    {
        public new bool SetSelectedItems(IEnumerable selectedItems)
        {
            return base.SetSelectedItems(selectedItems);
        }
    }
}
