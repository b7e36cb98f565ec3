/*
 * Shows actuators and remotes in two side list boxes, refreshes their collection views through
 * filter callbacks, and handles selection, double-click and drag-and-drop between them. Replacing
 * either collection, a filter combo, a checkbox or a selection event from another view calls
 * UpdateFilter, which re-runs FilterActuators and FilterRemotes over the default views. The field
 * combo names a public property, and the value combo is filled from that property's values across
 * both collections by the reflection helpers in FilterExtensions. Drops onto list items link
 * remotes with actuators, groups or other remotes through the main presenter's RemotesPresenter.
 */
namespace BuCoClient.Views
{
    using System;
    using Unity;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using BuCoClient.EventHandlers;
    using BuCoClient.Views.Interfaces;
    using ZalnoTo.DomainModel;
    using Utilities.DnD;
    using AnimeoGUIControls;


    /// <summary>
    /// Interaction logic for FloorplanConfigSideView.xaml
    /// </summary>
    public partial class FloorplanConfigSideView : ViewBase, IFloorplanConfigSideView, IDropObjectProvider
    {
        private IEnumerable<Actuator> actuators;
        private IEnumerable<Remote> remotes;
        private ZalnoTo.IBuCoController controller;

        #region Public Properties

        public IEnumerable<Actuator> Actuators
        {
            get { return actuators; }
            // Refreshes both lists, not only the actuator one, because the filter value options
            // and field matching draw on both collections.
            set { actuators = value; Changed("Actuators"); this.UpdateFilter(); }
        }

        public IEnumerable<Remote> Remotes
        {
            get { return remotes; }
            set { remotes = value; Changed("Remotes"); this.UpdateFilter(); }
        }

        public ZalnoTo.IBuCoController Controller
        {
            get { return controller; }
            set
            {
                // Existing bindings are cleared first so that setting the controller again does
                // not stack a second set of handlers for the same commands.
                controller = value;
                //Add command bindings
                CommandBindings.Clear();
                // Each binding gets its own SelectionHelper over ActuatorsToolBox, so manual
                // commands act on whatever actuators are selected in that list when they run.
                CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, Controller, new SelectionHelper(ActuatorsToolBox)));
                CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Controller, new SelectionHelper(ActuatorsToolBox)));
            }
        }

        
        /// <summary>
        /// helper class for method manual commands
        /// </summary>
        public class SelectionHelper : ISelection
        {
            private ListBox listBox;
            public SelectionHelper(ListBox lb) { listBox = lb; }

            #region ISelection Members

            public IEnumerable<IModelObject> SelectedItems
            {
                // Evaluated on every read, so callers see the current selection; entries that are
                // not IModelObject are dropped.
                get { return listBox.SelectedItems.OfType<IModelObject>(); }
            }

            #endregion
        }

        #endregion

        #region Construction

        public FloorplanConfigSideView()
        {
            InitializeComponent();

            
                // Hook up to the various events we will need to refresh on
                SelectionEvents.RemoteSelected += SelectionEvents_RemoteSelected;
                SelectionEvents.ActuatorSelected += SelectionEvents_ActuatorSelected;
                SelectionEvents.ActuatorRemovedFromFloorPlan += SelectionEvents_ActuatorRemovedFromFloorPlan;

                // Passing this registers the view as the IDropObjectProvider, so GetDropObject
                // decides what each drag carries; mouse capture is left off for both sources.
                DragSource dragActuatorSource = new DragSource(this.ActuatorsToolBox, this);
                DragSource dragRemotesources = new DragSource(this.RemotesToolBox, this);

                dragActuatorSource.Effects
                    = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
                dragActuatorSource.CaptureMouse = false;
                dragRemotesources.Effects
                    = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
                dragRemotesources.CaptureMouse = false;

                // Accepts is queried while hovering to choose the cursor effect, and Drop performs
                // the association once the item is released.
                var remoteDropTarget = new DropTarget(this.RemotesToolBox);
                remoteDropTarget.Accepts = RemotesToolboxAccepts;
                remoteDropTarget.Drop = RemotesToolboxDrop;

                var actuatorDropTarget = new DropTarget(this.ActuatorsToolBox);
                actuatorDropTarget.Accepts = ActuatorsToolboxAccepts;
                actuatorDropTarget.Drop = ActuatorsToolboxDrop;

        }

        ~FloorplanConfigSideView()
        {
            // Detaches the three handlers attached in the constructor.
            SelectionEvents.RemoteSelected -= SelectionEvents_RemoteSelected;
            SelectionEvents.ActuatorSelected -= SelectionEvents_ActuatorSelected;
            SelectionEvents.ActuatorRemovedFromFloorPlan -= SelectionEvents_ActuatorRemovedFromFloorPlan;
        }

        #endregion


        private void FilterActuators(object sender, FilterEventArgs e)
        {
            var actuator = e.Item as Actuator;
            // Items that are not actuators are left with their current Accepted value.
            if (actuator == null) return;

            // When the checkbox is ticked, actuators already placed on the floor plan are hidden.
            if (chkBoxOnlyAssigned.IsChecked == true && actuator.OnFloorPlan)
            {
                e.Accepted = false;
                return;
            }

            if (chkBoxFilterOnRemote.IsChecked == true)
            {
                // The remote filter combines remotes selected on the floor plan view (when that
                // view exposes ISelection) with remotes selected in this view's remote list, then
                // keeps only actuators related to any of them. Example: R1 selected with related
                // A1 and A2, so A3 is rejected. With no remote selected the set is empty and every
                // actuator is rejected.
                var presenter = App.Container.Resolve<Presenters.FloorPlanPresenter>();
                var selection = presenter.View as AnimeoGUIControls.ISelection;
                if (selection != null)
                {
                    // build a list form floorplan and config view
                    var remoteDevices = (from x in selection.SelectedItems.OfType<Remote>().Union(this.RemotesToolBox.SelectedItems.OfType<Remote>())
                                         select from actuators in x.RelatedItems.OfType<Actuator>()
                                                select actuators).SelectMany(a => a);
                    if (!remoteDevices.Contains(actuator))
                    {
                        e.Accepted = false;
                        return;
                    }
                }
            }

            // Runs FilterBy over the whole Actuators collection for each item checked, then
            // accepts the item only if it appears in the result.
            var filter = FilterFieldCombo.SelectedValue as string;
            if (!String.IsNullOrEmpty(filter))
            {
                e.Accepted = (Actuators.FilterBy(filter, FilterValueCombo.SelectedValue as string)).Contains(actuator);
            }
        }

        private void FilterRemotes(object sender, FilterEventArgs e)
        {
            var remote = e.Item as Remote;
            if (remote == null) return;
            // Remotes only go through the field/value filter; the assignment and remote-selection
            // checks apply to actuators alone.
            var filter = FilterFieldCombo.SelectedValue as string;
            if (!String.IsNullOrEmpty(filter))
            {
                e.Accepted = (Remotes.FilterBy(filter, FilterValueCombo.SelectedValue as string)).Contains(remote);
            }

        }

        public void UpdateFilter()
        {
            UpdateFilter(false);
        }

        public void UpdateFilter(bool OnlyActuators)
        {
            // Refresh re-runs the Filter callbacks; a list without an ItemsSource has no default
            // view and is skipped.
            var view = CollectionViewSource.GetDefaultView(ActuatorsToolBox.ItemsSource);
            if (view != null)
            {
                view.Refresh();
            }
            // Passing true refreshes only the actuator list, for events that can change only
            // actuator filtering.
            if (!OnlyActuators)
            {
                view = CollectionViewSource.GetDefaultView(RemotesToolBox.ItemsSource);
                if (view != null)
                {
                    view.Refresh();
                }
            }
        }

        private void UpdateFilterCombos()
        {
            // Guards against being called before FilterValueCombo exists.
            if (FilterValueCombo != null)
            {
                var filter = FilterFieldCombo.SelectedValue as string;
                if (!String.IsNullOrEmpty(filter))
                {
                    // Union removes duplicates across both collections, for example actuator
                    // values "1","2" and remote value "2" give "1","2". Selecting index 0 fires
                    // the value combo's SelectionChanged, which refreshes both lists.
                    FilterValueCombo.ItemsSource = Actuators.GetPossibleFilterValues(filter).Union(Remotes.GetPossibleFilterValues(filter));
                    FilterValueCombo.SelectedIndex = 0;
                }
                else
                {
                    // No field chosen clears the value list, and FilterActuators/FilterRemotes
                    // then skip the field filter.
                    FilterValueCombo.ItemsSource = null;
                }
            }
        }


        void SelectionEvents_RemoteSelected(IView view, Remote remote)
        {
            // A remote selected here changes only the actuator filter, so only actuators refresh;
            // a selection from another view refreshes both lists.
            UpdateFilter(view==this);
        }

        void SelectionEvents_ActuatorSelected(IView view, IEnumerable<Actuator> remote)
        {
            // Actuator selections raised by this view itself are ignored.
            if (view!=this)
                UpdateFilter(true);
        }

        void SelectionEvents_ActuatorRemovedFromFloorPlan(IView view, IEnumerable<Actuator> actuators)
        {
            if (view != this)
                UpdateFilter(true);
        }


        private void chkBoxFilterOnRemote_Click(object sender, RoutedEventArgs e)
        {
            UpdateFilter(true);
        }


        private void RemotesToolBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forwards only the first newly added remote, or null when the change only removed
            // items.
            SelectionEvents.TriggerRemoteSelected(this, e.AddedItems.OfType<Remote>().FirstOrDefault());
        }

        private void FilterFieldCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilterCombos();
        }

        private void FilterValueCombo_DropDownOpened(object sender, EventArgs e)
        {
            // Rebuilds the value list on every open so it reflects the current collections, which
            // also resets the selection to the first value.
            UpdateFilterCombos();
        }

        private void FilterValueCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilter(false);
        }

        private void ActuatorsToolBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionEvents.TriggerActuatorSelected(this, ActuatorsToolBox.SelectedItems.OfType<Actuator>());
        }

        #region Drag and Drop

        private DragDropEffects RemotesToolboxAccepts(DropEventArgs e)
        {
            //only accept drops that are on floorplan remotes
            //and with dragged objects of type actuator or group or a remote that is not
            //the one we drop it on

            var remote = e.OriginalSenderElement.DataContext as Remote;
            // The target remote comes from the item under the cursor; dropping on empty list space
            // yields no DataContext remote and is refused.
            if (remote != null)
            {
                if ((e.Obj.Object is Actuator) || (e.Obj.Object is Group)
                    || ((e.Obj.Object is Remote) && e.Obj.Object != remote))
                    return DragDropEffects.Link;            
            }
            return DragDropEffects.None;
        }


        private DragDropEffects RemotesToolboxDrop(DropEventArgs e)
        {
            var remote = e.OriginalSenderElement.DataContext as Remote;
            if (remote != null)
            {
                var moveObject = e.Obj.Object as IModelObject;
                // The association result decides the effect: on success the remote's details are
                // shown and Link is reported, otherwise None.
                if (App.MainPresenter.RemotesPresenter.RemoteAssociated(remote, moveObject, false))
                {
                    App.MainPresenter.RemotesPresenter.Show(App.MainPresenter.View,remote);
                    return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;
        }

        private DragDropEffects ActuatorsToolboxAccepts(DropEventArgs e)
        {
            // Only remotes dropped onto an actuator item are accepted.
            var remote = e.OriginalSenderElement.DataContext as Actuator;
            if (remote != null)
            {
                if (e.Obj.Object is Remote)
                    return DragDropEffects.Link;
            }
            return DragDropEffects.None;
        }


        private DragDropEffects ActuatorsToolboxDrop(DropEventArgs e)
        {
            var remote = e.OriginalSenderElement.DataContext as Actuator;
            if (remote != null)
            {
                var dropRemote = e.Obj.Object as Remote;
                if (dropRemote != null)
                    if (App.MainPresenter.RemotesPresenter.RemoteAssociated(dropRemote, remote, false))
                    {
                        App.MainPresenter.RemotesPresenter.Show(App.MainPresenter.View,dropRemote);
                        return DragDropEffects.Link;
                    }
            }
            return DragDropEffects.None;
        }



        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            // A DataContext that is itself a FrameworkElement gives a null payload, which every
            // Accepts check here refuses.
            return new DropObject(
                source,
                //only move the datacontext for actuators but not for the combobox stuff
                originalSourceElement.DataContext is FrameworkElement ? null : originalSourceElement.DataContext
                );
        }

        #endregion

        private void ToolBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //only called if logout... otherwise this is done in floorplan details
            ApplicationCommands.Properties.Execute(null, e.OriginalSource as IInputElement);
        }
    }



    #region Filtering

    internal static class FilterExtensions
    {
        public static IEnumerable<string> GetPossibleFilterValues<T>(this IEnumerable<T> coll, string filterField)
            where T : class
        {
            var type = typeof(T);
            // Looks up a public property by name on the static type T, not on each item's runtime
            // type; an unknown name yields an empty sequence.
            var pi = type.GetProperty(filterField);

            if (pi != null)
            {
                foreach (var v in coll)
                {
                    string value = Convert.ToString(pi.GetValue(v, null)); ;
                    // Null and empty values are skipped and duplicates are kept here; callers
                    // remove them with Union.
                    if (String.IsNullOrEmpty(value))
                        continue;
                    yield return value;
                }
            }
        }

        public static IEnumerable<T> FilterBy<T>(this IEnumerable<T> coll, string filterField, string value)
        {
            var type = typeof(T);
            var pi = type.GetProperty(filterField);

            foreach (var v in coll)
            {
                // An unknown property name lets every item through unfiltered.
                if (pi == null)
                {
                    yield return v;
                    continue;
                }
                var av = Convert.ToString(pi.GetValue(v, null)); ;
                // Convert.ToString turns a null property into an empty string, so a null property
                // matches only an empty filter value, not a null one; the comparison is exact and
                // case-sensitive.
                if (String.Equals(av, value))
                    yield return v;

            }
        }

    }

    public class FilterField
    {
        public FilterField()
        {
        }

        public string DisplayName { get; set; }

        public string Field { get; set; }
    }

    #endregion
}
