/*
 * Gives a model object a read-only ID and Name, plus a renaming flag and check.
 */
using System.Windows;

namespace ZalnoTo.DomainModel
{
    public interface IModelObject
    {
        string ID { get; }
        string Name { get; }
        bool IsRenaming { get; set; }
        bool CanRename(string newName);
    }
}
