/*
 * Routed event arguments for ZoneContainer.ZoneSelectedEvent that carry the modifier keys held
 * when a zone was selected.
 */
using ZalnoTo.DomainModel;
using System.Windows;
using System.Windows.Input;

namespace AnimeoGUIControls
{
    public class ZoneSelectedEventArgs : RoutedEventArgs
    {
        public ModifierKeys Key { get; set; }
        public ZoneSelectedEventArgs(object source, ModifierKeys key)
            : base(ZoneContainer.ZoneSelectedEvent, source)
        {
            this.Key = key;
        }
    }
}
