/*
 * Headered view that receives a controller, a BuCo and a drop handler through settable properties
 * and raises no events of its own.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.EventHandlers;

namespace BuCoClient.Views.Interfaces
{
    public interface IZonesListView : IHeaderedView
    {
        IBuCoController Controller { get; set; }
        BuCo BuCo { get; set; }
        ModelObjectDropHandler DropHandler { get; set; }
    }
}
