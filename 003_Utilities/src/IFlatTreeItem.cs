/*
 * Item contract with string ID and Parent, a read-only Ordinal, and change notification.
 */
using System.ComponentModel;

namespace Utilities
{
    public interface IFlatTreeItem : INotifyPropertyChanged
    {
        string ID { get; set; }
        string Parent { get; set; }

        int Ordinal { get; }
    }
    
}
