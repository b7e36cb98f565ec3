/*
 * Lets a user place actuators on a facade's openings and group them into security zones and the
 * comfort zones those contain, reacting to events raised by the view. The constructor disables
 * every action and subscribes the handlers. Each handler reads the current selection through
 * GetSelectionObjects, checks it, asks the view for confirmations, choices or names, and then
 * changes the Facade, its groups and its BuCo. Handlers that change the model end by handing the
 * facade back to the view and calling ResetEnabledActions, which recomputes the enabled actions
 * from the new selection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Unity;
using Utilities;
using BuCoClient.Properties;

#endregion

namespace BuCoClient.Presenters
{
    public class FacadeConfigPresenter : PresenterBase<IFacadeConfigView>
    {
        /// <summary>
        /// The facade is stored only in the view, so the View.Facade = Facade lines in the handlers
        /// pass the same object back through the view's setter.
        /// </summary>
        public Facade Facade
        {
            get { return View.Facade; }
            set { View.Facade = value; }
        }

        public FacadeConfigPresenter(IFacadeConfigView view) : base(view)
        {
            // Every action starts disabled, and stays disabled until a selection or edit event
            // runs ResetEnabledActions.
            View.CanUnbindActuator = false;
            View.CanRenameActuator = false;
            View.CanReplaceActuator = false;
            View.CanSwapActuator = false;
            View.CanAddComfortZone = false;
            View.CanRenameComfortZone = false;
            View.CanDeleteComfortZone = false;
            View.CanRedefineComfortZone = false;
            View.CanAddSecurityZone = false;
            View.CanRenameSecurityZone = false;
            View.CanRedefineSecurityZone = false;

            View.CancelClicked += View_CancelClicked;
            View.ActuatorSelected += View_ActuatorSelected;
            View.ActuatorDroped += View_ActuatorDroped;
            View.UnbindActuatorClicked += View_UnbindActuatorClicked;
            View.RenameActuatorClicked += View_RenameActuatorClicked;
            View.ReplaceActuatorClicked += View_ReplaceActuatorClicked;
            View.SwapActuatorClicked += View_SwapActuatorClicked;
            View.AddComfortZoneClicked += View_AddComfortZoneClicked;
            View.RenameComfortZoneClicked += View_RenameComfortZoneClicked;
            View.DeleteComfortZoneClicked += View_DeleteComfortZoneClicked;
            View.RedefineComfortZoneClicked += View_RedefineComfortZoneClicked;
            View.AddSecurityZoneClicked += View_AddSecurityZoneClicked;
            View.RenameSecurityZoneClicked += View_RenameSecurityZoneClicked;
            View.RedefineSecurityZoneClicked += View_RedefineSecurityZoneClicked;
            View.FunctionDropped += View_FunctionDropped;
            View.RemoteDropped += View_RemoteDropped;
        }

        /// <summary>
        /// Has two modes. With Ctrl held and both on the same facade, the opening is linked to the
        /// dropped actuator, and the actuator keeps its own position. Otherwise the actuator moves
        /// into the opening and joins a security zone and a comfort zone. It takes the displaced
        /// occupant's zones if there was an occupant, or else zones that are chosen or created. Any
        /// cancelled prompt returns before the model is changed.
        /// </summary>
        private void View_ActuatorDroped(IFacadeConfigView sender, Opening opening, Actuator actuator, bool IsCtrlPressed)
        {
            if (actuator == null) return;
            if (opening == null) return;
            // Dropping an actuator onto the opening it already occupies does nothing.
            if (opening.Actuator == actuator) return;

            Group secZone = null;
            Group comfZone = null;

            // An occupied opening needs confirmation. The occupant's zones are kept so the
            // incoming actuator can inherit them in the move branch.
            if (opening.Actuator != null)
            {
                if (!View.ConfirmReplaceActuator(opening.Actuator, actuator))
                    return;
                secZone = opening.Actuator.SecurityZone;
                comfZone = opening.Actuator.ComfortZone;
            }

            // If either facade check fails, a Ctrl drop falls through to the move branch.
            if( IsCtrlPressed 
                && opening.Floor.Facade != null 
                && opening.Floor.Facade == actuator.Facade )                                    // move actuator to opening
            {
                // opening with existing actuator, garantueed against the new actuator 
                if (opening.Actuator != null)                                                   // give opening a spare;
                {
                    // A linked occupant only loses its link to this opening and stays wherever
                    // else it is. An unlinked occupant is taken out of its comfort and security
                    // groups and out of the facade. Groups of other types keep it.
                    if (opening.Actuator.IsLinked)                                                  // (1) Actuator has links
                        opening.Actuator.RemoveLink(opening.Floor.Number, opening.Column);          // --> Remove in actuator the opening link
                    else                                                                            // (2) Actuator IS NO LINKED OPENING
                    {
                        var memberOf = from gr in opening.Actuator.Groups
                                       where gr.Type == GroupType.Comfort || gr.Type == GroupType.Security
                                       select gr;
                        // ToList takes a snapshot of the query over Groups first, so the loop does
                        // not enumerate it while RemoveActuator runs.
                        foreach( var gr in memberOf.ToList() )                                          // --> Delete it from its zones and the facade
                            gr.RemoveActuator(opening.Actuator, true);
                        Facade.RemoveActuator(opening.Actuator, true);
                    }
                }
                actuator.AddLinkedOpening(opening.Floor.Number, opening.Column);                // add the opening link to the actuator
            }
            else                                                                                // move opening to actuator
            {

                // 1. Identify the zones of the target opening, create them if necessary
                if (secZone == null)
                {
                    // Used only when no zone was inherited. With no security zone, one is created
                    // from this single opening, which also prompts for names. With exactly one, it
                    // is used. With several, the user picks one. A null result, from a cancel or a
                    // refusal, aborts the drop.
                    switch (Facade.SecurityZones.Count())
                    {
                        case 0:
                            var openings = new List<Opening>();
                            openings.Add(opening);
                            secZone = AddNewSecurityZone(openings);                           
                            break;
                        case 1:
                            secZone = Facade.SecurityZones.First();
                            break;
                        default:
                            secZone = View.AskSelectGroupToAddTo(Facade.SecurityZones);
                            break;
                    }
                    if (secZone == null) return;
                }

                if (comfZone == null)
                {
                    // The comfort zone must lie inside the chosen security zone and may be created
                    // there. Both zones are settled before the occupant is touched.
                    comfZone = SelectComfortZoneInSecurityZone(secZone);
                    if (comfZone == null) return;
                }

                // 2. If target opening was occupied, move it to some place where we can find it
                if (opening.Actuator != null)
                {
                    // The occupant is handled the same way as in the Ctrl branch: it is unlinked
                    // if it is linked, and otherwise removed from its zones and the facade.
                    var occupant = opening.Actuator;
                    if (occupant.IsLinked)                                  // place it in the Actuator is has links
                        occupant.RemoveLink(opening.Floor.Number, opening.Column);
                    else
                    {
                        // 2.1 Remove it from its zones and the facade
                        var oldGroups = from gr in occupant.Groups
                                        where gr.Type == GroupType.Comfort || gr.Type == GroupType.Security
                                        select gr;
                        foreach (var gr in oldGroups.ToList())
                            gr.RemoveActuator(occupant, true);
                        Facade.RemoveActuator(occupant, true);
                    }
                }

                // 3. Manage live mover group membership
                if (actuator.SecurityZone != null)
                {
                    // The actuator leaves its previous security zone before it joins the target
                    // one, and the comfort zone is handled the same way below.
                    actuator.SecurityZone.RemoveActuator(actuator, true);
                }
                secZone.AddActuator(actuator, true);

                if (actuator.ComfortZone != null)
                {
                    actuator.ComfortZone.RemoveActuator(actuator, true);
                }
                comfZone.AddActuator(actuator, true);

                // The actuator is taken off the facade, moved to the opening's column and floor
                // row, and added back. The swap handler uses the same remove, reposition, add
                // order.
                Facade.RemoveActuator(actuator, true);
                actuator.FacadeColumn = opening.Column;
                actuator.FacadeRow = opening.Floor.Number;
                Facade.AddActuator(actuator, true);
            }

            // Both modes end here. The Ctrl branch never changes zones.
            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Grows one security zone so that it holds every selected actuator. All of the zone's
        /// current members must already be selected. Selected actuators that come from other zones
        /// move into one comfort zone inside the target zone. Groups that the move would leave
        /// empty are removed after confirmation.
        /// </summary>
        private void View_RedefineSecurityZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            Group comfZone = null;
            Group secZone = null;

            // With no security zone in the selection, an error is shown. With one, it is the
            // target. With several, the user chooses.
            var count = secZones.Count();
            if (count <= 0)
            {
                View.ShowErrorNoZoneSelected();
                return;
            }
            else if (count == 1)
            {
                secZone = secZones.First();
            }
            else
            {
                secZone = View.AskSelectGroupToRedefine(secZones);
            }
            if (secZone == null) return;

            // Example: the zone holds A and B and the selection is A and C. B is not selected, so
            // the error is shown and nothing changes.
            foreach (var a in secZone.Actuators)
            {
                if (!actuators.Contains(a))
                {
                    View.ShowErrorRedefineSecUnboundActuators();
                    return;
                }
            }

            // Example: the selection is A, B and C, the target holds A, and zone S2 holds B and C.
            // S2 is fully covered and is removed. The newcomers are B and C, and any comfort zone
            // whose members are all among B and C is removed too.
            var otherSecurityZones = secZones.Where(sz => sz != secZone && ContainsAllGroupActuators(actuators, sz));
            var newActuators = actuators.Where(a => a.SecurityZone != secZone).ToList();
            var otherComfortZones = comfZones.Where(cz => ContainsAllGroupActuators(newActuators, cz));
            var toRemove = otherSecurityZones.Union(otherComfortZones);

            if (toRemove.Count() > 0 && !View.ConfirmRemoveEmptyGroups(toRemove))
                return;

            // The comfort zone is chosen, or created, before any membership change, so a cancel
            // here leaves the model as it was.
            if (newActuators.Count > 0)
            {
                comfZone = SelectComfortZoneInSecurityZone(secZone);
                if (comfZone == null)
                    return;
            }

            Facade.BuCo.AddActuatorsToGroup(actuators, secZone);

            // Newcomers leave their old comfort zone before joining the comfort zone chosen inside
            // the target security zone.
            foreach (var a in newActuators)
            {
                if (a.ComfortZone != null)
                    a.ComfortZone.RemoveActuator(a, true);
            }

            if (newActuators.Count > 0)
                secZone.BuCo.AddActuatorsToGroup(newActuators, comfZone);
            
            // Removing a group from its BuCo's Groups collection deletes it from the model.
            foreach (var gr in toRemove)
            {
                gr.BuCo.Groups.Remove(gr);
            }

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Renames one security zone in the selection, asking the user which one when there are
        /// several. The new name must pass GetZoneName's checks for empty and duplicate names.
        /// </summary>
        private void View_RenameSecurityZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            Group secZone = null;
            if (secZones.Count() <= 0)
            {
                View.ShowErrorNoZoneSelected();
                return;
            }
            else if (secZones.Count() == 1)
            {
                secZone = secZones.First();
            }
            else
            {
                secZone = View.AskSelectGroupToRedefine(secZones);
                if (secZone == null) return;
            }

            // The current name is passed as the default, and GetZoneName runs it through
            // GenerateGroupID to build the suggested name.
            string name = GetZoneName(GroupType.Security, secZone.Name);
            if (name == null) return;
            secZone.Name = name;

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Builds a new security zone from the openings currently selected in the view.
        /// </summary>
        private void View_AddSecurityZoneClicked(IFacadeConfigView sender)
        {
            AddNewSecurityZone(sender.SelectedOpenings.ToList());
        }

        /// <summary>
        /// Creates a security zone and one comfort zone inside it from the given openings. Both
        /// names are asked for before anything is created. It returns null, with no change, on an
        /// empty list, a declined confirmation or a cancelled name. The drop handler relies on that
        /// null to abort.
        /// </summary>
        private Group AddNewSecurityZone(List<Opening> selectedOpenings)
        {
            if (selectedOpenings.Count <= 0) return null;

            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            var existingZones = new List<Group>();
            // Collects every comfort or security group whose members are all selected. Example:
            // comfort zone Z holds only A and the selection is A and B, so Z is listed. The new
            // zones take those actuators, which would leave Z empty.
            foreach (var gr in comfZones.Union(secZones))
            {
                if (ContainsAllGroupActuators(actuators, gr))
                    existingZones.Add(gr);
            }

            if (existingZones.Count() > 0 && !View.ConfirmRemoveEmptyGroups(existingZones))
                return null;

            string name = GetZoneName(GroupType.Security);
            if (name == null) return null;

            string comfZoneName = GetZoneName(GroupType.Comfort);
            if (comfZoneName == null)
                return null;
            Group secZone = Facade.CreateSecurityZone(selectedOpenings, name);
            // The comfort zone gets the actuator of each given opening, through Opening.Actuator.
            Facade.CreateComfortZone(secZone, selectedOpenings.Select(o => o.Actuator), comfZoneName);

            // Covered groups are removed only after the new zones exist.
            foreach (Group c in existingZones)
            {
                Facade.BuCo.Groups.Remove(c);
            }

            View.Facade = Facade;
            ResetEnabledActions();

            return secZone;
        }

        /// <summary>
        /// Makes one comfort zone's membership match the selection. All of its current members must
        /// be selected. The selected actuators are added, members outside the selection are
        /// removed, and other comfort zones left fully covered are deleted after confirmation.
        /// </summary>
        private void View_RedefineComfortZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            Group comfZone = null;
            if (comfZones.Count() <= 0)
            {
                View.ShowErrorNoZoneSelected();
                return;
            }
            else if (comfZones.Count() == 1)
            {
                comfZone = comfZones.First();
            }
            else
            {
                comfZone = View.AskSelectGroupToRedefine(comfZones);
                if (comfZone == null) return;
            }

            // This is the same membership rule as for security zones: a zone whose member is not
            // selected cannot be redefined.
            if (!comfZone.Actuators.All(a => actuators.Contains(a)))
            {
                View.ShowErrorRedefineComfUnboundActuators();
                return;
            }

            // The target zone is excluded here, because it always contains only selected
            // actuators.
            var toRemove = comfZones.Where(cz => cz != comfZone && ContainsAllGroupActuators(actuators, cz));

            if (toRemove.Count() > 0 && !View.ConfirmRemoveEmptyGroups(toRemove))
                return;

            Facade.BuCo.AddActuatorsToGroup(actuators, comfZone);
            var removeActuators = comfZone.Actuators.Where(a => !actuators.Contains(a)).ToList();
            Facade.BuCo.RemoveActuatorsFromGroup(removeActuators, comfZone);
            foreach (Group c in toRemove)
            {
                c.BuCo.Groups.Remove(c);
            }

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Deletes the selected comfort zones, which may lie in at most one security zone. The user
        /// picks another comfort zone in that security zone to take over their actuators. If the
        /// removal is not confirmed, the model is unchanged, but the view is still refreshed.
        /// </summary>
        private void View_DeleteComfortZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            if (secZones.Count() > 1)
            {
                View.ShowErrorComfortSecurityZoneOverlap();
                return;
            }

            if (View.ConfirmRemoveGroups(comfZones))
            {
                // The zones being deleted are left out of the choices, so the actuators cannot be
                // handed back to one of them.
                var comfZone = View.AskSelectGroupToTakeOver(secZones.First().ChildGroups.Except(comfZones));
                if (comfZone == null)
                    return;

                // ToList takes a snapshot of all the actuators before AddActuator moves them.
                foreach (var a in comfZones.SelectMany(c => c.Actuators).ToList())
                {
                    comfZone.AddActuator(a, true);
                }
                foreach (Group c in comfZones)
                {
                    Facade.BuCo.Groups.Remove(c);
                }
            }

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Renames one selected comfort zone, asking the user which one when there are several. The
        /// current name is the basis for the suggestion.
        /// </summary>
        private void View_RenameComfortZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            Group comfZone = null;
            if (comfZones.Count() <= 0)
            {
                View.ShowErrorNoZoneSelected();
                return;
            }
            else if (comfZones.Count() == 1)
            {
                comfZone = comfZones.First();
            }
            else
            {
                comfZone = View.AskSelectGroupToRedefine(comfZones);
                if (comfZone == null) return;
            }

            string name = GetZoneName(GroupType.Comfort, comfZone.Name);
            if (name == null) return;
            comfZone.Name = name;

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Creates a comfort zone from the selected actuators inside their single security zone. At
        /// least one actuator is needed, and it fails if the selection spans several security zones
        /// or none. Comfort zones the new zone would leave empty are removed after confirmation.
        /// </summary>
        private void View_AddComfortZoneClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            if (actuators.Count() <= 0)
            {
                View.ShowErrorNoOpeningsSelected();
                return;
            }
            if (secZones.Count() > 1)
            {
                View.ShowErrorComfortSecurityZoneOverlap();
                return;
            }

            var existingComfZones = new List<Group>();
            foreach (var cz in comfZones)
            {
                if (ContainsAllGroupActuators(actuators, cz))
                {
                    existingComfZones.Add(cz);
                }
            }
            if (existingComfZones.Count() > 0 && !View.ConfirmRemoveEmptyGroups(existingComfZones))
                return;

            // This is null when none of the selected actuators belongs to a security zone.
            var secZone = secZones.FirstOrDefault();
            if (secZone == null)
            {
                View.ShowErrorNoSecurityZoneFound();
                return;
            }

            string comfZoneName = GetZoneName(GroupType.Comfort);
            if (comfZoneName == null) return;
            Facade.CreateComfortZone(secZone, actuators, comfZoneName);

            foreach (Group c in existingComfZones)
            {
                Facade.BuCo.Groups.Remove(c);
            }

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Exchanges two selected actuators: their facade position, their security and comfort zone
        /// memberships and their linked openings. Exactly two distinct actuators are required.
        /// </summary>
        private void View_SwapActuatorClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);
            if (actuators.Count() != 2)
            {
                View.ShowErrorSwapNumActuators();
                return;
            }
            var act1 = actuators.First();
            var act2 = actuators.First(a => a != act1);

            // Actuator 1's position, links and zones are captured first, because they are
            // overwritten before actuator 2 takes them.
            var column1 = act1.FacadeColumn;
            var row1 = act1.FacadeRow;

            var links1 = act1.LinkedOpeningsString;
            var links2 = act2.LinkedOpeningsString;

            var c1 = act1.SecurityZone;
            var d1 = act1.ComfortZone;

            // Mover group changes
            act1.FacadeColumn = act2.FacadeColumn;
            act1.FacadeRow = act2.FacadeRow;
            // Actuator 1 leaves its zones and joins actuator 2's. Actuator 2 is still a member of
            // its zones at that point, so act2.SecurityZone and act2.ComfortZone still name them
            // when it leaves next.
            c1.RemoveActuator(act1, true);
            d1.RemoveActuator(act1, true);
            act2.SecurityZone.AddActuator(act1, true);
            act2.ComfortZone.AddActuator(act1, true);

            act2.FacadeColumn = column1;
            act2.FacadeRow = row1;
            act2.SecurityZone.RemoveActuator(act2, true);
            act2.ComfortZone.RemoveActuator(act2, true);
            c1.AddActuator(act2, true);
            d1.AddActuator(act2, true);

            // Both actuators are removed from the facade before either is added back with its new
            // position.
            Facade.RemoveActuator(act1, true);
            Facade.RemoveActuator(act2, true);
            Facade.AddActuator(act1, true);
            Facade.AddActuator(act2, true);

            // Links are exchanged through their string form.
            act1.LinkedOpeningsString = links2;
            act2.LinkedOpeningsString = links1;
            
            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Replacement of exactly one selected actuator is handed to the main presenter.
        /// </summary>
        private void View_ReplaceActuatorClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);
            if (actuators.Count() != 1)
            {
                View.ShowErrorReplaceNumActuators();
                return;
            }
            App.MainPresenter.ReplaceActuator(App.MainPresenter.View, actuators.First());
        }

        /// <summary>
        /// Asks repeatedly until the user cancels, which returns with no change, or gives a name
        /// that is not empty and not used by another actuator in the BuCo. Keeping the actuator's
        /// own current name is accepted. An empty name shows the zone-name-empty error.
        /// </summary>
        private void View_RenameActuatorClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);
            if (actuators.Count() != 1)
            {
                View.ShowErrorRenameNumActuators();
                return;
            }

            var act = actuators.First();
            string newName;
            while (true)
            {
                newName = View.AskNewActuatorName(act);
                if (newName == null) return;
                if (newName.Length == 0) View.ShowErrorZoneNameEmpty();
                else if (!Facade.BuCo.Actuators.Any(a => a.Name == newName && a != act)) break;
                else View.ShowErrorActuatorNameExists();
            }
            act.Name = newName;

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Takes every selected actuator off the facade and out of its comfort and security groups.
        /// Any such group left with no actuators is deleted. Example: comfort zone Z holds only A,
        /// so unbinding A removes Z.
        /// </summary>
        private void View_UnbindActuatorClicked(IFacadeConfigView sender)
        {
            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);

            foreach (var actuator in actuators)
            {
                Facade.RemoveActuator(actuator, true);
                var memberOf = actuator.Groups.Where(gr => gr.Type == GroupType.Comfort || gr.Type == GroupType.Security).ToList();
                foreach (var gr in memberOf)
                {
                    gr.RemoveActuator(actuator, true);
                    if (gr.Actuators.Count() == 0)
                        Facade.BuCo.Groups.Remove(gr);
                }
            }

            View.Facade = Facade;
            ResetEnabledActions();
        }

        /// <summary>
        /// Returns to the facade overview and raises a facade selection for this presenter's
        /// facade.
        /// </summary>
        private void View_CancelClicked(IFacadeConfigView sender)
        {
            App.MainPresenter.ShowFacades();
            SelectionEvents.TriggerFacadeSelected(View, new List<Facade>() { View.Facade });
        }

        /// <summary>
        /// A selection change needs only a recount of the enabled actions.
        /// </summary>
        private void View_ActuatorSelected(IFacadeConfigView sender, Opening actuator, bool IsShiftPressed, bool IsCtrlPressed)
        {
            ResetEnabledActions();
        }

        /// <summary>
        /// Adds a copy of the dropped function, not the dropped instance. A comfort function goes
        /// to the actuator's comfort zone and a security function to its security zone. Any other
        /// type, or a missing zone, does nothing. The edit dialog opens only when AddFunction
        /// returns true.
        /// </summary>
        private void View_FunctionDropped(object sender, FunctionActuatorArgs e)
        {
            Function function = e.function.Clone();
            Group group = null;
            if (e.function.Type == FunctionType.Comfort)
            {
                group = e.actuator.ComfortZone;
            }
            else if (e.function.Type == FunctionType.Security)
            {
                group = e.actuator.SecurityZone;
            }

            if (group != null && group.AddFunction(function))
            {
                var presenter = App.Container.Resolve<FunctionSettingsPresenter>();
                presenter.ShowEditFunctionDialog(App.MainPresenter.View, group, function);
            }
        }

        /// <summary>
        /// Associates the dropped remote with the target object. Its settings dialog opens only for
        /// a single drop, not during a bulk operation.
        /// </summary>
        private void View_RemoteDropped(object sender, RemoteDropArgs e)
        {
            RemotesConfigPresenter configPresenter = App.MainPresenter.RemotesPresenter;
            configPresenter.RemoteAssociated(e.remote, (IModelObject)e.remoteOrGroup, false);
            if (!e.isBulkOperation)
            {
                configPresenter.Show(App.MainPresenter.View, e.remote);
            }
        }

        #region Group add/remove convenience

        /// <summary>
        /// Returns a comfort zone inside secZone, or null if the user cancels or secZone is null or
        /// not a security zone. A single child group is used if it is a comfort zone. With several
        /// children the user chooses. With no suitable child, a new comfort group is created under
        /// secZone from a name the user enters.
        /// </summary>
        private Group SelectComfortZoneInSecurityZone(Group secZone)
        {
            if (secZone == null)
                return null;

            if (secZone.Type != GroupType.Security)
                return null;

            Group comfZone = null;
            int count = secZone.ChildGroups.Count();
            if (count == 1)
            {
                comfZone = secZone.ChildGroups.FirstOrDefault(g => g.Type == GroupType.Comfort);
            }
            else if (count > 1)
            {
                comfZone = View.AskSelectGroupToAddTo(secZone.ChildGroups);
                if (comfZone == null) return null;
            }

            if (comfZone == null)
            {
                string name = GetZoneName(GroupType.Comfort);
                if (name == null) return null;
                
                comfZone = Facade.BuCo.CreateGroup(name, GroupType.Comfort, secZone);
            }
            return comfZone;
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// Prompts until the name is not empty and no BuCo group of the same type already uses it,
        /// and returns null on cancel. The suggestion is GenerateGroupID applied to defaultName, or
        /// to the resource default name when defaultName is null. Types other than Security and
        /// Comfort throw ArgumentException.
        /// </summary>
        private string GetZoneName(GroupType type, string defaultName = null)
        {
            switch (type)
            {
                case GroupType.Security:
                case GroupType.Comfort:
                    string zoneName = null;
                    IEnumerable<Group> existingGroups = null;
                    do
                    {
                        if (type == GroupType.Comfort)
                        {
                            zoneName = View.AskComfortZoneName(Facade.BuCo.GenerateGroupID(defaultName ?? Resources.strDefaultComfortZoneName));
                            existingGroups = Facade.BuCo.ComfortGroups;
                        }
                        else if (type == GroupType.Security)
                        {
                            zoneName = View.AskSecurityZoneName(Facade.BuCo.GenerateGroupID(defaultName ?? Resources.strDefaultSecurityZoneName));
                            existingGroups = Facade.BuCo.SecurityGroups;
                        }
                        if (zoneName == null) return null;
                        else if (zoneName.Length == 0) View.ShowErrorZoneNameEmpty();
                        else if (existingGroups.Any(g => g.Name == zoneName)) View.ShowErrorZoneNameExists();
                        else break;
                    }
                    while (true);
                    return zoneName;
                default:
                    throw new ArgumentException("GetZoneName only supports Security or Comfort zones");
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns true when every member of the group appears in the given actuators. A group with
        /// no actuators returns true, so it is treated as covered and offered for removal.
        /// </summary>
        private bool ContainsAllGroupActuators(IEnumerable<Actuator> actuators, Group group)
        {
            foreach (Actuator a in group.Actuators)
            {
                if (!actuators.Contains(a))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Derives each action's enabled state from the distinct counts in the current selection.
        /// Example: two actuators in one comfort zone and one security zone enable swap, unbind,
        /// comfort rename and delete, and security rename, but disable actuator rename and replace.
        /// </summary>
        private void ResetEnabledActions()
        {
            int actCount = 0;
            int comfCount = 0;
            int secCount = 0;

            IEnumerable<Actuator> actuators;
            IEnumerable<Group> comfZones, secZones;
            GetSelectionObjects(View.SelectedOpenings, out actuators, out comfZones, out secZones);
            actCount = actuators.Count();
            comfCount = comfZones.Count();
            secCount = secZones.Count();

            View.CanUnbindActuator = actCount > 0;
            View.CanRenameActuator = actCount == 1;
            View.CanReplaceActuator = actCount == 1;
            View.CanSwapActuator = actCount == 2;
            View.CanAddComfortZone = actCount > 0;
            View.CanRenameComfortZone = comfCount == 1;
            View.CanDeleteComfortZone = comfCount == 1;
            View.CanRedefineComfortZone = actCount > 0 && !(secCount > 1);
            View.CanAddSecurityZone = actCount > 0;
            View.CanRenameSecurityZone = secCount == 1;
            View.CanRedefineSecurityZone = actCount > 0;
        }

        /// <summary>
        /// Skips empty openings and returns each actuator and each non-null zone once. An actuator
        /// linked to several selected openings is counted once. The lists are local and are not
        /// changed after this, so the returned sequences stay fixed.
        /// </summary>
        private void GetSelectionObjects(IEnumerable<Opening> selected, out IEnumerable<Actuator> actuators, out IEnumerable<Group> comfortZones, out IEnumerable<Group> securityZones)
        {
            List<Group> comfGroups = new List<Group>();
            List<Group> secGroups = new List<Group>();
            List<Actuator> actuatorList = new List<Actuator>();
            foreach (var a in selected)
            {
                if (a.Actuator != null)
                {
                    actuatorList.Add(a.Actuator);

                    if (a.Actuator.ComfortZone != null) comfGroups.Add(a.Actuator.ComfortZone);
                    if (a.Actuator.SecurityZone != null) secGroups.Add(a.Actuator.SecurityZone);
                }
            }
            actuators = actuatorList.Distinct();
            comfortZones = comfGroups.Distinct();
            securityZones = secGroups.Distinct();
        }

        /// <summary>
        /// After the base handling, the controller from the presenter's Configuration property is
        /// passed to the view.
        /// </summary>
        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Controller = Configuration.Controller;
        }
        #endregion
    }
}
