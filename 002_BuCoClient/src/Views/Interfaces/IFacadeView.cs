/*
 * Contract for viewing one facade. It exposes the selected openings and zones read-only, with
 * zones given as Group objects. It raises back and configure events, and ShowConfigure sets
 * whether the configure option is offered.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Sydera.Milania.FloorPlans;

namespace BuCoClient.Views.Interfaces {
    public delegate void FacadeViewAction(IFacadeView sender);

    public interface IFacadeView : IView {

        Facade Facade { get; set; }
        bool ShowConfigure { get; set; }
        IEnumerable<Opening> SelectedOpenings { get; }
        IEnumerable<Group> SelectedZones { get; }
        event FacadeViewAction BackClicked;
        event FacadeViewAction ConfigureClicked;

    }
}
