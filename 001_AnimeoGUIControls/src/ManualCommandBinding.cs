/*
 * Routes WPF commands on the selected items to calls on an IBuCoController and picks the action by
 * the routed command's Name. The constructors either attach the built-in
 * DefaultCanExecute/DefaultExecute pair or take handlers from the caller. The variants that take a
 * CheckedDelegate also add ToggleCheck to CanExecute, so a ToggleButton or MenuItem passed as the
 * command parameter shows the delegate's result as its check mark. For Auto and Lock, that check
 * state decides between Block and UnBlock, and a one-shot handler on the controller's monitor
 * refreshes it after the next CommandStatesUpdated.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using System;
using System.Linq;
using System.Windows.Input;

namespace AnimeoGUIControls
{
    public class ManualCommandBinding : CommandBinding
    {

        /// <summary>
        /// Parameter; controller; selection
        /// </summary>
        public delegate bool CheckedDelegate(object parameter, IBuCoController controller, ISelection selection);

        /// <summary>
        /// Public field. When it is null, UpdateToggleCtrl returns false and still sets a
        /// ToggleButton or MenuItem parameter to unchecked.
        /// </summary>
        public CheckedDelegate ShouldBeCheckedDelegate;
        public ISelection Selection { get; set; }
        public IBuCoController Controller { get; set; }


        /// <summary>
        /// Holds the handler added by SubscribeForToggleStatus so that the handler can remove
        /// itself from CommandStatesUpdated after it runs.
        /// </summary>
        BuCoStateMonitorEvent toggleStatusCallback; // for releasing events

        /// <summary>
        /// Chains to the default-handler constructor and then adds ToggleCheck after
        /// DefaultCanExecute, so every CanExecute query also refreshes the parameter control's
        /// check mark.
        /// </summary>
        public ManualCommandBinding(ICommand command, IBuCoController controller, ISelection selection, 
            CheckedDelegate shouldBeChecked)
            : this(command, controller, selection)
        {
            ShouldBeCheckedDelegate = shouldBeChecked;
            CanExecute += ToggleCheck;
        }

        /// <summary>
        /// Controller and Selection are read again at each query or execution, so assigning new
        /// values later changes what the default handlers act on.
        /// </summary>
        public ManualCommandBinding(ICommand command, IBuCoController controller, ISelection selection)
            : base(command)
        {
            this.CanExecute += DefaultCanExecute;
            this.Executed += DefaultExecute;

            this.Controller = controller;
            this.Selection = selection;
        }

        /// <summary>
        /// Uses the caller's handlers with no controller or selection; the default handlers are not
        /// attached on this path.
        /// </summary>
        public ManualCommandBinding(ICommand command, CanExecuteRoutedEventHandler can, ExecutedRoutedEventHandler executed,
            CheckedDelegate shouldBeChecked)
            : this(command, null, null, can, executed)
        {
            ShouldBeCheckedDelegate = shouldBeChecked;
            CanExecute += ToggleCheck;
        }

        public ManualCommandBinding(ICommand command, IBuCoController controller, ISelection selection,
            CanExecuteRoutedEventHandler can, ExecutedRoutedEventHandler executed, CheckedDelegate shouldBeChecked)
            : this(command, controller, selection, can, executed)
        {
            ShouldBeCheckedDelegate = shouldBeChecked;
            CanExecute += ToggleCheck;
        }


        public ManualCommandBinding(ICommand command, IBuCoController controller, ISelection selection,
            CanExecuteRoutedEventHandler can, ExecutedRoutedEventHandler executed)
            : base(command, executed, can)
        {
            Controller = controller;
            Selection = selection;
        }

        public ManualCommandBinding()
        {
            CanExecute += DefaultCanExecute;
            Executed += DefaultExecute;
        }

        /// <summary>
        /// Does nothing unless both Selection and Controller are set. The check state is read
        /// before any Block or UnBlock call, so Auto and Lock toggle from the state shown before
        /// the click.
        /// </summary>
        private void DefaultExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (Selection != null && Controller != null)
            {
                var toggleCtrl = SubscribeForToggleStatus(e);

                var items = Selection.SelectedItems;

                // Completion callback for Auto and Lock: a true result subscribes again, so the
                // check mark is refreshed once the controller reports new command states.
                Action<bool> act = res =>
                {
                    if (res)
                    {
                        SubscribeForToggleStatus(e);
                    }
                };

                var routedCommand = e.Command as RoutedCommand;

                switch (routedCommand.Name)
                {

                    // Up and Down pass their position as the first value and PositionSecure as the
                    // second; My passes PositionStop for both.
                    case "Up":
                        Controller.Block(ClientBlockType.ManualCommand, Actuator.PositionUp, Actuator.PositionSecure, items);
                        break;
                    case "Down":
                        Controller.Block(ClientBlockType.ManualCommand, Actuator.PositionDown, Actuator.PositionSecure, items);
                        break;
                    case "My":
                        Controller.Block(ClientBlockType.ManualCommand, Actuator.PositionStop, Actuator.PositionStop, items);
                        break;
                    case "Wink":
                        // Wink acts only on the first selected item and skips an empty selection.
                        var modelObject = items.FirstOrDefault();

                        if (modelObject == null)
                            break;
                        var manualControl = modelObject as IManualControl;

                        manualControl.Wink(Controller);
                        break;
                    case "GoToPos":
                        // GoToPos and GoToAngle expect a boxed double parameter, which the cast
                        // truncates (42.7 becomes 42); the other value stays PositionStop.
                        Controller.Block(ClientBlockType.ManualCommand, (int)(double)e.Parameter, Actuator.PositionStop, items);
                        break;
                    case "GoToAngle":
                        Controller.Block(ClientBlockType.ManualCommand, Actuator.PositionStop, (int)(double)e.Parameter, items);
                        break;
                    case "Auto":
                        // Auto removes the ManualCommand block when the control was unchecked and
                        // sets one at PositionStop when it was checked. Lock works the other way:
                        // checked removes the SecurityBlock, and unchecked sets it at
                        // PositionSecure.
                        if (!toggleCtrl)
                        {
                            Controller.UnBlock(ClientBlockType.ManualCommand,
                                items, act);
                        }
                        else
                        {
                            Controller.Block(ClientBlockType.ManualCommand, Actuator.PositionStop, Actuator.PositionStop,
                                items, act);
                        }
                        break;
                    case "Lock":
                        if (toggleCtrl)
                        {
                            Controller.UnBlock(ClientBlockType.SecurityBlock, items,
                                 act);
                        }
                        else
                        {
                            Controller.Block(ClientBlockType.SecurityBlock, Actuator.PositionSecure, Actuator.PositionSecure,
                                items, act);
                        }
                        break;
                    case "ResetLocalCtrl":
                        // Ignores the selection and passes null.
                        Controller.ResetLocalToAutomatic(null);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the current check state. Only when ShouldBeCheckedDelegate is set, it also adds
        /// a handler that refreshes the same parameter control on the next CommandStatesUpdated and
        /// then unsubscribes. Without a delegate it returns false and subscribes nothing.
        /// </summary>
        private bool SubscribeForToggleStatus(ExecutedRoutedEventArgs e)
        {
            var toggleCtrl = false;
            if (ShouldBeCheckedDelegate != null)
            {
                toggleCtrl = UpdateToggleCtrl(e.Parameter);


                toggleStatusCallback = (monitor, controller) =>
                {
                    if (ShouldBeCheckedDelegate != null)
                    {
                        UpdateToggleCtrl(e.Parameter);
                    }
                    Controller.Monitor.CommandStatesUpdated -= toggleStatusCallback;
                };

                Controller.Monitor.CommandStatesUpdated += toggleStatusCallback;


            }
            return toggleCtrl;
        }

        /// <summary>
        /// Asks WPF to requery CanExecute for all commands, then detaches itself from the monitor
        /// so it runs once.
        /// </summary>
        private void Monitor_CommandStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            CommandManager.InvalidateRequerySuggested();
            monitor.CommandStatesUpdated -= Monitor_CommandStatesUpdated;
        }

        /// <summary>
        /// Leaves e.CanExecute at its default of false when Selection, its items or Controller is
        /// missing, when any item is not IManualControl, when the controller is Local, or when it
        /// is not Connected.
        /// </summary>
        private void DefaultCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Selection != null && Selection.SelectedItems != null && Controller != null)
            {
                if (Selection.SelectedItems.All(o => o is IManualControl)
                    && !Controller.Local
                    && Controller.Connected)
                {
                    // Movement commands need at least one item, and every item must pass CanMove;
                    // an empty selection passes the All test above but fails here. Any other name,
                    // such as Auto or Lock, is enabled even with nothing selected.
                    switch (((RoutedCommand)e.Command).Name)
                    {
                        case "Up":
                        case "Down":
                        case "My":
                        case "GoToPos":
                        case "GoToAngle":
                        case "Wink":
                            var items = Selection.SelectedItems.OfType<IManualControl>();
                            if (items.Any())
                            {
                                e.CanExecute = items.All(o => o.CanMove(Controller));
                            }
                            else
                            {
                                e.CanExecute = false;
                            }
                            break;
                        default:
                            e.CanExecute = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does not change e.CanExecute; it only refreshes the check mark on each query.
        /// </summary>
        private void ToggleCheck(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ShouldBeCheckedDelegate != null)
            {
                UpdateToggleCtrl(e.Parameter);
            }
        }

        /// <summary>
        /// Updates the ToggleCtrl and returns true if ToggleCtrl is checked 
        /// </summary>
        public bool UpdateToggleCtrl(object parameter)
        {
            // The delegate runs only when the parameter is a WPF Control; otherwise the result is
            // false. Off the UI thread, Dispatcher.Invoke blocks until the UI thread has evaluated
            // it.
            var toggleCtrl = false;
            var c = parameter as System.Windows.Controls.Control;
            if (ShouldBeCheckedDelegate != null && c != null)
            {
                if (c.CheckAccess())
                {
                    toggleCtrl = ShouldBeCheckedDelegate(parameter, Controller, Selection);
                }
                else
                {
                    toggleCtrl = (bool)c.Dispatcher.Invoke(ShouldBeCheckedDelegate, parameter, Controller, Selection);
                }
            }

            // The result goes to a ToggleButton's IsChecked, or else to a MenuItem's IsChecked, on
            // that control's own thread; any other parameter only gets the return value.
            var btn = parameter as System.Windows.Controls.Primitives.ToggleButton;
            if (btn != null)
            {
                if (btn.CheckAccess())
                {
                    btn.IsChecked = toggleCtrl;
                }
                else
                {
                    btn.Dispatcher.Invoke((Action<bool>)((val) => { btn.IsChecked = val; }), toggleCtrl);
                }
            }
            else
            {
                var mnu = parameter as System.Windows.Controls.MenuItem;
                if (mnu != null)
                {
                    if (mnu.CheckAccess())
                    {
                        mnu.IsChecked = toggleCtrl;
                    }
                    else
                    {
                        mnu.Dispatcher.Invoke(() => { mnu.IsChecked = toggleCtrl; });
                    }
                }
            }

            return toggleCtrl;
        }

    }
}
