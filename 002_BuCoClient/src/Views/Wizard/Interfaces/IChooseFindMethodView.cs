/*
 * Wizard page where the user picks a FindActuatorMethod; the find-motors, name-motors and
 * turn-direction pages use the same enum.
 */
using BuCoClient.Views.Interfaces;
using System;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void ChooseFindMethodAction(IChooseFindMethodView sender);

    public enum FindActuatorMethod { Outside, Inside, Skip }

    public interface IChooseFindMethodView : IView, INotifyPropertyChanged
    {
        String Header { get; }
        FindActuatorMethod Method { get; set; }
    }
}
