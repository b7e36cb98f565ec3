/*
 * Contract for the floor plan view. It holds the configuration, the floor plan manager, the
 * controller and the current plan, and IsDownloading marks a download in progress.
 */
using System.Windows;
using BuCoClient.EventHandlers;
using BuCoClient.ViewModel;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Sydera.Milania.FloorPlans;

namespace BuCoClient.Views.Interfaces {
    public interface IFloorPlanView : IHeaderedView, IView {

        Configuration Configuration {get;set;}
        FloorPlanManager FloorPlanManager {get;set;}
        IBuCoController Controller {get;set;}
        RemoteAssociationDelegate RemoteAssociation {get;set;}
        FloorPlan CurrentFloorPlan {get;set;}
        bool IsDownloading {get;set;}
    }
}
