/*
 * Declares the rename routed command, owned by EditableLabel, which binds it to F2.
 */
using System.Windows.Input;

namespace AnimeoGUIControls
{
    public static class Commands
    {
        public static RoutedCommand CmdRename = new RoutedCommand("CmdRename", typeof(EditableLabel));
    }
}
