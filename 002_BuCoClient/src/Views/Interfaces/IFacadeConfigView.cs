/*
 * Contract for editing one facade. Callers set the Can* flags, and the view raises a like-named
 * *Clicked event for each command. Callers then answer through the Ask*, Confirm* and ShowError*
 * methods. SelectedOpenings is the read-only current selection, and ClearSelection empties it.
 * Drops of actuators, functions and remotes arrive as separate events.
 */
using System.Collections.Generic;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.EventHandlers;
using BuCoClient.Properties;
using BuCoClient.ViewModel;
using System;

namespace BuCoClient.Views.Interfaces {
    /// <summary>
    /// Passes the clicked opening together with the Shift and Ctrl states at the time of the click.
    /// </summary>
    public delegate void FacadeSelectActuatorAction(IFacadeConfigView sender, Opening actuator, bool IsShiftPressed, bool IsCtrlPressed);
    /// <summary>
    /// Passes the target opening, the actuator dropped on it, and whether Ctrl was held.
    /// </summary>
    public delegate void FacadeSelectActuatorDropAction(IFacadeConfigView sender, Opening opening, Actuator actuator, bool IsCtrlPressed);
    /// <summary>
    /// Signature of the command events that carry only the sending view.
    /// </summary>
    public delegate void FacadeConfigAction(IFacadeConfigView sender);

    public interface IFacadeConfigView : IHeaderedView {

        Facade Facade { get; set; }
        IBuCoController Controller { get; set; }
        /// <summary>
        /// Each Can* flag pairs with the *Clicked event of the same name further down.
        /// </summary>
        bool CanUnbindActuator { get; set; }
        bool CanRenameActuator { get; set; }
        bool CanReplaceActuator { get; set; }
        bool CanSwapActuator { get; set; }

        bool CanAddComfortZone { get; set; }
        bool CanRenameComfortZone { get; set; }
        bool CanDeleteComfortZone { get; set; }
        bool CanRedefineComfortZone { get; set; }
        bool CanAddSecurityZone { get; set; }
        bool CanRenameSecurityZone { get; set; }
        bool CanRedefineSecurityZone { get; set; }
        /// <summary>
        /// Read-only here: the selection is changed by user action or by ClearSelection, never
        /// assigned from outside.
        /// </summary>
        IEnumerable<Opening> SelectedOpenings { get; }

        void ClearSelection();
        event FacadeSelectActuatorAction ActuatorSelected;
        event FacadeSelectActuatorDropAction ActuatorDroped;
        event FacadeConfigAction UnbindActuatorClicked;
        event FacadeConfigAction RenameActuatorClicked;
        event FacadeConfigAction ReplaceActuatorClicked;
        event FacadeConfigAction SwapActuatorClicked;
        event FacadeConfigAction AddComfortZoneClicked;
        event FacadeConfigAction RenameComfortZoneClicked;
        event FacadeConfigAction DeleteComfortZoneClicked;
        event FacadeConfigAction RedefineComfortZoneClicked;
        event FacadeConfigAction AddSecurityZoneClicked;
        event FacadeConfigAction RenameSecurityZoneClicked;
        event FacadeConfigAction RedefineSecurityZoneClicked;
        event FacadeConfigAction CancelClicked;
        /// <summary>
        /// Drops of functions and remotes use standard EventHandler events with their own argument
        /// types.
        /// </summary>
        event EventHandler<FunctionActuatorArgs> FunctionDropped;
        event EventHandler<RemoteDropArgs> RemoteDropped;

        /// <summary>
        /// Both zone name prompts take a suggested name and return the name the user entered as a
        /// string.
        /// </summary>
        string AskComfortZoneName(string defaultName);
        string AskSecurityZoneName(string defaultName);
        /// <summary>
        /// The ShowError methods return void, so after the message the caller decides how to
        /// continue.
        /// </summary>
        void ShowErrorNoOpeningsSelected();
        void ShowErrorComfortSecurityZoneOverlap();
        void ShowErrorNoSecurityZoneFound();
        void ShowErrorRedefineSecUnboundActuators();
        void ShowErrorRedefineComfUnboundActuators();
        void ShowErrorNoZoneSelected();
        void ShowErrorSwapNumActuators();
        void ShowErrorRenameNumActuators();
        void ShowErrorReplaceNumActuators();
        void ShowErrorZoneNameExists();
        void ShowErrorZoneNameEmpty();
        void ShowErrorActuatorNameExists();

        /// <summary>
        /// Each of these three methods returns one Group picked from the candidates passed in.
        /// </summary>
        Group AskSelectGroupToRedefine(IEnumerable<Group> groups);
        Group AskSelectGroupToAddTo(IEnumerable<Group> groups);
        Group AskSelectGroupToTakeOver(IEnumerable<Group> groups);
        /// <summary>
        /// These confirmations return the user's bool answer for the given groups or actuators.
        /// </summary>
        bool ConfirmRemoveEmptyGroups(IEnumerable<Group> groups);
        bool ConfirmRemoveGroups(IEnumerable<Group> groups);
        bool ConfirmUnbindActuators(IEnumerable<Actuator> actuators);
        /// <summary>
        /// Returns the new name entered for the given actuator as a string.
        /// </summary>
        string AskNewActuatorName(Actuator actuator);
        /// <summary>
        /// Receives both the outgoing and the incoming actuator, so the prompt can name both.
        /// </summary>
        bool ConfirmReplaceActuator(Actuator oldActuator, Actuator newActuator);
    }
}
