/*
 * Backs the turn direction page. The caller sets the facade grid and the flags, and this view
 * turns user actions into the NextClicked, AllUpClicked and SomeDownClicked events and marks
 * openings on cell clicks. The caller brackets each motor run with IterationStarted and
 * IterationDone, which flip NotMoving and set or clear the info line. ShowDone and ShowRestart
 * replace that line, and IterationDone clears it. Blocked and error reports are kept as two
 * separate texts that ErrorText joins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: the facade grid, the question whether all shades went up and, when some went down, the
    /// marking of those openings.
    /// </summary>
    public partial class TurnDirectionView : ViewBase, ITurnDirectionView
    {
        private bool showTurnDirQ, showTurnDirSet, moving;
        private FindActuatorMethod method;
        /// <summary>
        /// blockedText and actuatorErrorText are the two parts of ErrorText; a part that is null or
        /// empty is left out.
        /// </summary>
        private string facadeName, infoText, blockedText, actuatorErrorText;
        private List<List<UIOpening>> facade;

        public TurnDirectionView()
        {
            // The DataContext is set on the view itself rather than on a named element, so it can
            // come before InitializeComponent.
            this.DataContext = this;

            InitializeComponent();
        }

        #region Bound by the page only
        public bool NotMoving { get { return !moving; } }

        public string InfoText
        {
            get { return infoText; }
            private set { infoText = value; Changed("InfoText"); }
        }

        public string ErrorText
        {
            // Example: a blocked text with no error text gives the blocked text alone, both texts
            // give two lines, and neither gives an empty string.
            get { return string.Join("\n", new[] { blockedText, actuatorErrorText }.Where(t => !string.IsNullOrEmpty(t))); }
        }
        #endregion

        #region ITurnDirectionView implementation
        public string Header
        {
            get { return "Motors - Turn direction"; }
        }

        public bool ShowTurnDirQ { get { return showTurnDirQ; } set { showTurnDirQ = value; Changed("ShowTurnDirQ"); } }
        public bool ShowTurnDirSet { get { return showTurnDirSet; } set { showTurnDirSet = value; Changed("ShowTurnDirSet"); } }
        public FindActuatorMethod Method { get { return method; } set { method = value; Changed("Method"); } }
        public string FacadeName { get { return facadeName; } set { facadeName = value; Changed("FacadeName"); } }

        /// <summary>
        /// One grid cell per opening, row by row.
        /// </summary>
        public List<List<UIOpening>> Facade
        {
            get { return facade; }
            set
            {
                facade = value;
                // value must not be null. Rows is built once from the lists at set time, with one
                // Cell per opening wrapping the same UIOpening; later changes to those lists don't
                // reach it.
                FacadeCtrl.Rows = facade.Select(row => row.Select(opening => new Cell(10, opening)).ToList()).ToList();
                Changed("Facade");
            }
        }

        public event TurnDirectionAction NextClicked;
        public event TurnDirectionAction AllUpClicked;
        public event TurnDirectionAction SomeDownClicked;

        public void IterationStarted()
        {
            moving = true;
            // NotMoving derives from moving, so it is announced by hand here and in IterationDone.
            Changed("NotMoving");
            InfoText = "The motors are moving...";
        }

        public void IterationDone()
        {
            moving = false;
            Changed("NotMoving");
            // This clears the info line too, so a ShowDone or ShowRestart text set before this
            // call is lost; show those texts afterwards.
            InfoText = null;
        }

        public void ShowDone()
        {
            InfoText = "The turn direction of all motors of this facade is set.";
        }

        public void ShowRestart()
        {
            InfoText = "The turn direction was changed. All motors are driven up again.";
        }

        public bool ShowNoActuatorsSelectedWarning()
        {
            // True only when the user answers Yes.
            return MessageBox.Show("No opening is marked. Do you want to go on anyway?", Header, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void SetActuatorsBlocked(List<string> blockingFunctions, int actuatorsBlocked)
        {
            // Example: blocking functions F1 and F2 with a count of 3 give "3 motors are held by:
            // F1, F2".
            blockedText = string.Format("{0} motors are held by: {1}", actuatorsBlocked, string.Join(", ", blockingFunctions));
            Changed("ErrorText");
        }

        public void UnsetActuatorsBlocked()
        {
            blockedText = null;
            Changed("ErrorText");
        }

        public void SetActuatorsError(IEnumerable<ActuatorStatus> errors, int actuatorsWithError)
        {
            // A count of 0 clears the error part whatever errors holds; each status is written
            // with its ToString. Errors have no separate unset call, so passing 0 is how this part
            // is cleared.
            actuatorErrorText = actuatorsWithError > 0 ? string.Format("{0} motors report an error: {1}", actuatorsWithError, string.Join(", ", errors)) : null;
            Changed("ErrorText");
        }
        #endregion

        private void AllUp_Click(object sender, RoutedEventArgs e)
        {
            // Each button raises its event only when a handler is attached, passing this view.
            if (AllUpClicked != null)
                AllUpClicked(this);
        }

        private void SomeDown_Click(object sender, RoutedEventArgs e)
        {
            if (SomeDownClicked != null)
                SomeDownClicked(this);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (NextClicked != null)
                NextClicked(this);
        }

        /// <summary>
        /// A click toggles the cell, so a second click unmarks it.
        /// </summary>
        private void Cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIOpening uiOpening = ((FrameworkElement)sender).DataContext as UIOpening;
            // Openings without an actuator can't be marked.
            if (uiOpening != null && uiOpening.Opening.Actuator != null)
                uiOpening.Selected = !uiOpening.Selected;
        }

        private void Cell_MouseEnter(object sender, MouseEventArgs e)
        {
            UIOpening uiOpening = ((FrameworkElement)sender).DataContext as UIOpening;
            // Enter and leave set and reset the flag on the same cell's UIOpening, so the flag
            // follows the pointer.
            if (uiOpening != null)
                uiOpening.Hovering = true;
        }

        private void Cell_MouseLeave(object sender, MouseEventArgs e)
        {
            UIOpening uiOpening = ((FrameworkElement)sender).DataContext as UIOpening;
            if (uiOpening != null)
                uiOpening.Hovering = false;
        }
    }
}
