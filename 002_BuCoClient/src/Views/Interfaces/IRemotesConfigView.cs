/*
 * Contract for configuring physical and web remotes side by side. Each kind has a list, a current
 * item, an enable flag, and add and remove events. Replace, rename and web user editing are
 * further events. RemoteAssociation is supplied from outside, and the Ask and Show methods cover
 * renaming and assignment conflicts for a group or an actuator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    public interface IRemotesConfigView : IView  {

        Remote Remote { get; set; }
        Remote WebRemote { get; set; }
        IEnumerable<Remote> Remotes { get; set; }
        IEnumerable<Remote> WebRemotes { get; set; }
        IEnumerable<Actuator> Actuators { get; set; }
        bool WebRemotesEnabled { get; set; }
        bool PhysRemotesEnabled { get; set; }

        event EventHandler AddClicked;
        event EventHandler AddWebClicked;
        event EventHandler RemoveClicked;
        event EventHandler RemoveWebClicked;
        event EventHandler ReplaceClicked;
        event EventHandler RenameClicked;
        event EventHandler EditWebUsers;
        RemoteAssociationDelegate RemoteAssociation {get;set;}
        void ShowDialog(IView owner);
        void Show(IView owner);
        void Close();

        event EventHandler Closed;
        bool AskRemoteRemote();
        /// <summary>
        /// Returns the new name entered for the given remote.
        /// </summary>
        string AskForNewName(Remote remote);

        /// <summary>
        /// There are two messages for a group, one for a partly assigned group and one for a fully
        /// assigned group.
        /// </summary>
        void ShowSomeInGroupAssigned(Group group);
        void ShowAllInGroupAssigned(Group group);
        void ShowAlreadyAssignedMessage(Actuator act);
    }
}
