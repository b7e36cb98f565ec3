/*
 * Drives a WPF wizard page that shows a facade as a grid of openings, lets the user toggle
 * openings by clicking or sweeping with the mouse, and reflects the progress of a motor-finding
 * run. An outside controller moves the page through its states by calling the
 * IFindMotorsStateMinView methods (Show, ShowStart, ShowTestsStart, ShowDone, ShowReStart, the
 * Iteration calls and the error setters), and hears back through NextClicked and RestartClicked.
 * Private flags such as firstRun, movingMotors, completed, blocked, error, ipioLost and
 * secureMotors feed computed properties bound from XAML. Each flag setter raises PropertyChanged
 * for itself and for the derived properties that read it. Calls from other threads should go
 * through Dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page
    /// </summary>
    public partial class FindMotorsStateMinView : UserControl, IFindMotorsStateMinView
    {
        /// <summary>
        /// Localized text source taken from application resources; the indexer returns an entry
        /// whose Text is shown for a given key.
        /// </summary>
        private TextCatalog Catalog;
        private bool testStarted;
        private bool firstRun;
        private bool movingMotors;
        private bool completed;
        private bool blocked;
        private bool error;
        private bool ipioLost;
        /// <summary>
        /// One count shared by the blocked and error messages; whichever of SetActuatorsBlocked,
        /// UnsetActuatorsBlocked or SetActuatorsError ran last decides the number ErrorMessage
        /// shows.
        /// </summary>
        private int numErrorActuators;
        private List<string> errors;
        private List<string> blocks;

        private FindActuatorMethod method;
        private string facadeName;
        /// <summary>
        /// Rows of openings as passed to the Facade setter; the cells shown in FacadeCtrl are
        /// rebuilt from it each time it is set.
        /// </summary>
        private List<List<UIOpening>> facade;

        private bool secureMotors;

        public bool TestStarted
        {
            get { return testStarted; }
            set { testStarted = value; Changed("TestStarted"); Changed("InfoText"); }
        }
        public bool FirstRun 
        { 
            get { return firstRun; }
            // Raises the derived properties that read FirstRun so bindings such as
            // PlayButtonVisible and NextEnabled refresh together.
            set { firstRun = value; Changed("FirstRun"); Changed("NextEnabled"); Changed("CanSelectMotors"); Changed("InfoText"); Changed("PlayButtonVisible"); Changed("CanRestart"); Changed("CanSecure"); }
        }
        private bool MovingMotors 
        {
            get { return movingMotors; }
            set { movingMotors = value; Changed("MovingMotors"); Changed("NextEnabled"); Changed("CanSecure"); Changed("CanRestart"); }
        }
        private bool Completed
        {
            get { return completed; }
            set { completed = value; Changed("Completed"); Changed("CanSelectMotors"); Changed("NextEnabled"); Changed("CanSecure"); Changed("InfoText"); }
        }
        public bool CanSelectMotors
        {
            // Selection is allowed only in the running, error-free state. For example, after
            // Show(true) Completed is true, so this returns false.
            get { return !SecureMotors && !Completed && !FirstRun && !Blocked && !Error; }
        }
        public string NextButtonText
        {
            get { return FirstRun ? Catalog["StartButton"].Text : Catalog["NextButton"].Text; }
        }
        public bool NextEnabled
        {
            // Like CanSelectMotors, but it is also false while motors move between
            // IterationStarted and IterationMoving.
            get { return !MovingMotors && !SecureMotors && !Completed && !FirstRun && !Blocked && !Error; } 
        }
        public bool CanSecure
        {
            // Ignores Blocked and Error, so securing stays possible while an error panel is shown.
            get { return !MovingMotors && !Completed && !FirstRun; }
        }
        public bool CanRestart
        {
            get { return !MovingMotors && !SecureMotors && !FirstRun && !Blocked && !Error; }
        }
        public Visibility PlayButtonVisible
        {
            get { return FirstRun ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility FindErrorVisible
        {
            get { return Blocked || Error || IpioLost ? Visibility.Visible : Visibility.Collapsed; }
        }
        public string InfoText
        {
            get 
            {
                // Checks run in priority order: Completed, then SecureMotors, then TestStarted,
                // then FirstRun. If Completed and SecureMotors are both true, the done text wins.
                if (Completed)
                    return Catalog["InfoDoneText"].Text;
                if (SecureMotors)
                    return Catalog["InfoSecureText"].Text;
                if (TestStarted)
                    return Catalog["InfoCheckText"].Text;
                else if (FirstRun)
                    return Catalog["InfoFirstText"].Text;
                else
                    return Catalog["InfoNextText"].Text;
            }
        }

        private bool Blocked
        {
            get { return blocked; }
            set 
            { 
                // The equality guard raises notifications only on a real change;
                // SetActuatorsBlocked also relies on Blocked being false to detect the first
                // report.
                if (blocked != value)
                {
                    blocked = value;
                    Changed("Blocked");
                    Changed("NextEnabled");
                    Changed("CanSelectMotors");
                    Changed("CanRestart");
                    Changed("FindErrorVisible");
                    Changed("ErrorMessage");
                    Changed("TurnDirQVisible");
                    Changed("ErrorBlocks");
                }
            }
        }
        private bool Error
        {
            get { return error; }
            set
            {
                if (error != value)
                {
                    error = value;
                    Changed("Error");
                    Changed("NextEnabled");
                    Changed("CanSelectMotors");
                    Changed("CanRestart");
                    Changed("FindErrorVisible");
                    Changed("ErrorMessage");
                    Changed("TurnDirQVisible");
                    Changed("ErrorBlocks");
                }
            }
        }
        public bool IpioLost
        {
            get { return ipioLost; }
            set 
            { 
                if (ipioLost != value)
                {
                    ipioLost = value;
                    Changed("IpioLost"); 
                    Changed("NextEnabled");
                    Changed("CanSelectMotors");
                    Changed("CanRestart");
                    Changed("FindErrorVisible");
                    Changed("ErrorMessage");
                    Changed("TurnDirQVisible");
                    Changed("ErrorBlocks");
                }
            }
        }

        public IEnumerable<string> Errors
        {
            get { return errors; }
            set
            {
                // ToList materializes the sequence at assignment time, so a lazy query such as the
                // one in SetIpioError is evaluated once here. A null value stays null.
                errors = value != null ? value.ToList() : null;
                Changed("Errors");
                Changed("ErrorBlocks");
            }
        }
        public IEnumerable<string> Blocks 
        {
            get { return blocks; }
            private set
            {
                blocks = value != null ? value.ToList() : null;
                Changed("Blocks");
                Changed("ErrorBlocks");
            }
        }
        /// <summary>
        /// Shows Errors while Error or IpioLost is set, otherwise Blocks.
        /// </summary>
        public IEnumerable<string> ErrorBlocks
        {
            get { return Error || IpioLost ? Errors : Blocks; }
        }
        public string ErrorMessage
        {
            get 
            {
                // Priority is IpioLost, then Error, then Blocked. The blocked and error texts are
                // formatted with numErrorActuators; with no condition set, the result is an empty
                // string.
                if (IpioLost)
                    return string.Format(Properties.Resources.strLostSubCoConnection, new Object[0]);
                else if (Error)
                    return string.Format(Properties.Resources.strErrorsOnActuators, new Object[] { numErrorActuators });
                else if (Blocked)
                    return string.Format(Properties.Resources.strSecurityFunctionsBlockingActuators, new Object[] { numErrorActuators });
                else
                    return "";
            }
        }


        public FindMotorsStateMinView()
        {
            // The cast throws if the resource is missing or of another type. FirstRun is set
            // before any binding exists, so the page starts in the first-run state.
            Catalog = (TextCatalog)App.Current.Resources["FindMotorsStateMinCatalog"];
            FirstRun = true;

            InitializeComponent();

            // LayoutRoot exists only after InitializeComponent, so its DataContext can be assigned
            // only here.
            LayoutRoot.DataContext = this;
            // NextButtonText is notified only from this handler, so the button label refreshes
            // when the catalog reports an update.
            Catalog.CatalogUpdated += CatalogUpdated;

            this.TestStarted = false;
        }
        /// <summary>
        /// Wraps each opening in a Cell and keeps the row shape, so FacadeCtrl gets one cell row
        /// per facade row. A null facade throws in the foreach.
        /// </summary>
        private void RebuildFacade(List<List<UIOpening>> facade)
        {
            List<List<Cell>> facadeCells = new List<List<Cell>>();
            foreach (var rowOpenings in facade)
            {
                List<Cell> cellRow = new List<Cell>();
                foreach (var opening in rowOpenings)
                {
                    Cell c = new Cell(10, opening);
                    cellRow.Add(c);
                }
                facadeCells.Add(cellRow);
            }
            this.FacadeCtrl.Rows = facadeCells;
        }
        /// <summary>
        /// An opening is marked determined exactly when its underlying opening has an actuator
        /// assigned. Facade must already be set, or the loop throws.
        /// </summary>
        private void ResetDetermined()
        {
            foreach (var rowOpenings in Facade)
            {
                foreach (var opening in rowOpenings)
                {
                    opening.Determined = opening.Opening.Actuator != null;
                }
            }
        }
        /// <summary>
        /// Prints a snapshot of FacadeCtrl, scaled uniformly into the landscape printable area with
        /// a 20-unit margin.
        /// </summary>
        private void CommandPrint(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDialog dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
            if (dialog.ShowDialog() == true)
            {
                Border printBorder = new Border();
                System.Windows.Shapes.Rectangle printRectangle = new System.Windows.Shapes.Rectangle();
                printBorder.Child = printRectangle;
                VisualBrush printBrush = new VisualBrush(FacadeCtrl);
                printBrush.Stretch = Stretch.Uniform;
                printRectangle.Fill = printBrush;
                printRectangle.Margin = new Thickness(20);
                Size printSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                printBorder.Height = printSize.Height;
                printBorder.Width = printSize.Width;
                // The border is never placed in the visual tree, so Measure, Arrange and
                // UpdateLayout are what give it a size before PrintVisual renders it.
                printBorder.Measure(printSize);
                printBorder.Arrange(new Rect(printSize));
                printBorder.UpdateLayout();
                dialog.PrintVisual(printBorder, Properties.Resources.strPrintStateMinTitle);
            }
        }
        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Raises NextClicked first, then leaves the first-run state.
            NextButton_Click(sender, e);
            FirstRun = false;
            Completed = false;
            FacadeCtrl.Opacity = 100;
        }
        private void RestartButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing.
            if (RestartClicked != null)
                RestartClicked(this);
        }
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (NextClicked != null)
                NextClicked(this);
        }
        private void Cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;

            UIOpening uiOpening = element.DataContext as UIOpening;
            if (uiOpening == null)
                return;

            // A click toggles the selection; the same flag is toggled in Cell_MouseEnter while the
            // button is held down.
            uiOpening.Selected = !uiOpening.Selected;
        }
        private void Cell_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;

            UIOpening uiOpening = element.DataContext as UIOpening;
            if (uiOpening == null)
                return;

            uiOpening.Hovering = false;
        }
        private void Cell_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;

            UIOpening uiOpening = element.DataContext as UIOpening;
            if (uiOpening == null)
                return;

            uiOpening.Hovering = true;

            // Sweeping with the left button held toggles each cell as it is entered. Entering a
            // cell twice during one sweep toggles it back.
            if (e.LeftButton == MouseButtonState.Pressed)
                uiOpening.Selected = !uiOpening.Selected;
        }
        private void Cell_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Cancels any drag started from a cell so the press-and-sweep selection is never
            // turned into drag-and-drop.
            e.Action = DragAction.Cancel;
        }

        private void CatalogUpdated(TextCatalog catalog)
        {
            Changed("NextButtonText");
        }

        private void FacadeCtrl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // MinItemSize reads FacadeCtrl.MinCellSize, so it is re-announced whenever the control
            // resizes.
            Changed("MinItemSize");
        }

        #region IFindMotorsStateMinView implementation
        public string Header
        {
            // Outside gives the outside header; any other method gives the inside header.
            get { return Method == FindActuatorMethod.Outside ? Catalog["HeaderOutside"].Text : Catalog["HeaderInside"].Text; }
        }
        public FindActuatorMethod Method
        {
            get { return method; }
            set { method = value; Changed("Method"); }
        }
        public string FacadeName
        {
            // The getter adds fixed English text in front of the stored name; the setter stores
            // only the raw name.
            get { return "Motor positioning made on facade: " + facadeName; }
            set { facadeName = value; Changed("FacadeName"); }
        }
        public List<List<UIOpening>> Facade
        {
            get { return facade; }
            set { facade = value; RebuildFacade(facade); Changed("Facade"); }
        }
        public Size MinItemSize 
        { 
            // Returns Size.Empty while FacadeCtrl does not yet exist.
            get { return FacadeCtrl != null ? FacadeCtrl.MinCellSize : Size.Empty; }
        }
        public bool SecureMotors
        {
            get { return secureMotors; }
            set { secureMotors = value; Changed("SecureMotors"); Changed("CanSelectMotors"); Changed("CanRestart"); Changed("NextEnabled"); Changed("InfoText"); }
        }

        public event FindMotorsStateMinAction NextClicked;
        public event FindMotorsStateMinAction RestartClicked;

        public void IterationStarted()
        {
            // The cursor goes from Wait here, to AppStarting in IterationMoving, to Arrow in
            // IterationDone; MovingMotors is true only between the first two calls.
            Cursor = Cursors.Wait;
            MovingMotors = true;
        }
        public void IterationMoving() 
        {
            MovingMotors = false;
            Cursor = Cursors.AppStarting;
        }
        public void IterationDone()
        {
            Cursor = Cursors.Arrow;
        }
        public void Show(bool facadeDetermined)
        {
            // For example, Show(true) gives Completed true and FirstRun false, while Show(false)
            // gives the first-run state with the play button visible.
            Completed = facadeDetermined;
            FirstRun = !facadeDetermined;
            MovingMotors = false;
        }
        public void ShowStart()
        {
            Completed = false;
            TestStarted = false;
        }
        public void ShowTestsStart()
        {
            TestStarted = true;
        }
        /// <summary>
        /// Returns to the first-run state and recomputes each opening's determined flag from its
        /// actuator assignment.
        /// </summary>
        public void ShowReStart()
        {
            Completed = false;
            TestStarted = false;
            FirstRun = true;
            ResetDetermined();
        }
        public void ShowDone()
        {
            Completed = true;
            TestStarted = false;
            ResetDetermined();
            // The modal box, owned by this page's window, blocks until the user presses OK.
            MessageBox.Show(Window.GetWindow(this), Catalog["DoneMessage"].Text, Catalog["DoneHeader"].Text, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public Boolean ShowNoActuatorsSelectedWarning()
        {
            // Unlike the other prompts, this one has no owner window. It returns true only for
            // Yes.
            return MessageBox.Show(Catalog["NoActuatorsSelectedWarningMessage"].Text, Catalog["NoActuatorsSelectedWarningHeader"].Text, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public Boolean ShowRestartClearWarning()
        {
            return MessageBox.Show(Window.GetWindow(this), Catalog["RestartClearWarningMessage"].Text, Catalog["RestartClearWarningHeader"].Text, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The count is updated on every call, but the list and animation change only on the
        /// transition into the blocked state; later calls while blocked update only the count.
        /// </summary>
        public void SetActuatorsBlocked(List<string> blockingFunctions, int actuatorsBlocked)
        {
            numErrorActuators = actuatorsBlocked;

            if (Blocked == false)
            {
                Storyboard st = (Storyboard)FindResource("ST_SearchAnim");
                if (st != null)
                    st.Begin(this);

                // Blocks is assigned before Blocked turns true, so the notifications raised by
                // Blocked read the new list.
                Blocks = blockingFunctions;
                Blocked = true;
            }
        }
        public void UnsetActuatorsBlocked()
        {
            numErrorActuators = 0;
            Blocked = false;
        }

        /// <summary>
        /// With a count of zero, Error is cleared and the previous Errors list is left in place.
        /// For example, statuses ActuatorError and IPIONoResult with count 2 give two messages, set
        /// Error and make ErrorMessage use 2.
        /// </summary>
        public void SetActuatorsError(IEnumerable<ActuatorStatus> errors, int actuatorsWithError)
        {
            numErrorActuators = actuatorsWithError;
            Boolean set = actuatorsWithError > 0;

            if (set)
            {
                // Uppdatera fasaden med aktuatorfel
                List<String> errorMessages = new List<String>();

                foreach (ActuatorStatus err in errors)
                {
                    // Statuses other than the four listed add no message.
                    switch (err) 
                    {
                        case ActuatorStatus.ActuatorUnknown:
                            errorMessages.Add(Properties.Resources.strUnknownActuatorError);
                            break;
                        case ActuatorStatus.ActuatorError:
                            errorMessages.Add(Properties.Resources.strActuatorError);
                            break;
                        case ActuatorStatus.IPIOUnknown:
                            errorMessages.Add(Properties.Resources.strUnknownSubCoError);
                            break;
                        case ActuatorStatus.IPIONoResult:
                            errorMessages.Add(Properties.Resources.strSubCoConnectionError);
                            break;
                    }
                }

                Storyboard st = (Storyboard)FindResource("ST_SearchAnim");
                if (st != null)
                    st.Begin(this);

                // Errors is assigned before Error turns true for the same reason Blocks precedes
                // Blocked.
                Errors = errorMessages;
                Error = true;
            }
            else
            {
                Error = false;
            }
        }

        public void SetIpioError(IEnumerable<IPIO> errors)
        {
            // IpioLost is true when at least one IPIO is given. Errors is replaced by "Address
            // [Host]" strings on every call, which overwrites any actuator error messages; an
            // empty input leaves an empty list.
            IpioLost = errors.Any();
            Errors = errors.Select(i => String.Format("{0} [{1}]", i.Address, i.Host));
        }
        #endregion

        #region IView implementation
        public bool Visible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else
                    Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs act synchronously in both cases; Invoke blocks the calling thread until the UI
        /// thread has finished it.
        /// </summary>
        public void Dispatch(Action act)
        {
            if (Dispatcher.CheckAccess())
                act(); //the dispatcher thread IS the current thread
            else
                Dispatcher.Invoke(act); //we are not in the dispatcher thread, have it invoke on our behalf
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Without subscribers nothing is raised.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
