/*
 * View that works on a handed-in Configuration; IsUseUnassignedVisible controls the visibility of
 * one option.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{

    public interface IMotorsMetadataView : IView
    {
        Configuration Configuration { get; set; }
        bool IsUseUnassignedVisible { get; set; }
    }
}
