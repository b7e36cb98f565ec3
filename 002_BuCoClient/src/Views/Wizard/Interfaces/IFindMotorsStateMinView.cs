/*
 * Wizard page that runs motor finding on a facade grid. The caller sets the grid and the method
 * and reports each pass through the Iteration methods, while NextClicked and RestartClicked come
 * back from the user. Blocked, error and IPIO states come in through the Set methods.
 */
using BuCoClient.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void FindMotorsStateMinAction(IFindMotorsStateMinView sender);

    public interface IFindMotorsStateMinView : IView, INotifyPropertyChanged
    {
        String Header { get; }
        FindActuatorMethod Method { get; set; }

        String FacadeName { get; set; }
        /// <summary>
        /// Facade is a list of rows, and each row is a list of UIOpening items.
        /// </summary>
        List<List<AnimeoGUIControls.UIOpening>> Facade { get; set; }

        Boolean SecureMotors { get; set; }

        /// <summary>
        /// MinItemSize has a getter only, so the page supplies the size.
        /// </summary>
        Size MinItemSize { get; }

        event FindMotorsStateMinAction NextClicked;
        event FindMotorsStateMinAction RestartClicked;

        void IterationStarted();
        void IterationMoving();
        void IterationDone();

        /// <summary>
        /// The flag says whether the facade has already been determined.
        /// </summary>
        void Show(Boolean facadeDetermined);

        void ShowStart();
        void ShowTestsStart();
        void ShowReStart();
        void ShowDone();

        /// <summary>
        /// Both warnings return the user's bool answer.
        /// </summary>
        Boolean ShowNoActuatorsSelectedWarning();
        Boolean ShowRestartClearWarning();

        /// <summary>
        /// Takes the names of the blocking functions plus a count; UnsetActuatorsBlocked clears
        /// that state.
        /// </summary>
        void SetActuatorsBlocked(List<String> blockingFunctions, int actuatorsBlocked);
        void UnsetActuatorsBlocked();
        void SetActuatorsError(IEnumerable<ActuatorStatus> errors, int actuatorsWithError);

        void SetIpioError(IEnumerable<IPIO> errors);
    }
}
