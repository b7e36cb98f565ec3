/*
 * Runs the side panel of the facade configuration screen: a tree of facades, zones and functions,
 * a functions library, an actuators toolbox, and standard and web remotes toolboxes. The
 * constructor wires drag and drop. Each drop target pairs an Accepts method, which picks the
 * allowed effect, with a Drop method, which either changes the model itself or passes the drop on
 * to DropHandler, RemoteAssociation or an event subscriber. Selection stays in step with other
 * views through the static SelectionEvents, and this view ignores events it raised itself. Setting
 * Configuration fills the library, picks the tree level and installs the command bindings. Delete,
 * remote-control commands and double-clicks are only raised as events here for subscribers to
 * carry out.
 */
using AnimeoGUIControls;
using BuCoClient.EventHandlers;
using BuCoClient.Properties;
using BuCoClient.ViewModels;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Utilities;
using Utilities.DnD;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for FacadeConfigSideView.xaml
    /// </summary>
    public partial class FacadeConfigSideView : ViewBase, IFacadeConfigSideView, IDropObjectProvider
    {
        /// <summary>
        /// Backing field for Configuration; the setter moves the unassigned-actuators change
        /// subscription from the old value to the new one.
        /// </summary>
        private Configuration configuration;
        /// <summary>
        /// Backing delegates for the custom events declared below; each handler checks for null
        /// before invoking, so raising with no subscribers does nothing.
        /// </summary>
        private StatusSideViewGroupFunctionAction _functionActivated;
        private StatusSideViewGroupFunctionAction _groupActivated;
        private StatusSideViewGroupFunctionAction _FunctionRemoved;
        private StatusSideViewGroupFunctionMoveAction _statusSideViewMoveMultiFunction;
        private EventHandler _AddRemoteControl;
        private EventHandler _AddRemoteControlWEB;
        private EventHandler _RemoveRemoteControl;
        private EventHandler _RemoveRemoteControlWEB;
        private EventHandler _ReplaceRemoteControl;
        private StatusSideViewGroupAction _FacadeRemoved;
        /// <summary>
        /// Set through UnbindedActuators, which raises change notices for two property names.
        /// </summary>
        private IEnumerable<Actuator> unbindedActuators;
        /// <summary>
        /// Receives drops on groups and on actuators that this view does not handle itself.
        /// </summary>
        private ModelObjectDropHandler dropHandler;

        public FacadeConfigSideView()
        {
            InitializeComponent();

            // Bindings in the markup resolve against this view's own properties, such as
            // RemotesViewModel, WebRemotesViewModel and UnbindedActuators.
            DataContext = this;

            // The library is a drag source with this view as provider, so GetDropObject builds the
            // dragged payload. Copy means a dragged library function is copied, not moved out of
            // the library.
            var dropSource = new DragSource(FunctionsCtrl, this);
            dropSource.Effects = DragDropEffects.Copy;
            dropSource.CaptureMouse = false;

            // The facades tree is both a drop target here and a drag source below.
            var dropTargetFacadesCtrl = new DropTarget(FacadesCtrl);
            dropTargetFacadesCtrl.Accepts = FacadesCtrlAccepts;
            dropTargetFacadesCtrl.Drop = FacadesCtrlDrop;

            // Tree items can be linked to remotes or copied elsewhere, so both effects are
            // offered.
            var dropSourceFacadesCtrl = new DragSource(FacadesCtrl, this);
            dropSourceFacadesCtrl.Effects = DragDropEffects.Link | DragDropEffects.Copy;
            dropSourceFacadesCtrl.CaptureMouse = false;

            // Both remotes toolboxes share the same accept and drop rules; which remote is the
            // target comes from the item under the pointer.
            var dropTargetRemotesToolBox = new DropTarget(RemotesToolBox);
            dropTargetRemotesToolBox.Accepts = RemotesToolboxAccepts;
            dropTargetRemotesToolBox.Drop = RemotesToolboxDrop;

            var dropTargetRemotesToolBoxWEB = new DropTarget(RemotesToolBoxWEB);
            dropTargetRemotesToolBoxWEB.Accepts = RemotesToolboxAccepts;
            dropTargetRemotesToolBoxWEB.Drop = RemotesToolboxDrop;

            // The actuators toolbox reuses the facades tree's accept rules. Within those rules it
            // only takes actuator collections in a facade-based configuration.
            var dropTargetActToolBox = new DropTarget(ActuatorsToolBox);
            dropTargetActToolBox.Accepts = FacadesCtrlAccepts;
            dropTargetActToolBox.Drop = ActToolBoxDrop;

            // These static selection events are how this view learns about selections made in
            // other views.
            SelectionEvents.FacadeSelected += events_FacadeSelected;
            FacadesCtrl.ItemSelected += FacadesCtrl_ItemSelected;
            SelectionEvents.ActuatorSelected += SelectionEvents_ActuatorSelected;
            SelectionEvents.GroupSelected += SelectionEvents_GroupSelected;
        }

        ~FacadeConfigSideView()
        {
            // Detaches the same four handlers the constructor attached.
            SelectionEvents.FacadeSelected -= events_FacadeSelected;
            FacadesCtrl.ItemSelected -= FacadesCtrl_ItemSelected;
            SelectionEvents.ActuatorSelected -= SelectionEvents_ActuatorSelected;
            SelectionEvents.GroupSelected -= SelectionEvents_GroupSelected;
        }

        /// <summary>
        /// Each read builds a new view model over the current Configuration; false selects the
        /// standard remotes. The Configuration setter raises a change notice for this name so
        /// bindings fetch a fresh instance.
        /// </summary>
        public RemotesViewModel RemotesViewModel
        {
            get
            {
                return new RemotesViewModel(Configuration, false);
            }
        }

        public RemotesViewModel WebRemotesViewModel
        {
            get
            {
                // Same as RemotesViewModel, but true selects the web remotes.
                return new RemotesViewModel(Configuration, true);
            }
        }

        /// <summary>
        /// Chooses the drop effect for the facades tree and the actuators toolbox from the dragged
        /// object and the element under the pointer. Any case not matched returns None. While a
        /// drag hovers, it also expands tree nodes so their children can be reached.
        /// </summary>
        private DragDropEffects FacadesCtrlAccepts(DropEventArgs e)
        {
            if (e.Obj != null)
            {
                var f = e.Obj.Object as Function;
                if (f != null)
                {
                    // An item whose data is itself a UI element is never a valid drop spot.
                    if (e.OriginalSenderElement.DataContext is FrameworkElement)
                        return DragDropEffects.None;
                    // A facade or a name-to-zones pair is only expanded on hover; the node itself
                    // never takes a function, only the zones or functions inside it.
                    if (e.OriginalSenderElement.DataContext is Facade)
                    {
                        FacadesCtrl.Expand(e.OriginalSenderElement.DataContext);
                        return DragDropEffects.None;
                    }
                    if (e.OriginalSenderElement.DataContext is KeyValuePair<string, List<Group>>)
                    {
                        FacadesCtrl.Expand(e.OriginalSenderElement.DataContext);
                        return DragDropEffects.None;
                    }
                    // Dropping over a function targets that function's owning group. For example,
                    // a comfort function hovering over a function that sits in a comfort group
                    // gets Copy.
                    var g = e.OriginalSenderElement.DataContext as Group;
                    var fu = e.OriginalSenderElement.DataContext as Function;
                    if (fu != null)
                    {
                        g = fu.OwnerGroup;
                    }
                    if (g != null)
                    {
                        FacadesCtrl.Expand(g);
                        // Comfort functions only go to comfort zones, and security functions
                        // only to security zones.
                        if ((f.Type == FunctionType.Comfort && g.Type == GroupType.Comfort)
                         || (f.Type == FunctionType.Security && g.Type == GroupType.Security))
                            return DragDropEffects.Copy;
                    }
                    return DragDropEffects.None;
                }

                // A remote can be linked to a group, which is also expanded, or to an actuator;
                // anything else falls through.
                var r = e.Obj.Object as Remote;
                if (r != null)
                {
                    var dst = e.OriginalSenderElement.DataContext as IModelObject;
                    if (dst != null)
                    {
                        if (dst is Group)
                        {
                            FacadesCtrl.Expand(dst);
                            return DragDropEffects.Link;
                        }
                        if (dst is Actuator)
                        {
                            return DragDropEffects.Link;
                        }
                    }
                }

                // A multi-selection is accepted only when every item is an actuator.
                var multiArr = e.Obj.Object as IEnumerable<IModelObject>;
                if (multiArr != null)
                {
                    if (multiArr.All(o => o is Actuator))
                    {
                        // A group-based setup moves actuators only into a comfort group. A
                        // facade-based setup moves them only back onto the actuators toolbox.
                        if ((Configuration.Type == ConfigurationType.GroupBased &&
                            e.OriginalSenderElement.DataContext is ComfortGroup)
                            || (Configuration.Type == ConfigurationType.FacadeBased && e.SenderElement == ActuatorsToolBox))
                        {
                            return DragDropEffects.Move;
                        }
                    }
                }
                // A single dragged actuator is moved only into a comfort group of a group-based
                // configuration.
                if (e.Obj.Object is Actuator && Configuration.Type == ConfigurationType.GroupBased &&
                    e.OriginalSenderElement.DataContext is ComfortGroup)
                {
                    return DragDropEffects.Move;
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Only an item whose data is a remote can take a link. It accepts actuators, groups,
        /// collections of model objects and any remote other than itself, so a remote cannot be
        /// linked to itself.
        /// </summary>
        private DragDropEffects RemotesToolboxAccepts(DropEventArgs e)
        {
            if (e.OriginalSenderElement.DataContext is Remote dst)
            {
                if (e.Obj.Object is Actuator || e.Obj.Object is Group || (e.Obj.Object is Remote && (e.Obj.Object != dst))
                    || e.Obj.Object is IEnumerable<IModelObject>)
                {
                    return DragDropEffects.Link;
                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Links the dragged object or objects to the remote under the pointer through
        /// RemoteAssociation.
        /// </summary>
        private DragDropEffects RemotesToolboxDrop(DropEventArgs e)
        {
            if (e.OriginalSenderElement.DataContext is Remote dst)
            {
                if (e.Obj.Object is IModelObject o)
                {
                    // For a single object, Link is reported only when the delegate returns true;
                    // otherwise the drop ends as None.
                    if (RemoteAssociation != null && RemoteAssociation(dst, o, false))
                    {
                        return DragDropEffects.Link;
                    }
                }

                if (e.Obj.Object is IEnumerable<IModelObject> multiObjs)
                {
                    // For example, three dragged actuators give isMultiple true for every call,
                    // while a one-item collection gives false.
                    bool isMultiple = multiObjs.Count() > 1;

                    if (RemoteAssociation != null)
                        foreach (IModelObject obj in multiObjs)
                        {
                            RemoteAssociation(dst, obj, isMultiple);
                        }
                }
            }

            // A collection drop returns None even after its items were associated.
            return DragDropEffects.None;
        }

        /// <summary>
        /// Handles drops on the facades tree. A function dropped on another function with the same
        /// name in the same group is a reorder that goes to MoveMultiFunction. Every other drop
        /// goes to DropHandler.DroppedOnGroup.
        /// </summary>
        private DragDropEffects FacadesCtrlDrop(DropEventArgs e)
        {
            if (e.Obj != null)
            {
                // The target stays null when the item under the pointer is not a model object;
                // DroppedOnGroup then receives null.
                IModelObject target = e.OriginalSenderElement.DataContext as IModelObject;

                if (e.Obj.Object is Function dragF)
                {
                    Function targetF = e.OriginalSenderElement.DataContext as Function;
                    if (targetF != null)
                    {
                        // The move case needs a different instance with the same name in the same
                        // group and at least one subscriber; otherwise the function's owner group
                        // becomes the target.
                        if ((dragF.OwnerGroup == targetF.OwnerGroup) && dragF.Name == targetF.Name &&
                            dragF != targetF && _statusSideViewMoveMultiFunction != null)
                        {
                            _statusSideViewMoveMultiFunction(this, dragF, targetF, true);
                            return DragDropEffects.Move;
                        }
                        target = targetF.OwnerGroup;
                    }
                }
                // Without a DropHandler, every drop that is not a reorder ends as None.
                if (DropHandler != null)
                    return DropHandler.DroppedOnGroup(target, e.Obj.Object);
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Drops on the actuators toolbox. When the drag comes from a FacadeConfigView, the dragged
        /// actuators are taken out of that view's facade and out of their comfort and security
        /// zones. Drags from anywhere else go to DropHandler.DroppedOnActuator with the actuator
        /// under the pointer, or null.
        /// </summary>
        private DragDropEffects ActToolBoxDrop(DropEventArgs e)
        {
            FacadeConfigView facadeView = e.Obj.Source.Provider as FacadeConfigView;   // called from FacadeConfigView

            // Within this branch only a collection made up entirely of actuators does anything;
            // other payloads fall through to None.
            if (facadeView != null)
            {
                if (e.Obj.Object is IEnumerable<IModelObject> multiObjs)
                {
                    if (multiObjs.All(obj => obj is Actuator))
                    {
                        foreach (Actuator act in multiObjs)
                        {
                            // The actuator leaves the facade first, then each of its comfort and
                            // security zones.
                            facadeView.Facade.RemoveActuator(act, true);

                            // The groups are copied with ToList so the loop does not enumerate
                            // act.Groups while removing the actuator may change it. Only
                            // comfort and security zones are touched.
                            foreach (Group g in act.Groups.Where(gr => gr.Type == GroupType.Comfort || gr.Type == GroupType.Security).ToList())
                            {
                                g.RemoveActuator(act, true);
                                // A zone left without actuators is dropped from the groups list.
                                // For example, with a zone holding A and B and both dragged back,
                                // the count is 1 after A and 0 after B, so the zone is removed.
                                if (g.Actuators.Count() == 0)
                                    facadeView.Facade.BuCo.Groups.Remove(g);
                            }
                        }
                    }
                }
            }
            else if (DropHandler != null)
                return DropHandler.DroppedOnActuator(e.OriginalSenderElement.DataContext as Actuator, e.Obj.Object);

            // Returns None even when actuators were removed.
            return DragDropEffects.None;
        }

        /// <summary>
        /// A double-click is forwarded only when the event carries a group and someone subscribed
        /// to FunctionActivated.
        /// </summary>
        private void FacadesCtrl_FunctionDoubleClicked(object sender, FunctionEventArgs e)
        {
            if (_functionActivated != null && e.Group != null)
            {
                _functionActivated(this, e.Group, e.Function);
            }
        }

        /// <summary>
        /// Same rule as function double-click, but raises GroupActivated.
        /// </summary>
        private void FacadesCtrl_GroupDoubleClicked(object sender, FunctionEventArgs e)
        {
            if (_groupActivated != null && e.Group != null)
            {
                _groupActivated(this, e.Group, e.Function);
            }
        }

        /// <summary>
        /// Publishes the toolbox's actuator selection to other views;
        /// SelectionEvents_ActuatorSelected ignores it here because the sender is this view, so the
        /// selection does not loop.
        /// </summary>
        private void ToolBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionEvents.TriggerActuatorSelected(this, ActuatorsToolBox.SelectedItems.OfType<Actuator>());
        }

        /// <summary>
        /// Handles Delete on the tree. A selected function is checked first, then a facade. After a
        /// Yes confirmation, only the matching event is raised, and subscribers do the actual
        /// removal.
        /// </summary>
        private void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Function f = FacadesCtrl.SelectedItem as Function;
            if (f != null)
            {
                var res = System.Windows.MessageBox.Show(this.GetString("strRemoveFunction", f.FullName),
                                                            this.GetString("strDeleteTitle"),
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Warning);
                if (res == MessageBoxResult.Yes)
                {
                    if (_FunctionRemoved != null)
                        _FunctionRemoved(this, f.OwnerGroup, f);
                }
            }
            else
            {
                Facade fac = FacadesCtrl.SelectedItem as Facade;
                if (fac != null)
                {
                    var res = System.Windows.MessageBox.Show(this.GetString("strRemoveFacade", fac),
                                                                this.GetString("strDeleteTitle"),
                                                                MessageBoxButton.YesNo,
                                                                MessageBoxImage.Warning);
                    if (res == MessageBoxResult.Yes)
                    {
                        if (_FacadeRemoved != null)
                            _FacadeRemoved(this, fac);
                    }
                }
            }
        }        

        /// <summary>
        /// Delete is enabled only for Admin level or above with a function or facade selected. It
        /// reads Configuration.Controller, and the binding exists only after a configuration has
        /// been set.
        /// </summary>
        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Configuration.Controller.UserLevel >= ZalnoTo.UserLevel.Admin && (FacadesCtrl.SelectedItem is Function || FacadesCtrl.SelectedItem is Facade));
        }

        /// <summary>
        /// Turns a tree selection into a shared selection event. A facade is published as a facade
        /// selection, a group as itself and a function as its owner group; any other item publishes
        /// nothing.
        /// </summary>
        private void FacadesCtrl_ItemSelected(object sender, GenericEventArgs<IModelObject> e)
        {
            if (e.Object is Facade facade)
            {
                SelectionEvents.TriggerFacadeSelected(this, new List<Facade>() { facade });
            }
            else
            {
                Group grp = e.Object as Group;
                if (grp == null)
                {
                    if (e.Object is Function fun)
                    {
                        grp = fun.OwnerGroup;
                    }
                }

                if (grp != null)
                {
                    SelectionEvents.TriggerGroupSelected(this, new List<Group>() { grp });
                }
            }
        }

        private void events_FacadeSelected(IView view, IEnumerable<Facade> facades)
        {
            // Only selections from other views are applied, so this view's own events do not echo
            // back.
            if (view != this)
            {
                // Each selected facade is expanded one level before it is selected, so its zones
                // become visible.
                foreach (var group in facades)
                    FacadesCtrl.ExpandAll(group, 1);

                FacadesCtrl.SelectedItems = facades.Cast<IModelObject>();
            }
        }

        private void SelectionEvents_ActuatorSelected(IView view, IEnumerable<Actuator> actuators)
        {
            if (view != this)
            {
                // Mirrors another view's actuator selection in the toolbox.
                ActuatorsToolBox.SelectedItems = actuators.Cast<IModelObject>();
            }
        }

        private void SelectionEvents_GroupSelected(IView view, IEnumerable<Group> groups)
        {
            if (view != this)
            {
                // Mirrors another view's group selection in the tree.
                FacadesCtrl.SelectedItems = groups.Cast<IModelObject>();
            }
        }

        private void ToolBox_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A double-click in a toolbox runs the Properties command on the element clicked.
            ApplicationCommands.Properties.Execute(null, e.OriginalSource as IInputElement);
        }

        private void chkBoxUnAssignedMotor_Clicked(object sender, RoutedEventArgs e)
        {
            // Refreshing the default view runs CollectionViewSource_Filter again under the new
            // checkbox state.
            var defaultView = CollectionViewSource.GetDefaultView(ActuatorsToolBox.Content);
            defaultView.Refresh();
        }

        /// <summary>
        /// Checks a rename before it is applied. Keeping the same name cancels without a message,
        /// and a name the object rejects through CanRename shows a message and cancels; any other
        /// name goes ahead.
        /// </summary>
        private void Item_Renaming(object sender, RenamingArgs e)
        {
            var e1 = e.OriginalSource as EditableLabel;
            var o = e1.DataContext as IModelObject;
            if (o.Name == e.NewName) { e.Cancel = true; return; };

            if (!o.CanRename(e.NewName))
            {
				var res = MessageBox.Show(Application.Current.MainWindow, Properties.Resources.strNameAlreadyExist, Properties.Resources.strRenameTitle,
						MessageBoxButton.OK, MessageBoxImage.Exclamation);

                e.Cancel = true;
            }
        }

        #region Add remote control

        private void CmdAdd(object sender, RoutedEventArgs e)
        {
            // Adding is not done here; subscribers to AddRemoteClicked do it.
            if (_AddRemoteControl != null)
                _AddRemoteControl(this, e);
        }

        private void CmdAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add, replace and delete for remotes are disabled while the view is read-only.
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Replace remote control

        private void CmdReplace(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ReplaceRemoteControl != null)
                _ReplaceRemoteControl(this, e);
        }

        private void CmdReplace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Delete remote control

        private void CmdDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (_RemoveRemoteControl != null)
                _RemoveRemoteControl(this, e);
        }

        private void CmdDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Remove Motor command
        private void CmdRemoveMotor(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CmdRemoveMotor_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }
        #endregion

        #region Add remote control

        private void CmdAddWEB(object sender, RoutedEventArgs e)
        {
            // Web counterpart of CmdAdd, raising AddRemoteWebClicked.
            if (_AddRemoteControlWEB != null)
                _AddRemoteControlWEB(this, e);
        }

        private void CmdAdd_CanExecuteWEB(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Replace remote control

        private void CmdReplaceWEB(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ReplaceRemoteControl != null)
                _ReplaceRemoteControl(this, e);
        }

        private void CmdReplace_CanExecuteWEB(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Delete remote control

        private void CmdDeleteWEB(object sender, ExecutedRoutedEventArgs e)
        {
            // Web counterpart of CmdDelete, raising RemoveRemoteWebClicked.
            if (_RemoveRemoteControlWEB != null)
                _RemoveRemoteControlWEB(this, e);
        }

        private void CmdDelete_CanExecuteWEB(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }

        #endregion

        #region Remove Motor command
        private void CmdRemoveMotorWEB(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CmdRemoveMotor_CanExecuteWEB(object sender, CanExecuteRoutedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Runs whenever the unassigned group's actuators change, so the toolbox's unassigned-only
        /// filter is applied again.
        /// </summary>
        private void BuCo_ActuatorGroupChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            var view = CollectionViewSource.GetDefaultView(ActuatorsToolBox.Content) as ListCollectionView;
            if (view != null)
            {
                view.Refresh();
            }
        }

        #region Public

        public Configuration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                // Unsubscribes from the old configuration's unassigned actuators before swapping,
                // so the old collection no longer refreshes this view.
                if (configuration != null && Configuration.BuCo != null)
                {
                    ((INotifyCollectionChanged)configuration.BuCo.UnassingedGroup.Actuators).CollectionChanged -= BuCo_ActuatorGroupChange;
                }
                configuration = value;

                if (configuration != null)
                {
                    // The library lists only functions that are not always assigned, since those
                    // need no manual drag.
                    FunctionsCtrl.Library = new BindableQueryCollection<Function>(configuration.BuCo.FunctionsLibrary,
                                                                                   f => !f.AlwaysAssigned);

                    // Group-based setups show the security zones. Facade-based setups show the
                    // facades tree.
                    FacadesCtrl.View = Configuration.Type == ConfigurationType.GroupBased
                                                            ? FacadesTreeControl.ViewLevel.Group
                                                            : FacadesTreeControl.ViewLevel.Facade;
                    ((INotifyCollectionChanged)configuration.BuCo.UnassingedGroup.Actuators).CollectionChanged += BuCo_ActuatorGroupChange;

                    // Bindings are cleared before being added so that assigning a configuration
                    // again does not stack duplicate bindings. The Wink binding is added ahead of
                    // the full manual-control set.
                    ActuatorsToolBox.CommandBindings.Clear();
                    ActuatorsToolBox.CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink,
                                                                                             Configuration.Controller, ActuatorsToolBox));
                    ActuatorsToolBox.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Configuration.Controller, ActuatorsToolBox));



                    RemotesToolBox.CommandBindings.Clear();
                    RemotesToolBox.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Configuration.Controller, RemotesToolBox));

                    RemotesToolBoxWEB.CommandBindings.Clear();
                    RemotesToolBoxWEB.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Configuration.Controller, RemotesToolBoxWEB));

                    FacadesCtrl.CommandBindings.Clear();
                    // The delete binding connects the Delete command to OnDeleteCommand and
                    // CanDelete.
                    FacadesCtrl.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnDeleteCommand, CanDelete));
                }

                // Raised even when the value is null; the two remotes view models are rebuilt the
                // next time a binding reads them.
                Changed("Configuration");
                Changed("RemotesViewModel");
                Changed("WebRemotesViewModel");
            }
        }

        /// <summary>
        /// Raised when a function is double-clicked
        /// </summary>
        public event StatusSideViewGroupFunctionAction FunctionActivated
        {
            add
            {
                _functionActivated += value;
            }
            remove
            {
                _functionActivated -= value;
            }
        }

        /// <summary>
        /// Raised when a group is double-clicked
        /// </summary>
        public event StatusSideViewGroupFunctionAction GroupActivated
        {
            add
            {
                _groupActivated += value;
            }
            remove
            {
                _groupActivated -= value;
            }
        }

        /// <summary>
        /// Raised when a function is removed
        /// </summary>
        public event StatusSideViewGroupFunctionAction FunctionRemoved
        {
            add
            {
                _FunctionRemoved += value;
            }
            remove
            {
                _FunctionRemoved -= value;
            }
        }

        /// <summary>
        /// Raised when a function is dropped onto another function of the same name in the same group
        /// </summary>
        public event StatusSideViewGroupFunctionMoveAction MoveMultiFunction
        {
            add
            {
                _statusSideViewMoveMultiFunction += value;
            }
            remove
            {
                _statusSideViewMoveMultiFunction -= value;
            }
        }

        public event EventHandler AddRemoteClicked
        {
            add
            {
                _AddRemoteControl += value;
            }
            remove
            {
                _AddRemoteControl -= value;
            }
        }

        public event EventHandler AddRemoteWebClicked
        {
            add
            {
                _AddRemoteControlWEB += value;
            }
            remove
            {
                _AddRemoteControlWEB -= value;
            }
        }

        public event EventHandler RemoveRemoteClicked
        {
            add
            {
                _RemoveRemoteControl += value;
            }
            remove
            {
                _RemoveRemoteControl -= value;
            }
        }

        public event EventHandler RemoveRemoteWebClicked
        {
            add
            {
                _RemoveRemoteControlWEB += value;
            }
            remove
            {
                _RemoveRemoteControlWEB -= value;
            }
        }

        public event EventHandler ReplaceRemoteClicked
        {
            add
            {
                _ReplaceRemoteControl += value;
            }
            remove
            {
                _ReplaceRemoteControl -= value;
            }
        }

        public event StatusSideViewGroupAction FacadeRemoved
        {
            add
            {
                _FacadeRemoved += value;
            }
            remove
            {
                _FacadeRemoved -= value;
            }
        }
        public void ExpandFacade(Facade facade)
        {
            // Expands the given facade two levels deep, deeper than the one level used when
            // another view selects facades.
            FacadesCtrl.ExpandAll(facade, 2);
        }

        public IEnumerable<Actuator> UnbindedActuators
        {
            get
            {
                return unbindedActuators;
            }
            set
            {
                // Also raises a notice for the name Actuators, so bindings on that name refresh
                // too.
                unbindedActuators = value;
                Changed("UnbindedActuators");
                Changed("Actuators");
            }
        }

        /// <summary>
        /// Called with a remote, an object and whether the object is part of a multi-drop; its
        /// boolean result decides whether a single drop reports Link.
        /// </summary>
        public RemoteAssociationDelegate RemoteAssociation { get; set; }

        #endregion

        /// <summary>
        /// Asks whether to copy the function into the group and returns true only for Yes.
        /// </summary>
        public bool AskCopyFunction(Function function, Group group)
        {
            return System.Windows.MessageBox.Show(
                this.GetString("strCopyFunction", function.FullName, group.Name),
                this.GetString("strCopyFunctionTitle"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Setting it raises a change notice; while it is null, group and actuator drops end as
        /// None.
        /// </summary>
        public ModelObjectDropHandler DropHandler
        {
            get
            {
                return dropHandler;
            }
            set
            {
                dropHandler = value;
                Changed("DropHandler");
            }
        }

        /// <summary>
        /// Builds the drag payload. A library entry that pairs a name with a list of functions
        /// carries the whole list; a model object carries itself; anything else carries null.
        /// </summary>
        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            if (originalSourceElement != null && originalSourceElement.DataContext is KeyValuePair<string, List<Function>>)
            {
                var f = ((KeyValuePair<string, List<Function>>)originalSourceElement.DataContext).Value;
                return new DropObject(source, f);
            }
            if (originalSourceElement != null && originalSourceElement.DataContext is IModelObject)
            {
                return new DropObject(source, originalSourceElement.DataContext);
            }
            return new DropObject(source, null);
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Actuator act = e.Item as Actuator;
            // With the checkbox unchecked, every actuator passes; when checked, only unassigned
            // ones pass. An indeterminate (null) state also filters, because null does not equal
            // false.
            e.Accepted = this.chkBoxUnAssignedMotor.IsChecked == false
                         || act.IsUnassigned;
        }
    }
}
