/*
 * Groups one row of UIActuator cells, one per column from 0 to numActuators - 1, and keeps each
 * cell's Row in step with the floor's row.
 */
using System.Collections.Generic;

namespace AnimeoGUIControls {
    public class UIFloor {

        public List<UIActuator> Actuators { get; private set; }
        private int row;
        public int Row {
            get { return row; }
            set {
                row = value;
                foreach (var actuator in Actuators)
                {
                    actuator.Row = row;
                }
            }
        }

        public UIFloor(int row, int numActuators, UIActuatorDisplayMode displaMode) {
            // Sets the field directly because Actuators is still null here, and the Row setter
            // would iterate it.
            this.row = row;
            Actuators = new List<UIActuator>();
            for (int i = 0; i < numActuators; i++)
            {
                Actuators.Add(new UIActuator() { DisplayMode = displaMode, Row = row, Column = i });
            }
        }
    }
}
