using ZalnoTo;
using ZalnoTo.DomainModel;
using System.Windows.Input;
using System.Linq;

namespace AnimeoGUIControls {
    /// <summary>
    /// Routed commands shared by the manual control views. Only Up through GoToAngle receive
    /// bindings from GetAllBindings.
    /// </summary>
    public class ManualControlCommand {
        #region CommandDefinitions
        /// <summary>
        /// Move actuator up
        /// </summary>
        public static RoutedCommand Up = new RoutedCommand("Up", typeof(ManualControlCommand));
        /// <summary>
        /// Move actuator down
        /// </summary>
        public static RoutedCommand Down = new RoutedCommand("Down", typeof(ManualControlCommand));
        /// <summary>
        /// Move actuator to the my position
        /// </summary>
        public static RoutedCommand My = new RoutedCommand("My", typeof(ManualControlCommand));

        /// <summary>
        /// Actuator are locked; no Mode is changeble; first call lock; second call unlocks
        /// </summary>
        public static RoutedCommand Lock = new RoutedCommand("Lock", typeof(ManualControlCommand));

        /// <summary>
        /// Actuator are in auto mode; call locks/unlock mode;
        /// </summary>
        public static RoutedCommand Auto = new RoutedCommand("Auto", typeof(ManualControlCommand));
        
        /// <summary>
        /// Blinks the building lights
        /// </summary>
        public static RoutedCommand Wink = new RoutedCommand("Wink", typeof(ManualControlCommand));

        /// <summary>
        /// Moves actuator to a specific position
        /// </summary>
        public static RoutedCommand GoToPos = new RoutedCommand("GoToPos", typeof(ManualControlCommand));

        /// <summary>
        /// Moves actuators slats to a specifiqc position
        /// </summary>
        public static RoutedCommand GoToAngle = new RoutedCommand("GoToAngle", typeof(ManualControlCommand));

        /// <summary>
        /// Overrides the manual control state with a new state
        /// </summary>
        public static RoutedCommand ResetLocalCtrl = new RoutedCommand("ResetLocalCtrl", typeof(ManualControlCommand));

        /// <summary>
        /// Changes manual control state to DeviceLocal
        /// </summary>
        public static RoutedCommand DisableLocalCtrl = new RoutedCommand("DisableLocalCtrl", typeof(ManualControlCommand));

        /// <summary>
        /// Changes manual control state to LockedByPCBuildingCtrl
        /// </summary>
        public static RoutedCommand PCBuildingLock = new RoutedCommand("PCBuildingLock", typeof(ManualControlCommand));
        #endregion

        /// <summary>
        /// One binding per command for the given controller and selection. Lock and Auto also get a
        /// check function reporting their current state. Wink, ResetLocalCtrl, DisableLocalCtrl and
        /// PCBuildingLock are not bound here, and without a binding elsewhere they cannot execute.
        /// </summary>
        public static CommandBindingCollection GetAllBindings(IBuCoController controller, ISelection selection) {
            return new CommandBindingCollection
                        {
                            new ManualCommandBinding(Up, controller, selection),
                            new ManualCommandBinding(Down, controller, selection),
                            new ManualCommandBinding(My, controller, selection),
                            new ManualCommandBinding(Lock, controller, selection, IsLocked),
                            new ManualCommandBinding(Auto, controller, selection, IsAuto),
                            new ManualCommandBinding(GoToPos, controller, selection),
                            new ManualCommandBinding(GoToAngle, controller, selection),
                        };
        }

        #region CommandBindingChecked

        /// <summary>
        /// Returns true if all selected actuators are locked
        /// </summary>
        static bool IsLocked(object parameter, IBuCoController controller, ISelection selection) {
            // A missing controller or selection counts as not locked. All is true on an empty
            // sequence, so an empty selection, or one with no IManualControl items, reports
            // locked.
            return ((selection == null || controller == null))?false: (from s in selection.SelectedItems.OfType<IManualControl>() select s.IsLocked(controller)).All(p => p);
        }
        static bool IsAuto(object parameter, IBuCoController controller, ISelection selection) {
            // An item counts as automatic when it is neither in manual mode nor locked, and one
            // such item is enough. An empty selection gives false.
            return ((selection == null || controller == null)) ? false : (from s in selection.SelectedItems.OfType<IManualControl>() select !s.IsManuMode(controller) && !s.IsLocked(controller)).Any(x => x);
        }
        #endregion
    }
}
