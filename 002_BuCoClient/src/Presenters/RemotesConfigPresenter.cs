/*
 * Presenter for the remotes configuration window, which shows physical remotes and emulated web
 * remotes as two lists built over the same BuCo remotes collection. The constructor wires the
 * view's buttons and the RemoteAssociation callback; each handler changes buCo.Remotes or one
 * remote and then moves the view's selection. SetRemotes fills the lists and is called from Show,
 * ShowDialog and OnConfigurationChanged. Closing the view disposes the presenter and drops the
 * main presenter's reference to it, and Dispose(bool) detaches what the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using Unity;
using Utilities;
using BuCoClient.Views.Interfaces;
using BuCoClient.Presenters.Wizard;

namespace BuCoClient.Presenters
{
    public class RemotesConfigPresenter : PresenterBase<IRemotesConfigView>
    {
        /// <summary>
        /// Read on every access, so handlers act on the current configuration's BuCo rather than
        /// one captured at construction.
        /// </summary>
        private BuCo buCo { get { return Configuration.BuCo; } }

        public RemotesConfigPresenter(IRemotesConfigView view)
            : base(view)
        {
            View.AddClicked += new EventHandler(View_AddClicked);
            View.AddWebClicked += new EventHandler(View_AddWebClicked);
            View.RemoveClicked += new EventHandler(View_RemoveClicked);
            View.RenameClicked += new EventHandler(View_RenameClicked);
            View.ReplaceClicked += new EventHandler(View_ReplaceClicked);
            View.EditWebUsers += new EventHandler(View_EditWebUsers);
            View.RemoveWebClicked += new EventHandler(View_RemoveWebClicked);
            view.RemoteAssociation = RemoteAssociated;
            View.Closed += new EventHandler(View_Closed);
        }

        /// <summary>
        /// Clearing App.MainPresenter.RemotesPresenter drops the main presenter's reference to this
        /// instance once it has been disposed.
        /// </summary>
        void View_Closed(object sender, EventArgs e)
        {
            View.Closed -= new EventHandler(View_Closed);
            Dispose();
            App.MainPresenter.RemotesPresenter = null;
        }
        void View_EditWebUsers(object sender, EventArgs e)
        {
            var presenter = new WebUsersPresenter(new Views.WebUsersView());
            presenter.ShowDialog(View);
        }

        void View_RenameClicked(object sender, EventArgs e)
        {
            Remote remote = View.Remote;
            if (remote == null) return;
            // A null answer from AskForNewName leaves the name unchanged.
            string newName = View.AskForNewName(remote);
            if (newName != null)
                remote.Name = newName;
        }

        void View_ReplaceClicked(object sender, EventArgs e)
        {
            Remote remote = View.Remote;
            if (remote == null) return;
            // The replace wizard returns the new remote, or null when nothing was replaced.
            Remote newRemote = App.Container.Resolve<ReplaceWizardPresenter>().ShowDialogReplaceRemote(View, remote);
            // Only a non-null result from the wizard moves the selection to the new remote.
            if (newRemote != null)
                View.Remote = newRemote;
        }

        void View_RemoveClicked(object sender, EventArgs e)
        {
            var remote = View.Remote;
            // The remote is removed only when one is selected and the user confirms; the selection
            // then falls to the first physical remote left, or null when none remain.
            if (remote != null && View.AskRemoteRemote())
            {
                buCo.Remotes.Remove(remote);
                View.Remote = View.Remotes.FirstOrDefault();
            }
        }

        void View_RemoveWebClicked(object sender, EventArgs e)
        {
            var remote = View.WebRemote;
            if (remote != null && View.AskRemoteRemote())
            {
                buCo.Remotes.Remove(remote);
                View.WebRemote = View.WebRemotes.FirstOrDefault();
            }
        }

        void View_AddClicked(object sender, EventArgs e)
        {
            // The wizard returns null when cancelled, in which case nothing is added.
            RemoteWizardPresenter remoteWizard = App.Container.Resolve<RemoteWizardPresenter>();
            var remote = remoteWizard.ShowDialog(View);
            if (remote != null)
            {
                // A remote with no default script gets an empty ScriptID rather than null.
                var script = buCo.GetDefaultRemoteScript(remote);
                remote.ScriptID = script == null ? "" : script.ID;
                // The view's lists are built over buCo.Remotes, so the remote is added there and
                // not to a view list.
                buCo.Remotes.Add(remote);
                View.Remote = remote;
            }
        }

        void View_AddWebClicked(object sender, EventArgs e)
        {
            // A web remote needs no wizard: its ID, name, type and script are all filled in here.
            var remote = new Remote(buCo);
            // Each GetUniqueID call gets one delegate that builds a candidate from an integer and
            // one that tells whether a remote already holds it. For the ID, an index of 1 gives
            // 0x401, formatted as hex "401" and padded to "000401".
            remote.ID = buCo.Remotes.GetUniqueID(
                delegate(int i) { return (0x400 + i).ToString("X").PadLeft(6, '0'); },
                delegate(Remote r, string d) { return r.ID == d; });
            // Name candidates come from the strDefaultWebRemoteName format resource with the index
            // inserted.
            remote.Name = buCo.Remotes.GetUniqueID(
                delegate(int i) { return string.Format(Properties.Resources.strDefaultWebRemoteName, i); },
                delegate(Remote r, string d) { return r.Name == d; });
            remote.RemoteType = RemoteType.Virtual;
            // Emulated set to true is what places the remote in the WebRemotes list instead of
            // Remotes.
            remote.Emulated = true;

            var script = buCo.GetDefaultRemoteScript(remote);
            remote.ScriptID = script == null ? "" : script.ID;
            buCo.Remotes.Add(remote);
            View.WebRemote = remote;
        }

        public void ShowDialog(IView owner)
        {
            // Unlike Show, no remote is selected before the dialog opens.
            SetRemotes();
            // The sections are enabled as in Show; web remotes still need the licence.
            View.WebRemotesEnabled = buCo.License.IsServiceLicenseValid("Web-switches");
            View.PhysRemotesEnabled = true;
            View.ShowDialog(owner);
        }

        public void Show(IView owner)
        {
            Show(owner, null);
        }

        public void Show(IView owner, Remote selected)
        {
            SetRemotes();
            // The web section is enabled only with a valid "Web-switches" service licence.
            View.WebRemotesEnabled = buCo.License.IsServiceLicenseValid("Web-switches");
            View.PhysRemotesEnabled = true;
            // A passed remote keeps only its own section enabled: an emulated one is selected in
            // the web list with the physical section off, any other in the physical list with the
            // web section off. Without one, each list selects its first remote, or null if empty.
            if (selected != null)
            {
                if (selected.Emulated)
                {
                    View.WebRemote = selected;
                    View.PhysRemotesEnabled = false;
                }
                else
                {
                    View.Remote = selected;
                    View.PhysRemotesEnabled = true;
                    View.WebRemotesEnabled = false;
                }
            }
            else
            {
                View.WebRemote = View.WebRemotes.FirstOrDefault();
                View.Remote = View.Remotes.FirstOrDefault();
            }
            View.Show(owner);
        }

        /// <summary>
        /// Callback given to the view to link an actuator, a group or another remote's local group
        /// to remote. A null target returns false, as does any target whose actuators are partly or
        /// fully in remote.LocalGroup already. justMerge only silences the message for a single
        /// already-assigned actuator; group messages are always shown.
        /// </summary>
        public bool RemoteAssociated(Remote remote, IModelObject actuatororgroup, bool justMerge)
        {
            if (actuatororgroup != null)
            {
                var actuator = actuatororgroup as Actuator;
                if (actuator != null)
                {
                    if (remote.LocalGroup.Actuators.Contains(actuator))
                    {
                        if (!justMerge)
                            View.ShowAlreadyAssignedMessage(actuator);
                        return false;
                    }
                    Changed("SingleActuators");
                    remote.LocalGroup.AddActuator(actuator, true);
                }
                Group group = null;
                // Another remote contributes its LocalGroup; any other target is cast to Group, so
                // a plain actuator leaves group null and skips the group step.
                var otherremote = actuatororgroup as Remote;
                if (otherremote != null && otherremote != remote)
                {
                    group = otherremote.LocalGroup;
                }
                else
                {
                    group = actuatororgroup as Group;
                }
                if (group != null)
                {
                    // If the group has 3 actuators and 1 is already in remote.LocalGroup, the
                    // counts 1 and 3 differ, so ShowSomeInGroupAssigned is shown and the group is
                    // not added; with all 3 present, ShowAllInGroupAssigned is shown instead.
                    var matchingactuators = remote.LocalGroup.Actuators.Intersect(group.Actuators);
                    if (matchingactuators.Count() > 0)
                    {
                        if (matchingactuators.Count() == group.Actuators.Count())
                            View.ShowAllInGroupAssigned(group);
                        else
                            View.ShowSomeInGroupAssigned(group);
                        return false;
                    }
                    remote.LocalGroup.AddGroup(group);
                }
                // Both change notifications follow any successful link, whether an actuator or a
                // group was added.
                Changed("GroupsAndActuators");
                Changed("WebGroupsAndActuators");
                return true;
            }
            return false;
        }

        private void SetRemotes()
        {
            // Both lists filter the same buCo.Remotes on Emulated with opposite conditions, so
            // each remote appears in exactly one of them.
            View.Remotes = new BindableQueryCollection<Remote>(buCo.Remotes, delegate(Remote r) { return !r.Emulated; }, "Emulated");
            View.WebRemotes = new BindableQueryCollection<Remote>(buCo.Remotes, delegate(Remote r) { return r.Emulated; }, "Emulated");
            View.Actuators = buCo.Actuators;
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            SetRemotes();
        }

        /// <summary>
        /// Detaches each handler the constructor attached and clears RemoteAssociation, so the view
        /// keeps no callbacks into this presenter.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            View.AddClicked -= new EventHandler(View_AddClicked);
            View.AddWebClicked -= new EventHandler(View_AddWebClicked);
            View.RemoveClicked -= new EventHandler(View_RemoveClicked);
            View.RenameClicked -= new EventHandler(View_RenameClicked);
            View.ReplaceClicked -= new EventHandler(View_ReplaceClicked);
            View.EditWebUsers -= new EventHandler(View_EditWebUsers);
            View.RemoveWebClicked -= new EventHandler(View_RemoveWebClicked);
            View.RemoteAssociation = null;
            View.Closed -= new EventHandler(View_Closed);
        }
    }
}
