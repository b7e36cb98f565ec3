/*
 * Declares a headered zones view. The caller hands in the configuration and a drop handler. Five
 * events report create, delete and double-click actions along with the affected group or actuator,
 * and two Ask methods prompt for a zone name.
 */
using System;
using ZalnoTo.DomainModel;
using Utilities;
using ZalnoTo;
using BuCoClient.EventHandlers;

namespace BuCoClient.Views.Interfaces
{
    public interface IZonesView : IHeaderedView
    {
        Configuration Configuration { get; set; }
        ModelObjectDropHandler DropHandler { get; set; }
        event EventHandler CreateSecurityZoneClicked;

        event EventHandler<GroupEventArgs> CreateComfortZoneClicked;
        event EventHandler<GroupEventArgs> DeleteZoneClicked;
        event EventHandler<GroupEventArgs> ZoneDoubleClicked;
        event EventHandler<GenericEventArgs<Actuator>> ActuatorDoubleClicked;

        /// <summary>
        /// Both Ask methods take a proposed default name and return the entered string.
        /// </summary>
        String AskComfortZoneName(String defaultName);
        String AskSecurityZoneName(String defaultName);
    }
}
