/*
 * Event data carrying a single Sensor, assigned after construction.
 */
using System;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    public class SensorEventArgs : EventArgs
    {
        public Sensor Sensor { get; set; }

        public SensorEventArgs() { }
    }
}
