/*
 * Contract for the side panel beside facade configuration. It receives the configuration, a remote
 * association callback, a drop handler and the unbound actuators. It raises events for functions,
 * groups, facades and remotes, both physical and web.
 */
using BuCoClient.EventHandlers;
using ZalnoTo.DomainModel;
using System;
using System.Collections.Generic;

namespace BuCoClient.Views.Interfaces {
    public interface IFacadeConfigSideView : IView {
        Configuration Configuration { get; set; }
        RemoteAssociationDelegate RemoteAssociation { get; set; }
        ModelObjectDropHandler DropHandler { get; set; }
        IEnumerable<Actuator> UnbindedActuators { get; set; }

        event StatusSideViewGroupFunctionAction FunctionActivated;
        event StatusSideViewGroupFunctionAction FunctionRemoved;
        event StatusSideViewGroupFunctionAction GroupActivated;
        /// <summary>
        /// Moving several functions uses its own delegate type, not
        /// StatusSideViewGroupFunctionAction.
        /// </summary>
        event StatusSideViewGroupFunctionMoveAction MoveMultiFunction;
        event EventHandler AddRemoteClicked;
        event EventHandler AddRemoteWebClicked;
        event EventHandler RemoveRemoteClicked;
        event EventHandler RemoveRemoteWebClicked;
        event EventHandler ReplaceRemoteClicked;
        event StatusSideViewGroupAction FacadeRemoved;

        void ExpandFacade(Facade facade);
        /// <summary>
        /// Returns the user's bool answer about copying the given function onto the given group.
        /// </summary>
        bool AskCopyFunction(Function function, Group group);
    }
}
