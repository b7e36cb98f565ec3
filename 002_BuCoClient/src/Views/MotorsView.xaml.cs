/*
 * Runs a tool window that lists actuators and works on them. It sends manual up, down, stop and
 * wink commands through the controller, flips a motor's turn direction, and raises ReplaceMotor
 * and DeleteMotor for a subscriber to handle. The window is its own DataContext, so XAML bindings
 * read Motors, SelectedMotor, Controller and the derived flags directly. Controller must be
 * assigned before manual commands do anything. The window must be shown through Show(IView) or
 * ShowDialog(IView) so that Owner is set, because closing and activation both use Owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using System.Windows;
using ZalnoTo;
using ZalnoTo.DomainModel;
using System.Windows.Controls;
using AnimeoGUIControls;
using System.Windows.Input;
using System.Diagnostics.Contracts;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for MotorsView.xaml
    /// </summary>
    public partial class MotorsView : ToolWindowBase, IMotorsView, ISelection
    {
        #region Fields
        private bool showGroupBasedProperties;
        private IEnumerable<Actuator> motors;
        private Actuator selectedMotor;
        private IBuCoController controller;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Computed on every read rather than stored. A null controller, a lost or local
        /// connection, read-only mode or any user level other than Sydera each make it false.
        /// </summary>
        public bool IsOnlineAndConfigurableForSydera
        {
            get
            {
                return Controller != null
                    && Controller.Connected
                    && !Controller.Local
                    && !IsReadOnly
                    && (UserLevel == ZalnoTo.UserLevel.Sydera);
            }
        }

        /// <summary>
        /// Raises the change notice on every assignment, even when the value is unchanged.
        /// </summary>
        public bool ShowGroupBasedProperties
        {
            get { return showGroupBasedProperties; }
            set
            {
                showGroupBasedProperties = value;
                Changed("ShowGroupBasedProperties");
            }
        }
 
        /// <summary>
        /// The change notice for IsOnlineAndConfigurableForSydera is raised here because that
        /// property depends on UserLevel but keeps no state of its own.
        /// </summary>
        public override UserLevel UserLevel
        {
            get
            {
                return base.UserLevel;
            }
            set
            {
                base.UserLevel = value;
                Changed("IsOnlineAndConfigurableForSydera");
            }
        }

        /// <summary>
        /// Notifies IsOnlineAndConfigurableForSydera because bindings on that derived flag would
        /// otherwise go stale when the mode changes.
        /// </summary>
        public override ApplicationMode ApplicationMode
        {
            get
            {
                return base.ApplicationMode;
            }
            set
            {
                base.ApplicationMode = value;
                Changed("IsOnlineAndConfigurableForSydera");
            }
        }
        #endregion Properties

        #region Constructor
        public MotorsView()
        {
            InitializeComponent();

            // Binding to itself lets the XAML resolve paths such as Motors and SelectedMotor
            // against this window instead of a separate view model.
            DataContext = this;
        }
        #endregion Constructor
        #region EventHandlers
        private void btnCloseView_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Cancels the close and hides the window instead, so the same instance keeps its state and
        /// can be shown again. The owner is activated first so focus returns to it. A null Owner
        /// would throw here.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            this.Owner.Activate();
            Hide();
            e.Cancel = true;
        }

        private void btnAddMotor_Click(object sender, RoutedEventArgs e)
        {
            // Adding a motor is not done in this window; it goes through the main presenter's
            // project editing.
            App.MainPresenter.EditProject();
        }

        private void btnReplaceMotor_Click(object sender, RoutedEventArgs e)
        {
            // Raised only when a subscriber exists, with the view as sender, so the subscriber can
            // call back into ConfirmDelete or read the selection.
            if (ReplaceMotor != null)
            {
                ReplaceMotor(this, e);
            }
        }

        private void btnDeleteMotor_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteMotor != null)
            {
                DeleteMotor(this, e);
            }
        }
 
        /// <summary>
        /// Reads the list's current selected item rather than the SelectedMotor property. It sends
        /// a manual Block with PositionDown and PositionSecure, and does nothing if nothing is
        /// selected or no controller is assigned.
        /// </summary>
        private void MotorDown(object sender, ExecutedRoutedEventArgs e)
        {
            Actuator actuator;
            actuator = this.MotorsList.SelectedItem as Actuator;
            if (actuator != null && Controller != null)
            {
                Controller.Block(actuator, ClientBlockType.ManualCommand, Actuator.PositionDown, Actuator.PositionSecure);
            }
        }

        private void MotorStop(object sender, ExecutedRoutedEventArgs e)
        {
            Actuator actuator;
            actuator = this.MotorsList.SelectedItem as Actuator;
            if (actuator != null && Controller != null)
            {
                // Stop passes PositionStop for both position arguments, unlike up and down, which
                // pair their target with PositionSecure.
                Controller.Block(actuator, ClientBlockType.ManualCommand, Actuator.PositionStop, Actuator.PositionStop);
            }
        }

        /// <summary>
        /// Opens the settings dialog modally, owned by this window, so it blocks input here until
        /// it is closed.
        /// </summary>
        private void btnMotorSettings_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new MotorsSettingsView();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps the bound manual commands disabled while the list has no selection.
            e.CanExecute = this.MotorsList.SelectedItem != null;
        }

        private void MotorUp(object sender, ExecutedRoutedEventArgs e)
        {
            Actuator actuator;
            actuator = this.MotorsList.SelectedItem as Actuator;
            if (actuator != null && Controller != null)
            {
                Controller.Block(actuator, ClientBlockType.ManualCommand, Actuator.PositionUp, Actuator.PositionSecure);
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            // Records this window as the focused element in the owner's focus scope before the
            // base handling runs.
            System.Windows.Input.FocusManager.SetFocusedElement(Owner, this);
            base.OnActivated(e);
        }

        private void MotorsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Input.FocusManager.SetFocusedElement(Owner, this);
            // IsChecked is a nullable bool, so comparing with true treats the indeterminate state
            // as unchecked. Wink is executed with this window as target, so it reaches the
            // ManualCommandBinding added when Controller was set.
            if (chkWinkOnSelected.IsChecked == true)
            {
                ManualControlCommand.Wink.Execute(null, this);
            }
        }

        private void turnDirection_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMotor != null)
            {
                if (MessageBox.Show(Properties.Resources.strConfirmChangeTurnDirection,
                    Properties.Resources.strTurnDirectionTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // The local TurnDirection is inverted only when SetTurnDirection reports
                        // success. On failure the model keeps its old value and the motor's name
                        // appears in the error message.
                        if (!SelectedMotor.SetTurnDirection(!SelectedMotor.TurnDirection, Controller))
                        {
                            MessageBox.Show(
                                string.Format(Properties.Resources.strFailedChangeTurndirection, SelectedMotor.Name));
                        }
                        else
                            SelectedMotor.TurnDirection = !SelectedMotor.TurnDirection;
                    }
                }
            // Marked handled even when nothing is selected or the user answers No.
            e.Handled = true;
        }
        #endregion EventHandlers

        #region Properties
        public IEnumerable<Actuator> Motors
        {
            get
            {
                return motors;
            }
            set
            {
                motors = value;
                Changed("Motors");
            }
        }

        public Actuator SelectedMotor
        {
            get
            {
                return selectedMotor;
            }
            set
            {
                selectedMotor = value;
                Changed("SelectedMotor");
            }
        }

        public IBuCoController Controller
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
                // Every assignment adds another Wink binding, built with the controller just
                // stored.
                CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, Controller, this));
                Changed("Controller");
            }
        }
        #endregion Properties

        #region Events
        public event EventHandler ReplaceMotor;
        public event EventHandler DeleteMotor;
        #endregion Events

        #region Methods
        public void Show(IView owner)
        {
            // The owner must be a Window, or the cast throws before anything is shown.
            Owner = (Window)owner;
            Show();
        }

        public void ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            ShowDialog();
        }

        public bool ConfirmDelete(Actuator act)
        {
            // No is the default button, so pressing Enter declines. Only an explicit Yes returns
            // true.
            return MessageBox.Show(this, string.Format(Properties.Resources.strConfirmDeleteMotor, act.Name),
                Properties.Resources.strDeleteMotorTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// We may only select one actuator for the winking functionality
        /// </summary>
        public IEnumerable<IModelObject> SelectedItems
        {
            // Always returns a one-element array. With no selection that element is null rather
            // than the array being empty.
            get { return new IModelObject[] { (IModelObject)this.MotorsList.SelectedItem }; }
        }
        #endregion Methods
    }
}
