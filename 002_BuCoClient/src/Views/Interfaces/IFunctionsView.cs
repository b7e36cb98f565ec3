/*
 * Contract for the functions window, listing security zones as Group objects with one selected,
 * shown modeless or modal.
 */
using System.Collections.Generic;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    public interface IFunctionsView : IView {
        IEnumerable<Group> SecurityZones { get; set; }
        Group SelectedSecurityZone { get; set; }

        void Show(IView owner);
        void ShowDialog(IView owner);
    }
}
