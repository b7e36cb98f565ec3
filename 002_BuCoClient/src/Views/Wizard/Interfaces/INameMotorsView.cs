/*
 * Wizard page for naming the motors of a handed-in Facade, with the find method and an
 * IsAutoRenamed flag.
 */
using BuCoClient.Views.Interfaces;
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface INameMotorsView : IView
    {
        String Header { get; }
        FindActuatorMethod Method { get; set; }
        Boolean IsAutoRenamed { get; set; }

        Facade Facade { get; set; }
    }
}
