/*
 * Wizard page that checks turn direction on a facade grid. The caller sets the grid and the method
 * and reports each pass through IterationStarted and IterationDone. The user answers with
 * AllUpClicked or SomeDownClicked and moves on with NextClicked, while blocked and error states
 * come in through the Set methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void TurnDirectionAction(ITurnDirectionView sender);

    public interface ITurnDirectionView : IView, INotifyPropertyChanged
    {
        String Header { get; }
        /// <summary>
        /// ShowTurnDirQ and ShowTurnDirSet are two separate display flags that the caller sets.
        /// </summary>
        Boolean ShowTurnDirQ { get; set; }
        Boolean ShowTurnDirSet { get; set; }
        FindActuatorMethod Method { get; set; }

        String FacadeName { get; set; }
        /// <summary>
        /// Same layout as the find-motors page: a list of rows, each a list of UIOpening items.
        /// </summary>
        List<List<AnimeoGUIControls.UIOpening>> Facade { get; set; }

        event TurnDirectionAction NextClicked;
        event TurnDirectionAction AllUpClicked;
        event TurnDirectionAction SomeDownClicked;

        void IterationStarted();
        void IterationDone();

        void ShowDone();
        void ShowRestart();

        bool ShowNoActuatorsSelectedWarning();

        void SetActuatorsBlocked(List<String> blockingFunctions, int actuatorsBlocked);
        void UnsetActuatorsBlocked();
        void SetActuatorsError(IEnumerable<ActuatorStatus> errors, int actuatorsWithError);
    }

}
