/*
 * Builds the list of actuators shown by the monitor window and reads each one's state from the
 * controller. The list starts from the controller's running configuration. Actuators from a
 * commissioning configuration downloaded from the controller are then added only if their ID is
 * not already present. If that download throws, a warning is logged and the list keeps only the
 * running actuators. Every reload, including the one in the constructor, ends by raising
 * ActuatorsUpdated.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using System.Collections.Generic;
using System.Linq;
using IO = System.IO;
namespace AnimeoGUIControls
{
    public class MonitorWindowPressenter
    {
        public delegate void MonitorWindowDelegate(MonitorWindowPressenter sender);

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MonitorWindowPressenter));

        public event MonitorWindowDelegate ActuatorsUpdated;

        public IBuCoController Controller { get; private set; }
        public List<Actuator> Actuators { get; private set; }

        public MonitorWindowPressenter(IBuCoController controller)
        {
            this.Controller = controller;
            this.Actuators = new List<Actuator>();
            ReloadActuators();
        }

        /// <summary>
        /// Asks the controller for one state per actuator, in list order, so the result lines up
        /// index by index with Actuators.
        /// </summary>
        public List<ActuatorState> GetActuatorStates()
        {
            var result = new List<ActuatorState>();
            foreach (var actuator in Actuators)
            {
                result.Add(Controller.GetActivateState(actuator));
            }

            return result;
        }

        public void ReloadActuators()
        {
            // A new list is assigned rather than clearing the old one, so anyone still enumerating
            // the previous list is not disturbed.
            Actuators = new List<Actuator>();

            foreach (var actuator in Controller.RunningConfig.Actuators)
            {
                Actuators.Add(actuator);
            }

            try
            {
                var buco = new BuCo(null);
                Controller.DownloadConfig(ref buco, ConfigDatabase.Commissioning);

                foreach (var act in buco.Actuators)
                {
                    // On an ID clash the running entry wins: running IDs 1,2 plus commissioning
                    // IDs 2,3 give 1,2,3, with 2 taken from running.
                    if (Actuators.FirstOrDefault(a => a.ID == act.ID) == null)
                    {
                        Actuators.Add(act);
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Warn("Could not load commissioning config", ex);
            }

            if (ActuatorsUpdated != null)
            {
                ActuatorsUpdated(this);
            }
        }
    }
}
