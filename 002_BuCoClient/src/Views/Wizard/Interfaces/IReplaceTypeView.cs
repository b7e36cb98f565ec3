/*
 * Wizard page for choosing what to replace, with an online flag and a skip-discover flag.
 */
using BuCoClient.Views.Interfaces;
using System;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    /// <summary>
    /// None comes first, so it is the default value of an unset ReplaceType.
    /// </summary>
    public enum ReplaceType { None, Actuator, Remote, IPIO, BuCo, Sensor }

    public interface IReplaceTypeView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        ReplaceType Type { get; set; }
        Boolean IsOnline { get; set; }
        Boolean SkipDiscover { get; set; }
    }
}
