/*
 * Decides and carries out drag-and-drop of model objects: actuators, remotes, functions and
 * comfort groups dropped on groups, and groups or remotes dropped on actuators. AcceptDropOnGroup
 * only reports the effect a drop would have. The Dropped methods apply it through ActuatorDropped,
 * FunctionDropped and RemoteDropped, asking the user to confirm or to name new zones through
 * message boxes and input dialogs. Drops on groups do nothing outside config mode, and actuator
 * and comfort-group moves also need a group-based Configuration, which must be set before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using BuCoClient.Presenters;
using System.Windows;
using BuCoClient.Properties;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using Unity;

namespace BuCoClient.EventHandlers
{
    public class ModelObjectDropHandler
    {
        /// <summary>
        /// Its Type and BuCo drive the checks, name lookups and group creation below.
        /// </summary>
        public Configuration Configuration { get; set; }

        /// <summary>
        /// True when the configuration is not group based or the app is not in config mode;
        /// actuator and comfort-group moves are refused in either case.
        /// </summary>
        public bool IsConfigurationDisabled
        {
            get { return Configuration.Type != ConfigurationType.GroupBased || IsReadOnly; }
        }

        public bool IsReadOnly
        {
            get { return !App.MainPresenter.SelectionEvents.IsConfigMode; }
        }

        /// <summary>
        /// Reports the effect without changing anything. Link is given for an actuator over a
        /// comfort or security group, a remote, or a collection of only remotes and actuators; an
        /// empty collection counts, since All is true for it. Copy is given for a function of the
        /// group's own kind, and Move for a comfort group over a security-type group. An actuator
        /// while configuration is disabled falls through to None.
        /// </summary>
        public DragDropEffects AcceptDropOnGroup(IModelObject target, object source)
        {
            if (!IsReadOnly)
            {
                var targetGroup = target as Group;
                if (targetGroup != null)
                {
                    var targetSecurityZone = target as SecurityGroup;
                    var targetComfortZone = target as ComfortGroup;
                    var actuatorSource = source as Actuator;
                    if (actuatorSource != null && !IsConfigurationDisabled)
                    {
                        if (targetComfortZone != null || targetSecurityZone != null)
                            return DragDropEffects.Link;
                        return DragDropEffects.None;
                    }
                    var sourceAsEnumeration = source as IEnumerable<IModelObject>;
                    if(sourceAsEnumeration != null)
                    {
                        if(sourceAsEnumeration.All(i => i is Remote || i is Actuator))
                            return DragDropEffects.Link;
                    }
                    var functionSource = source as Function;
                    if (functionSource != null)
                    {
                        if ((targetGroup.Type == GroupType.Comfort && functionSource.Type == FunctionType.Comfort) ||
                            (targetGroup.Type == GroupType.Security && functionSource.Type == FunctionType.Security))
                            return DragDropEffects.Copy;
                    }
                    var comfortSource = source as ComfortGroup;
                    if (comfortSource != null && !IsConfigurationDisabled && targetGroup.Type == GroupType.Security)
                        return DragDropEffects.Move;
                    var remoteSource = source as Remote;
                    if (remoteSource != null)
                        return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;                   
        }

        /// <summary>
        /// Performs the drop and returns the effect applied, trying the sources in the same order
        /// as AcceptDropOnGroup.
        /// </summary>
        public DragDropEffects DroppedOnGroup(IModelObject target, object source)
        {
            if (!IsReadOnly)
            {
                var targetGroup = target as Group;
                if (targetGroup != null)
                {
                    var actuatorSource = source as Actuator;
                    // Shared by every actuator in this drop, so a Yes-to-all answer to the first
                    // move prompt covers the rest, and a cancel stops the loop.
                    bool supressMessage = false;
                    // targetGroup goes by ref. On a security group it is replaced by the comfort
                    // zone created for the first actuator, so later actuators in the collection
                    // join that zone instead of each prompting for a new one.
                    if (ActuatorDropped(ref targetGroup, actuatorSource, ref supressMessage))
                        return DragDropEffects.Link;
                    var sourceAsEnumeration = source as IEnumerable<IModelObject>;
                    if (sourceAsEnumeration != null)
                    {
                        bool somethingDone = false;
                        foreach (var s in sourceAsEnumeration)
                        {
                            // Once supressMessage is set, an actuator that still was not added
                            // ends the drop with None, and items already handled stay where they
                            // are.
                            if (ActuatorDropped(ref targetGroup, s as Actuator, ref supressMessage))
                                somethingDone = true;
                            else if (supressMessage && s is Actuator)
                                return DragDropEffects.None;
                            if (RemoteDropped(targetGroup, s as Remote, false))
                                somethingDone = true;
                        }
                        if (somethingDone) return DragDropEffects.Link;
                    }
                    var functionSource = source as Function;
                    if (functionSource != null && target != null)
                    {
                        if (FunctionDropped(targetGroup, functionSource))
                            return DragDropEffects.Copy;
                    }
                    var comfortSource = source as ComfortGroup;
                    // A comfort group dropped on a security-type group other than its current
                    // parent moves there after a Yes.
                    if (comfortSource != null && !IsConfigurationDisabled && target != null && targetGroup.Type == GroupType.Security && comfortSource.Parent != target)
                    {
                        if (MessageBox.Show(String.Format(Resources.strConfirmMoveActuator2Group, comfortSource.Name, comfortSource.Parent.Name, target.Name), Resources.strConfirmMoveTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // Each actuator leaves the old parent and joins the target. Parent is
                            // reassigned only after the loop, because RemoveActuator must run on
                            // the old parent.
                            foreach (var act in comfortSource.Actuators)
                            {
                                comfortSource.Parent.RemoveActuator(act, false);
                                targetGroup.AddActuator(act, false);
                            }
                            comfortSource.Parent = targetGroup;
                            return DragDropEffects.Move;
                        }
                    }
                    var remoteSource = source as Remote;
                    if(RemoteDropped(targetGroup, remoteSource, true))
                        return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// A dropped group becomes the target for this actuator, so ActuatorDropped performs the
        /// same move as a drop on a group. There is no IsReadOnly check here, but ActuatorDropped
        /// itself refuses when configuration is disabled.
        /// </summary>
        public DragDropEffects DroppedOnActuator(Actuator target, object source)
        {
            if (target != null)
            {
                bool supressMessage = false;
                var groupSource = source as Group;
                if (groupSource != null && ActuatorDropped(ref groupSource, target, ref supressMessage))
                    return DragDropEffects.Link;
                var remoteSource = source as Remote;
                if (remoteSource != null && RemoteDropped(target, remoteSource, true))
                    return DragDropEffects.Link;
                var sourceAsEnumeration = source as IEnumerable<IModelObject>;
                if (sourceAsEnumeration != null)
                {
                    bool somethingDone = false;
                    foreach (var s in sourceAsEnumeration)
                    {
                        // Reassigned for each item, so a comfort zone created for one security
                        // group does not carry over to the next item.
                        groupSource = s as Group;
                        // Once supressMessage is set, any item not applied as a group drop, a
                        // remote included, ends the loop with None before RemoteDropped runs for
                        // it.
                        if (ActuatorDropped(ref groupSource, target, ref supressMessage))
                            somethingDone = true;
                        else if (supressMessage)
                            return DragDropEffects.None;
                        if (RemoteDropped(target, s as Remote, false))
                            somethingDone = true;
                    }
                    if (somethingDone) return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Asks RemotesPresenter.RemoteAssociated about the remote and target. When that answers
        /// true and showWindow is set, it opens the remotes window on that remote. A null remote or
        /// target does nothing.
        /// </summary>
        public bool RemoteDropped(IModelObject target, Remote remote, bool showWindow)
        {
            if (remote != null && target != null)
            {
                var presenter = App.MainPresenter.RemotesPresenter;
                if(presenter.RemoteAssociated(remote, target, false))
                {
                    if (showWindow)
                    {
                        presenter.Show(App.MainPresenter.View, remote);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reopens the dialog until the user enters a non-empty name that no comfort group already
        /// has, or cancels, which gives null. The typed text is kept through ref between rounds,
        /// and names are compared case-sensitively.
        /// </summary>
        public string AskComfortZoneName(string defaultName)
        {
            var title = Resources.strNewComfortZoneTitle;
            var newName = defaultName;
            while (InputDialog.QueryInput(App.MainPresenter.View as Window, title, Resources.strEnterNameOfComfortZone, ref newName, 50))
            {
                if (newName.Length == 0)
                    MessageBox.Show(Resources.strNameCannotBeEmpty, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else if (Configuration.BuCo.ComfortGroups.Any(c => c.Name.Equals(newName)))
                    MessageBox.Show(Resources.strNameAlreadyExist, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else
                    return newName;
            }
            return null;
        }

        /// <summary>
        /// Same loop as AskComfortZoneName, checked against the security groups.
        /// </summary>
        public string AskSecurityZoneName(string defaultName)
        {
            var title = Resources.strNewSecurityZoneTitle;
            var newName = defaultName;
            while (InputDialog.QueryInput(App.MainPresenter.View as Window, title, Resources.strEnterSecurityZoneName, ref newName, 50))
            {
                if (newName.Length == 0)
                    MessageBox.Show(Resources.strNameCannotBeEmpty, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else if (Configuration.BuCo.SecurityGroups.Any(c => c.Name.Equals(newName)))
                    MessageBox.Show(Resources.strNameAlreadyExist, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else 
                    return newName;
            }
            return null;
        }

        /// <summary>
        /// Proposes a default name from GenerateGroupID and creates the zone under the building
        /// group; returns null if the user cancels the name prompt.
        /// </summary>
        public SecurityGroup CreateSecurityZone()
        {
            SecurityGroup securityGroup = null;
            var sgName = AskSecurityZoneName(Configuration.BuCo.GenerateGroupID(Resources.strDefaultSecurityZoneName));
            if (sgName != null)
            {
                securityGroup = Configuration.BuCo.CreateGroup(sgName, GroupType.Security, Configuration.BuCo.BuildingGroup) as SecurityGroup;
            }
            return securityGroup;
        }

        /// <summary>
        /// Same as CreateSecurityZone, but under the given parent; ActuatorDropped passes the
        /// target security group here.
        /// </summary>
        public ComfortGroup CreateComfortZone(Group parent)
        {
            ComfortGroup comfortGroup = null;
            var cgName = AskComfortZoneName(Configuration.BuCo.GenerateGroupID(Resources.strDefaultComfortZoneName));
            if (cgName != null)
            {
                comfortGroup = Configuration.BuCo.CreateGroup(cgName, GroupType.Comfort, parent) as ComfortGroup;
            }
            return comfortGroup;
        }

        /// <summary>
        /// A null or empty selection shows no prompt; otherwise one confirmation covers all the
        /// groups.
        /// </summary>
        public void DeleteGroups(IEnumerable<Group> selection)
        {
            if (selection != null && selection.Count() > 0)
            {
                if (MessageBox.Show(Resources.strConfirmDeleteGroups, Resources.strConfirmDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Iterates a copy, so Remove cannot change the sequence mid-loop if selection
                    // is a live view of the groups.
                    foreach (var group in selection.ToList())
                    {
                        group.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Moves one actuator into the comfort zone that target is or becomes. An unassigned
        /// actuator, or any actuator once supressMoveMsg is set, moves without asking. One in
        /// another comfort zone gets a Yes, No or Yes-to-all prompt, and one already in the target
        /// zone, or assigned without a comfort zone, stays. Returns false when nothing was added.
        /// </summary>
        private bool ActuatorDropped(ref Group target, Actuator actuator, ref bool supressMoveMsg)
        {
            var targetSecurityZone = target as SecurityGroup;
            var targetComfortZone = target as ComfortGroup;
            if (actuator != null && target != null && !IsConfigurationDisabled)
            {                
                bool move = false;
                if (actuator.IsUnassigned || supressMoveMsg)
                    move = true;
                else if (actuator.ComfortZone != null && actuator.ComfortZone != targetComfortZone)
                {
                    var result = Controls.MessageBoxHelpers.ShowYes2All(string.Format(Resources.strConfirmMoveActuator2Group, actuator.Name, actuator.ComfortZone.Name, target.Name), Resources.strConfirmMoveTitle, Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardIcon.Warning, Resources.strConfirmMoveAllActuators);
                    // Yes-to-all and Cancel both set the flag: Yes-to-all moves this and later
                    // actuators without asking, while Cancel leaves move false so the caller
                    // stops.
                    supressMoveMsg = result == Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.CustomButtonClicked || result == Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel;
                    move = result == Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Yes || result == Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.CustomButtonClicked;
                }
                if (move)
                {
                    if (targetSecurityZone != null)
                    {
                        // A security-group target first gets a comfort zone named by the user, and
                        // that zone replaces target for the caller.
                        targetComfortZone = CreateComfortZone(targetSecurityZone);
                        target = targetComfortZone;
                    }
                    // Null when the zone name was cancelled or the target is a plain group, so
                    // nothing is added.
                    if (targetComfortZone != null)
                    {
                        // Added to the zone's parent first and then to the zone itself.
                        target.BuCo.AddActuatorsToGroup(new[] { actuator }, targetComfortZone.Parent);
                        target.BuCo.AddActuatorsToGroup(new[] { actuator }, targetComfortZone);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Allows comfort functions on comfort groups, and comfort or security functions on
        /// security groups. A function that already has an owner group is copied only after the
        /// user agrees. If the group accepts the clone, its edit dialog opens; an exception from
        /// either step is shown as a message and the drop reports false.
        /// </summary>
        private bool FunctionDropped(Group group, Function function)
        {
            if ((group.Type == GroupType.Comfort && function.Type == FunctionType.Comfort) ||
                (group.Type == GroupType.Security && (function.Type == FunctionType.Comfort || function.Type == FunctionType.Security)))
            {
                if(function.OwnerGroup != null && !AskCopyFunction(function, group))
                    return false;
                var newFunction = function.Clone();
                newFunction.Ordinal = -1;
                try
                {
                    if (group.AddFunction(newFunction))
                    {
                        var presenter = App.Container.Resolve<FunctionSettingsPresenter>();
                        presenter.ShowEditFunctionDialog(App.MainPresenter.View, group, newFunction);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(App.Current.MainWindow, e.Message, Resources.strAddFunctionTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            return false;
        }

        private bool AskCopyFunction(Function function, Group group)
        {
            return MessageBox.Show(string.Format(Resources.strCopyFunction, function.FullName, group.Name), Resources.strCopyFunctionTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
