/*
 * Wizard page for an actuator test. TestClicked and AbortTestClicked start and stop the test, and
 * the three checked events report which answer the user picked. The caller sets the running,
 * has-run and error flags and the actuators that are running.
 */
using BuCoClient.Views.Interfaces;
using System;
using System.Collections.Generic;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void TestActuatorsAction(ITestActuatorsView sender);

    public interface ITestActuatorsView : IView
    {
        String Header { get; }

        Boolean TestRunning { get; set; }
        Boolean TestHasBeenRun { get; set; }
        Boolean TestErrors { get; set; }
        IEnumerable<Actuator> RunningActuators { get; set; }

        event TestActuatorsAction YesChecked;
        event TestActuatorsAction NoChecked;
        event TestActuatorsAction NoContinueChecked;
        event TestActuatorsAction TestClicked;
        event TestActuatorsAction AbortTestClicked;

    }
}
