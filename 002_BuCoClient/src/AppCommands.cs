/*
 * Declares the application's routed commands as shared static instances, so menus, buttons and key
 * gestures can all refer to one object per action. A RoutedCommand has no logic of its own.
 * Executing it routes an event through the element tree from the target, and the element holding a
 * CommandBinding for it decides CanExecute and runs the handler. The name and owner type given to
 * each constructor only identify the command. The view commands are registered under MainView and
 * the rest under AppCommands.
 */
using System.Windows.Input;

namespace BuCoClient
{
    /// <summary>
    /// Contains all application commands
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        /// Commands built without an InputGestureCollection run only from controls or bindings that
        /// reference them directly.
        /// </summary>
        public static RoutedCommand CmdRemotesView = new RoutedCommand("CmdRemotesView",
                                                              typeof (MainView));
        public static RoutedCommand CmdMotorsView = new RoutedCommand("CmdMotorsView",
                                                              typeof(MainView));
        public static RoutedCommand CmdSensorsView = new RoutedCommand("CmdSensorsView",
                                                               typeof(MainView));
        public static RoutedCommand CmdFunctionsView = new RoutedCommand("CmdFunctionsView",
                                                             typeof(MainView));
        public static RoutedCommand CmdLogsView = new RoutedCommand("CmdLogsView",
                                                             typeof(MainView));
        public static RoutedCommand CmdUploadConfiguration = new RoutedCommand("CmdUploadConfiguration",
                                                                       typeof(MainView));
        public static RoutedCommand CmdRevertRunningConfig = new RoutedCommand("CmdRevertRunningConfig",
                                                                       typeof(MainView));
        public static RoutedCommand CmdCoordinatesView = new RoutedCommand("CmdCoordinatesView",
                                                                       typeof(MainView));
        public static RoutedCommand CmdLayoutMode = new RoutedCommand("CmdLayoutMode",
                                                                       typeof(AppCommands));
        public static RoutedCommand CmdBindingMode = new RoutedCommand("CmdBindingMode",
                                                                       typeof(AppCommands));
        public static RoutedCommand CmdRecoverConfiguration = new RoutedCommand("CmdRecoverConfiguration",
                                                                       typeof(AppCommands));
        public static RoutedCommand CmdNewConfiguration = new RoutedCommand("CmdNewConfiguration",
                                                                       typeof(AppCommands));
        /// <summary>
        /// Ctrl+H is attached as this command's own input gesture. Pressing it raises the command
        /// wherever a binding for it is reached, with no separate KeyBinding in XAML.
        /// </summary>
        public static RoutedCommand CmdWelcomeCenter = new RoutedCommand("CmdWelcomeCenter",
                                                                       typeof(AppCommands),
                                                                       new InputGestureCollection()
                                                                       {
                                                                           new KeyGesture( Key.H, ModifierKeys.Control)
                                                                       });
        /// <summary>
        /// The three modifier flags are combined with a bitwise or. The gesture matches only when
        /// Ctrl, Alt and Shift are all held with F8.
        /// </summary>
        public static RoutedCommand CmdEnableDebug = new RoutedCommand("CmdEnableDebug",
                                                                       typeof(AppCommands),
                                                                       new InputGestureCollection()
                                                                       {
                                                                           new KeyGesture(Key.F8, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift)
                                                                       });
        public static RoutedCommand CmdHardwareView = new RoutedCommand("CmdNewConfiguration",
                                                                 typeof(AppCommands));
        public static RoutedCommand CmdKeyTransfer = new RoutedCommand("CmdKeyTransfer",
                                                                        typeof(AppCommands));
        
        
    }
}
