/*
 * Contract for managing generic and suntrack positions. It has collections, a current item and
 * bool-returning delete callbacks for both kinds, plus add dialogs that return the created
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.ViewModel;
using Utilities;

namespace BuCoClient.Views.Interfaces {
    public interface IPositionGenericCreateView : IView {
        GenericPosition Position {get;set;}
        SuntrackPosition SuntrackPosition { get; set; }
        ICollection<GenericPosition> Positions { get; set; }
        ICollection<SuntrackPosition> SuntrackPositions { get; set; }
        /// <summary>
        /// Callback that the view runs when the location is clicked.
        /// </summary>
        Action LocationClicked {get;set;}

        Func<GenericPosition, bool> PositionDelete { get; set; }
        Func<SuntrackPosition, bool> SunTrackPositionDelete { get; set; }
        void Show(IView owner);
        /// <summary>
        /// Returns a nullable bool, like the WPF Window.ShowDialog result.
        /// </summary>
        bool? ShowDialog(IView owner);
        /// <summary>
        /// Returns the chosen SuntrackPosition, not a dialog result.
        /// </summary>
        SuntrackPosition ShowSuntrackDialog(IView owner);
        GenericPosition ShowAddDialog(IView owner);
        SuntrackPosition ShowAddSuntrackDialog(IView owner);
        /// <summary>
        /// Receives the functions that use the position so the prompt can list them.
        /// </summary>
        bool AskDeletePosition(IEnumerable<Function> affectedFunctions);
        event EventHandler Closed;
    }
}
