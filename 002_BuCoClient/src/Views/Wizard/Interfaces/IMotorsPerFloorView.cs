/*
 * Wizard page for the floors of a facade. It holds a floor count, motor counts per floor and floor
 * names as arrays, plus a BuCo, and its two warnings return the user's answer.
 */
using BuCoClient.Views.Interfaces;
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IMotorsPerFloorView : IView
    {
        String Header { get; }

        String FacadeName { get; set; }
        Int32 NumFloors { get; set; }
        Int32[] NumPerFloor { get; set; }
        String[] FloorNames { get; set; }

        Boolean ShowLimitsWarning();

        /// <summary>
        /// Takes the number of motors still to configure and the facade's window count for the
        /// warning.
        /// </summary>
        Boolean ShowTooFewMotorsToConfigure(int numLeftToConfigure, int facadeNumWindows);

        BuCo Buco { get; set; }
    }
}
