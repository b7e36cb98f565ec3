/*
 * Turns a Slider into a command source: the command runs when a thumb drag completes, with the
 * slider's Value as parameter, and IsEnabled follows the command's CanExecute. OnCommandChanged
 * moves the CanExecuteChanged subscription from the old command to the new one. It then recomputes
 * IsEnabled at once, so the state is right before any change notification arrives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Slider that runs its Command with the chosen Value (a boxed double) when the thumb is
    /// released. It is disabled while the command cannot run.
    /// </summary>
    public class CommandSlider : Slider, ICommandSource
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CommandSlider), new UIPropertyMetadata(null, OnCommandChanged));

        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget",
            typeof(IInputElement), typeof(CommandSlider), new UIPropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// The value the command is run with.
        /// </summary>
        public object CommandParameter
        {
            // Value is read on each call, so the command sees the value of that moment, for
            // example 42.5 after the thumb stops there.
            get { return Value; }
        }

        // Kept in a field: CommandManager holds the handler only weakly.
        EventHandler canExecuteChangedHandler;

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandSlider slider = (CommandSlider)d;
            ICommand oldCommand = e.OldValue as ICommand;
            ICommand newCommand = e.NewValue as ICommand;
            // Removes the delegate stored when this command was set, which is the same instance
            // that was added.
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= slider.canExecuteChangedHandler;
            if (newCommand != null)
            {
                slider.canExecuteChangedHandler = slider.Command_CanExecuteChanged;
                newCommand.CanExecuteChanged += slider.canExecuteChangedHandler;
            }
            slider.UpdateCanExecute();
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        private void UpdateCanExecute()
        {
            // With no command, the slider stays usable as a plain slider.
            if (Command == null)
            {
                IsEnabled = true;
                return;
            }
            RoutedCommand routed = Command as RoutedCommand;
            // A RoutedCommand is checked against CommandTarget, or against the slider itself when
            // none is set; any other ICommand gets only the parameter.
            IsEnabled = routed != null ? routed.CanExecute(CommandParameter, CommandTarget ?? this) : Command.CanExecute(CommandParameter);
        }

        /// <summary>
        /// The command is run from here, at the end of a thumb drag.
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            ICommand command = Command;
            if (command == null)
                return;
            RoutedCommand routed = command as RoutedCommand;
            if (routed != null)
            {
                IInputElement target = CommandTarget ?? this;
                // CanExecute is asked again before executing, since the state may have changed
                // during the drag.
                if (routed.CanExecute(CommandParameter, target))
                    routed.Execute(CommandParameter, target);
            }
            else if (command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
