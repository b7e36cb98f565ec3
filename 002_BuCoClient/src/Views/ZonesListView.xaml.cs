/*
 * Code-behind for a WPF view with four list views: local zones, actuators, comfort zones and
 * security zones. Each list is set up as a drag source whose payload comes from GetDropObject, and
 * as a drop target with its own accept and drop callbacks. Drops of remotes onto remotes or
 * actuators are screened here by type checks. Group drops, remote assignment, zone creation and
 * deletion are passed to DropHandler, and with no handler set these paths return None or do
 * nothing. Command bindings exist only once Controller is assigned, and IsConfigurationDisabled is
 * re-raised whenever DropHandler or IsReadOnly changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;
using Utilities.DnD;
using BuCoClient.EventHandlers;
using AnimeoGUIControls;

namespace BuCoClient.Views
{
    public partial class ZonesListView : ViewBase, IZonesListView, ISelection, IDropObjectProvider
    {
        private IBuCoController controller;
        private BuCo buCo;
        private ModelObjectDropHandler dropHandler;

        /// <summary>
        /// A view with no DropHandler counts as disabled, so bindings against this property treat a
        /// missing handler like a read-only handler.
        /// </summary>
        public bool IsConfigurationDisabled
        {
            get { return DropHandler == null || DropHandler.IsConfigurationDisabled; }
        }

        /// <summary>
        /// Ties command bindings to one specific list, so a command acts on that list's selection
        /// instead of whichever list has focus; items that are not IModelObject are filtered out.
        /// </summary>
        public class SelectionHelper : ISelection
        {
            private ListView listView;

            public SelectionHelper(ListView lv)
            {
                this.listView = lv;
            }

            public IEnumerable<IModelObject> SelectedItems
            {
                get { return listView.SelectedItems.OfType<IModelObject>(); }
            }
        }

        public ZonesListView()
        {
            this.InitializeComponent();
            DataContext = this;

            // drag source initialization
            DragSource ZoneSourceLoc = new DragSource(this.lstviewLocalZones, this);
            ZoneSourceLoc.Effects = DragDropEffects.Copy | DragDropEffects.Link;
            ZoneSourceLoc.CaptureMouse = false;
            DragSource ZoneSourceAct = new DragSource(this.lstviewActuators, this);
            ZoneSourceAct.Effects = DragDropEffects.Copy | DragDropEffects.Link;
            ZoneSourceAct.CaptureMouse = false;
            // Only the comfort zone list also offers Move; the other three lists allow just Copy
            // and Link.
            DragSource ZoneSourceCom = new DragSource(this.lstviewComfortZones, this);
            ZoneSourceCom.Effects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
            ZoneSourceCom.CaptureMouse = false;
            DragSource ZoneSourceSec = new DragSource(this.lstviewSecurityZones, this);
            ZoneSourceSec.Effects = DragDropEffects.Copy | DragDropEffects.Link;
            ZoneSourceSec.CaptureMouse = false;

            // drop target initialization
            DropTarget dtActuator = new DropTarget(this.lstviewActuators);
            // Actuators accept remotes, local zones accept other manual controls, and both group
            // lists share the same handler-backed callbacks.
            dtActuator.Accepts = DnDAcceptsActuator;
            dtActuator.Drop = DnDDropActuator;

            DropTarget dtLocZone = new DropTarget(this.lstviewLocalZones);
            dtLocZone.Accepts = DnDAcceptsRemote;
            dtLocZone.Drop = DnDDropRemote;

            DropTarget dtCom = new DropTarget(this.lstviewComfortZones);
            dtCom.Accepts = DnDAcceptsGroup;
            dtCom.Drop = DnDDropGroup;

            DropTarget dtSec = new DropTarget(this.lstviewSecurityZones);
            dtSec.Accepts = DnDAcceptsGroup;
            dtSec.Drop = DnDDropGroup;

            // common
            PropertyChanged += new PropertyChangedEventHandler(ZonesListView_PropertyChanged);
        }

        public IBuCoController Controller
        {
            set
            {
                controller = value;
                // Clearing first keeps repeated controller assignments from stacking duplicate
                // bindings. The security list also gets New Comfort Zone and Delete, the comfort
                // list gets Delete, and the actuator list gets an extra Wink binding.
                lstviewSecurityZones.CommandBindings.Clear();
                lstviewSecurityZones.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(controller, new SelectionHelper(lstviewSecurityZones)));
                lstviewSecurityZones.CommandBindings.Add(new System.Windows.Input.CommandBinding(ZonesControl.NewComfortZoneCmd, OnNewComfortZoneCmd, CanNewComfortZone));
                lstviewSecurityZones.CommandBindings.Add(new System.Windows.Input.CommandBinding(ApplicationCommands.Delete, OnDeleteCommand, CanDelete));

                lstviewComfortZones.CommandBindings.Clear();
                lstviewComfortZones.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(controller, new SelectionHelper(lstviewComfortZones)));
                lstviewComfortZones.CommandBindings.Add(new System.Windows.Input.CommandBinding(ApplicationCommands.Delete, OnDeleteCommand, CanDelete));

                lstviewLocalZones.CommandBindings.Clear();
                lstviewLocalZones.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(controller, new SelectionHelper(lstviewLocalZones)));

                lstviewActuators.CommandBindings.Clear();
                lstviewActuators.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(controller, new SelectionHelper(lstviewActuators)));
                lstviewActuators.CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, controller, new SelectionHelper(lstviewActuators)));

                Changed("Controller");
            }
            get { return controller; }
        }
        public BuCo BuCo
        {
            set { buCo = value; Changed("BuCo"); }
            get { return buCo; }
        }
        public ModelObjectDropHandler DropHandler
        {
            // IsConfigurationDisabled is derived from the handler, so it must be announced
            // together with it.
            set { dropHandler = value; Changed("DropHandler"); Changed("IsConfigurationDisabled"); }
            get { return dropHandler; }
        }

        public IEnumerable<IModelObject> SelectedItems
        {
            get
            {
                // The result is non-null only when the focused element is a ListView itself; if
                // focus sits on anything else, the cast gives null and so does this property.
                IInputElement focused = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as ListView;
                return GetSelecteItems(focused as ListView);
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, for a missing list, so callers must test for null.
        /// </summary>
        private static IEnumerable<IModelObject> GetSelecteItems(ListView listView)
        {
            if (listView != null)
                return listView.SelectedItems.OfType<IModelObject>();

            return null;
        }

        #region IDropObjectProvider Member
        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            // originalSourceElement is the element under the pointer, and its DataContext is the
            // item being dragged. If several items are selected, the whole selection is copied
            // into a list. Otherwise only the item under the pointer is dragged, even if it is not
            // the selected one.
            IEnumerable<IModelObject> listSelectedItems = GetSelecteItems(sourceElement as ListView);
            // check needed to have the drag'n'drop behavior work for multiple selected items only in the intended cases
            if (!IsReadOnly && originalSourceElement.DataContext is IModelObject)
            {
                if (listSelectedItems.Count() > 1)
                    return new DropObject(source, listSelectedItems.ToList());
                else
                    return new DropObject(source, originalSourceElement.DataContext);
            }

            // In read-only mode, or when the element under the pointer is not a model object, the
            // drag carries a null payload.
            return new DropObject(source, null);
        }
		#endregion


		#region IDropTarget Member
		/// <summary>
		/// The target item must be a manual control. A single dragged control is linked unless it
		/// is the target itself; for example, dropping remote A onto remote B gives Link, and A
		/// onto A gives None.
		/// </summary>
		private DragDropEffects DnDAcceptsRemote(DropEventArgs e)
        {
            // ignore drops from own store
            IManualControl remote = e.OriginalSenderElement.DataContext as IManualControl;
            if (remote != null)
            {
                IManualControl dragged = e.Obj.Object as IManualControl;
                if (dragged != null && dragged != remote)
                    return DragDropEffects.Link;
                else
                {
                    // multiple dragged objects
                    IEnumerable<IModelObject> ienum = e.Obj.Object as IEnumerable<IModelObject>;
                    if (ienum != null)
                        if (ienum.Any(i => !ReferenceEquals(i, dragged)))
                            return DragDropEffects.Link;
                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Accepts only onto an actuator item, and only when the payload is a Remote or a list
        /// holding at least one Remote.
        /// </summary>
        private DragDropEffects DnDAcceptsActuator(DropEventArgs e)
        {
            Actuator actuator = e.OriginalSenderElement.DataContext as Actuator;
            if (actuator != null)
            {
                if (e.Obj.Object is Remote)
                    return DragDropEffects.Link;
                else
                {
                    // multiple dragged objects: at least one remote
                    IEnumerable<IModelObject> ienum = e.Obj.Object as IEnumerable<IModelObject>;
                    if (ienum != null)
                        if (ienum.Any(i => i is Remote))
                            return DragDropEffects.Link;
                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Group acceptance is left entirely to the handler, which sees the target item and the raw
        /// payload.
        /// </summary>
        private DragDropEffects DnDAcceptsGroup(DropEventArgs e)
        {
            if (DropHandler != null)
                return DropHandler.AcceptDropOnGroup(e.OriginalSenderElement.DataContext as IModelObject, e.Obj.Object);

            return DragDropEffects.None;
        }

        /// <summary>
        /// A list payload assigns each entry to the target remote with the window shown, and gives
        /// Link if at least one assignment succeeded. If none succeeded, the single manual control
        /// check below still runs.
        /// </summary>
        private DragDropEffects DnDDropRemote(DropEventArgs e)
        {
            Remote remote = e.OriginalSenderElement.DataContext as Remote;
            if (remote != null)
            {
                //von Store, new Remotes?
                if (e.Obj.Object is IEnumerable<IModelObject>)
                {
                    bool dropped = false;
                    foreach (IModelObject i in e.Obj.Object as IEnumerable<IModelObject>)
                        if (AssignRemote(i, remote, true))	// show window multiple!
                            dropped = true;

                    if (dropped)
                        return DragDropEffects.Link;
                }

                // von SZtoPZ
                if (e.Obj.Object is IManualControl && (e.Obj.Object as IManualControl) != remote) // ignore drops from own store
                {
                    if (AssignRemote(e.Obj.Object as IModelObject, remote, true))
                        return DragDropEffects.Link;
                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// For a list payload, only its Remote entries are assigned, with no window shown, and one
        /// success gives Link. A single Remote is assigned with the window shown.
        /// </summary>
        private DragDropEffects DnDDropActuator(DropEventArgs e)
        {
            Actuator actuator = e.OriginalSenderElement.DataContext as Actuator;
            if (actuator != null)
            {
                IEnumerable<IModelObject> ienum = e.Obj.Object as IEnumerable<IModelObject>;
                if(ienum != null)
                {
                    bool dropped = false;
                    foreach (Remote remote in ienum.OfType<Remote>())
                        if (AssignRemote(actuator, remote, false)) // no show window no remote multiple!
                            dropped = true;

                    if (dropped)
                        return DragDropEffects.Link;
                }

                // von SZorabove
                if (e.Obj.Object is Remote && AssignRemote(actuator, e.Obj.Object as Remote, true))
                    return DragDropEffects.Link;
            }

            return DragDropEffects.None;
        }

        private DragDropEffects DnDDropGroup(DropEventArgs e)
        {
            if (DropHandler != null)
                return DropHandler.DroppedOnGroup(e.OriginalSenderElement.DataContext as IModelObject, e.Obj.Object);

            return DragDropEffects.None;
        }

        /// <summary>
        /// Fails whenever no handler is set; otherwise the handler decides and reports success.
        /// </summary>
        private bool AssignRemote(IModelObject target, Remote remote, bool showWindow)
        {
            return DropHandler != null && DropHandler.RemoteDropped(target, remote, showWindow);
        }
        #endregion

        private void lstview_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raises the Properties command from the clicked element, so the nearest binding up
            // the element tree handles it with that target.
            System.Windows.Input.ApplicationCommands.Properties.Execute(null, e.OriginalSource as IInputElement);
        }

        private void CreateComfortZone_Click(object sender, RoutedEventArgs e)
        {
            // Asks the handler to create a security zone; does nothing without a handler.
            if (DropHandler != null)
            {
                DropHandler.CreateSecurityZone();
            }
        }

        private void OnNewComfortZoneCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Needs exactly one selected item, and it must be a SecurityGroup. The new comfort
            // zone is then selected and focused in the comfort list; a null result leaves that
            // list untouched.
            if (lstviewSecurityZones.SelectedItems.Count == 1)
            {
                SecurityGroup sec = lstviewSecurityZones.SelectedItems[0] as SecurityGroup;
                if (sec != null && DropHandler != null)
                {
                    ComfortGroup com = DropHandler.CreateComfortZone(sec);
                    if (com != null)
                    {
                        lstviewComfortZones.SelectedItem = com;
                        lstviewComfortZones.Focus();
                    }
                }
            }
        }

        private void CanNewComfortZone(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute keeps its default false unless exactly one SecurityGroup is selected.
            if (lstviewSecurityZones.SelectedItems.Count == 1)
            {
                SecurityGroup sec = lstviewSecurityZones.SelectedItems[0] as SecurityGroup;
                if (sec != null)
                    e.CanExecute = true;
            }
        }

        private void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // sender is the ListView that owns the binding, so Delete removes only that list's
            // selection; selected items that are not Group are skipped.
            ListView lv = sender as ListView;
            if (lv != null && DropHandler != null)
                DropHandler.DeleteGroups(lv.SelectedItems.OfType<Group>());
        }

        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled purely by read-only state, whatever the selection or handler.
            e.CanExecute = !IsReadOnly;
        }

        protected void ZonesListView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other properties are ignored here.
            if (e.PropertyName == "IsReadOnly")
                Changed("IsConfigurationDisabled");
        }
    }
}
