/*
 * Event data that pairs a Function with an Actuator, held in public fields the constructor fills.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public class FunctionActuatorArgs : EventArgs
    {
        public Function function;
        public Actuator actuator;
        public FunctionActuatorArgs(Function func, Actuator act) { function = func; actuator = act; }
    }
}
