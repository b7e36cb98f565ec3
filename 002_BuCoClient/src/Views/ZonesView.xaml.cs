#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AnimeoGUIControls;
using BuCoClient.EventHandlers;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;

using Microsoft.Windows.Themes;

using Sydera.Milania.FloorPlans;

using Utilities;
using Utilities.DnD;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using FrameworkElement = System.Windows.FrameworkElement;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseButton = System.Windows.Input.MouseButton;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Point = System.Windows.Point;

#endregion

namespace BuCoClient.Views {
    public partial class ZonesView : ViewBase, IZonesView, IDropObjectProvider, IZoomableWorkArea {
        #region Fields

        /// <summary>
        /// Set only through the Configuration setter; most members below dereference it without a
        /// null check, so they must not run before a configuration is assigned.
        /// </summary>
        ZalnoTo.DomainModel.Configuration configuration;

        #endregion

        #region Zoom handling

        /// <summary>
        /// Dependency property for the zoom level for this view.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            "ZoomLevel", typeof(int), typeof(ZonesView),
            new UIPropertyMetadata(100, (d, e) => {
                // The change callback runs for every ZoomLevel write, including the one made by
                // LoadSettings, so loading a stored level also writes it straight back to the
                // settings.
                var p = (ZonesView)d;
                p.Changed("ZoomLevel");
                // Zoom levels are stored per BuCo MAC address, so each controller keeps its own
                // zoom; this needs the configuration and its BuCo to be set.
                p.PersistSettings();
            }));

        public int ZoomLevel { get { return (int)GetValue(ZoomLevelProperty); } set { SetValue(ZoomLevelProperty, value); } }

        /// <summary>
        /// Returns the enclosing <see cref="ScrollViewer"/>.
        /// </summary>
        public ScrollViewer ScrollViewer { get { return Scroll; } }

        /// <summary>
        /// The zoom manager instance.
        /// </summary>
        ZoomManager zoomManager;

        #endregion

        #region Constructur/Destructor

        public ZonesView() {
            InitializeComponent();
            DataContext = this;

            //Register Drag and Drop events & properties.
            DragSource source = new DragSource(zonesControl, this);
            source.Effects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
            source.CaptureMouse = false;

            // Drops are checked and applied through ZonesControlAccepts and ZonesControlDrop,
            // which both return None while no DropHandler is set.
            DropTarget target = new DropTarget(this);
            target.Accepts = ZonesControlAccepts;
            target.Drop = ZonesControlDrop;

            zoomManager = new ZoomManager(this);

            //Register change events
            PropertyChanged += ZonesView_PropertyChanged;

            // SelectionEvents is static, so this subscription keeps the view reachable; the
            // finalizer's unsubscribe can only run after the handler is removed elsewhere.
            SelectionEvents.GroupSelected += SelectionEvents_GroupSelected;

            Scroll.PreviewMouseDown += Scroll_MouseDown;
        }

        ~ZonesView() {
            PropertyChanged -= ZonesView_PropertyChanged;
            SelectionEvents.GroupSelected -= SelectionEvents_GroupSelected;
            Scroll.PreviewMouseDown -= Scroll_MouseDown;
        }

        /// <summary>
        /// Clicking anywhere in the scroll area whose element is not bound to a Group clears the
        /// selection; clicks on a Group leave the selection to the zones control.
        /// </summary>
        private void Scroll_MouseDown(object sender, MouseButtonEventArgs e) {
            var element = e.OriginalSource as FrameworkElement;
            if(element != null && !(element.DataContext is Group))
                zonesControl.SelectedItems = new List<IModelObject>();
        }

        private void ZonesView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // IsConfigurationDisabled depends on IsReadOnly, so its binding is refreshed whenever
            // IsReadOnly changes.
            if(e.PropertyName == "IsReadOnly") {
                Changed("IsConfigurationDisabled");
            }
        }

        /// <summary>
        /// Returns true, if the configuration is not of type instant, or if the app is readonly (due to operation mode).
        /// </summary>
        public bool IsConfigurationDisabled {
            get {
                // Throws if read before a configuration is set.
                return configuration.Type != ConfigurationType.GroupBased || IsReadOnly;
            }
        }

        #endregion

        #region Handle Events

        private EventHandler createSecurityZoneClicked;
        /// <summary>
        /// Is raised, when the user tries to create a new security zone by using the context menu.
        /// </summary>
        public event EventHandler CreateSecurityZoneClicked {
            add { createSecurityZoneClicked += value; }
            remove { createSecurityZoneClicked -= value; }
        }

        private EventHandler<GroupEventArgs> createComfortZoneClicked;
        /// <summary>
        /// Is raised, when the user tries to create a new comfort zone in a security zone by using the context menu.
        /// </summary>
        public event EventHandler<GroupEventArgs> CreateComfortZoneClicked {
            add { createComfortZoneClicked += value; }
            remove { createComfortZoneClicked -= value; }
        }

        private EventHandler<GroupEventArgs> deleteZoneClicked;
        /// <summary>
        /// Is raised, when the user clicked the "Delete Group" menu entry.
        /// </summary>
        public event EventHandler<GroupEventArgs> DeleteZoneClicked {
            add { deleteZoneClicked += value; }
            remove { deleteZoneClicked -= value; }
        }

        private EventHandler<GroupEventArgs> zoneDoubleClicked;
        /// <summary>
        /// Is raised, when the user double clicked a group
        /// </summary>
        public event EventHandler<GroupEventArgs> ZoneDoubleClicked {
            add { zoneDoubleClicked += value; }
            remove { zoneDoubleClicked -= value; }
        }

        private EventHandler<GenericEventArgs<Actuator>> actuatorDoubleClicked;

        public event EventHandler<GenericEventArgs<Actuator>> ActuatorDoubleClicked {
            add { actuatorDoubleClicked += value; }
            remove { actuatorDoubleClicked -= value; }
        }

        #endregion

        #region Dependency Properties & Nested Classes

        /// <summary>
        /// Returns the controller if a configuration is set, or null.
        /// </summary>
        public IBuCoController Controller {
            get {
                if(configuration != null)
                    return configuration.Controller;
                return null;
            }
        }

        /// <summary>
        /// Returns the BuCo object of the configuration.
        /// </summary>
        public BuCo BuCo {
            get {
                // Throws if read before a configuration is set, unlike Controller, which returns
                // null.
                return Configuration.BuCo;
            }
        }

        /// <summary>
        /// Get or set the configuration.
        /// </summary>
        public ZalnoTo.DomainModel.Configuration Configuration {
            get {
                return configuration;
            }
            set {
                configuration = value;
                // Clearing first keeps a second assignment from stacking duplicate command
                // bindings from the previous controller.
                this.CommandBindings.Clear();
                this.CommandBindings.AddRange(AnimeoGUIControls.ManualControlCommand.GetAllBindings(Configuration.Controller, zonesControl));
                this.CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, Configuration.Controller, zonesControl));
                this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnDeleteCommand, CanDelete));
                this.CommandBindings.Add(new CommandBinding(AnimeoGUIControls.ZonesControl.NewComfortZoneCmd, OnNewComfortZoneCmd, CanNewComfortZone));
                // Unassigning shares the Delete availability rule, so it is blocked while the
                // zones control is read-only.
                this.CommandBindings.Add(new CommandBinding(AnimeoGUIControls.ZonesControl.UnassignCmd, OnUnassignActuator, CanDelete));
                // Dependent properties are raised after the bindings are rebuilt so bound commands
                // already target the new controller.
                Changed("Configuration");
                Changed("BuCo");
                Changed("Controller");
                Changed("IsConfigurationDisabled");
            }
        }

        ModelObjectDropHandler dropHandler;
        public ModelObjectDropHandler DropHandler {
            get {
                return dropHandler;
            }
            set {
                dropHandler = value;
                Changed("DropHandler");
            }
        }

        #endregion

        #region Other

        /// <summary>
        /// Shows a dialog for defining a new name for a comfort zone.
        /// If the user does not cancel the dialog, the function returns the new name.
        /// </summary>
        /// <param name="defaultName">Default name in the dialog.</param>
        /// <returns>The new name, if the user did not press cancel. Otherwise null is returned.</returns>
        public string AskComfortZoneName(string defaultName) {
            var caption = Properties.Resources.strNewComfortZoneTitle;
            var newName = defaultName;
            // Loops until the user cancels or enters a name that is non-empty and not already used
            // by a comfort zone; the comparison is exact and case-sensitive, and input is limited
            // to 50 characters.
            while(InputDialog.QueryInput(App.MainPresenter.View as Window, caption, Properties.Resources.strEnterNameOfComfortZone, ref newName, 50)) {
                if(newName.Length == 0)
                    System.Windows.MessageBox.Show(Properties.Resources.strNameCannotBeEmpty, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                else if(BuCo.ComfortGroups.Any(c => c.Name.Equals(newName)))
                    System.Windows.MessageBox.Show(Properties.Resources.strNameAlreadyExist, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    return newName;
            }
            return null;
        }

        /// <summary>
        /// Shows a dialog for defining a new name for a security zone.
        /// If the user does not cancel the dialog, the function returns the new name.
        /// </summary>
        /// <param name="defaultName">Default name in the dialog.</param>
        /// <returns>The new name, if the user did not press cancel. Otherwise null is returned.</returns>
        public string AskSecurityZoneName(string defaultName) {
            var caption = Properties.Resources.strNewSecurityZoneTitle;
            var newName = defaultName;
            // Same rule as for comfort zones, checked only against existing security zone names.
            while(InputDialog.QueryInput(App.MainPresenter.View as Window, caption, Properties.Resources.strEnterSecurityZoneName, ref newName, 50)) {
                if(newName.Length == 0)
                    System.Windows.MessageBox.Show(Properties.Resources.strNameCannotBeEmpty, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                else if(BuCo.SecurityGroups.Any(s => s.Name.Equals(newName)))
                    System.Windows.MessageBox.Show(Properties.Resources.strNameAlreadyExist, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    return newName;
            }
            return null;
        }

        private void PersistSettings() {
            Settings.Default.ZonesZoomLevel[configuration.BuCo.MACAddress] = ZoomLevel;
        }

        private void LoadSettings() {
            // Falls back to 100 percent when no level is stored for this MAC address.
            ZoomLevel = Settings.Default.ZonesZoomLevel.Get(configuration.BuCo.MACAddress, 100);
        }

        #endregion

        #region Event Handlers

        private void widthSetter() {
            zonesControl.MaxWidth = 15000;
        }

        /// <summary>
        /// Gets the drag-drop object for a drag source.
        /// </summary>
        /// <param name="source">Drop source</param>
        /// <param name="sourceElement">Element that has been the drag source</param>
        /// <param name="originalSourceElement">Element that has originally been the drag source</param>
        /// <returns>An object with the data to drag, or null, if the drag shall be aborted.</returns>
        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement) {
            // Scrollbar parts are excluded so dragging a scrollbar thumb or chrome does not start
            // a model drag; a DropObject with null data is returned rather than null.
            if(!IsReadOnly && originalSourceElement.DataContext is IModelObject && !(originalSourceElement is ScrollChrome) && !(originalSourceElement is Thumb))
                return new DropObject(source, originalSourceElement.DataContext);
            else
                return new DropObject(source, null);
        }

        /// <summary>
        /// Called when the template was applied.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            widthSetter();
            // Runs after the template is applied, so a configuration must already be set here or
            // the MAC address lookup throws.
            LoadSettings();
        }

        #endregion

        #region Event Handlers

        void AddSecZone_Click(object sender, RoutedEventArgs e) {
            if(createSecurityZoneClicked != null)
                createSecurityZoneClicked(this, new EventArgs());
        }

        DragDropEffects ZonesControlAccepts(DropEventArgs e) {
            if(DropHandler != null)
                return DropHandler.AcceptDropOnGroup(e.OriginalSenderElement.DataContext as IModelObject, e.Obj.Object);
            else
                return DragDropEffects.None;
        }

        DragDropEffects ZonesControlDrop(DropEventArgs e) {
            if(DropHandler != null)
                return DropHandler.DroppedOnGroup(e.OriginalSenderElement.DataContext as IModelObject, e.Obj.Object);
            else
                return DragDropEffects.None;
        }

        void Zones_NewComfortZone(object sender, RoutedEventArgs e) {
            var fe = e.OriginalSource as FrameworkElement;
            if(fe != null) {
                Group g = fe.DataContext as Group;
                if(g != null && createComfortZoneClicked != null)
                    createComfortZoneClicked(this, new GroupEventArgs(g));
            }
        }

        void OnNewComfortZoneCmd(object sender, ExecutedRoutedEventArgs e) {
            // Exactly one selected item is required; with several items, even all security zones,
            // no comfort zone is created.
            if(zonesControl.SelectedItems.Count() == 1) {
                var sg = zonesControl.SelectedItems.FirstOrDefault() as SecurityGroup;
                if(sg != null && createComfortZoneClicked != null) {
                    createComfortZoneClicked(this, new GroupEventArgs(sg));
                }
            }
        }

        void CanNewComfortZone(object sender, CanExecuteRoutedEventArgs e) {
            if(zonesControl.SelectedItems.Count() == 1) {
                var sg = zonesControl.SelectedItems.FirstOrDefault() as SecurityGroup;
                if(sg != null)
                    e.CanExecute = true;
            }
        }

        void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e) {
            if(DropHandler != null)
                DropHandler.DeleteGroups(zonesControl.SelectedItems.OfType<Group>());
        }

        void OnUnassignActuator(object sender, ExecutedRoutedEventArgs e) {
            var actuator = e.Parameter as Actuator;
            if(actuator != null)
                actuator.IsUnassigned = true;
        }

        void CanDelete(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = !zonesControl.ReadOnly;
        }

        void CanManualCommand(object sender, CanExecuteRoutedEventArgs e) {
            if(!zonesControl.ReadOnly)
                e.CanExecute = true;
        }

        void Zones_ZoneDoubleClick(object sender, RoutedEventArgs e) {
            // The double-click routed event carries the Group itself as OriginalSource, not a
            // visual element.
            var group = e.OriginalSource as Group;
            if(group != null && zoneDoubleClicked != null)
                zoneDoubleClicked(this, new GroupEventArgs(group));
        }

        void Zones_ActuatorDoubleClick(object sender, AnimeoGUIControls.ComZoneContainer.ActuatorArgs e) {
            if(actuatorDoubleClicked != null)
                actuatorDoubleClicked(this, new GenericEventArgs<Actuator>(e.Actuator));
        }

        void SelectionEvents_GroupSelected(IView view, IEnumerable<Group> group) {
            // Also receives selections raised by this view through ViewBase_ZoneSelected.
            zonesControl.SelectedItems = group.Cast<IModelObject>();
        }

        #endregion

        #region Event Handlers from xaml

        private void ViewBase_ZoneSelected(object sender, RoutedEventArgs e) {
            SelectionEvents.TriggerGroupSelected(this, zonesControl.SelectedItems.OfType<Group>());
        }

        private void ViewBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) { }

        private void zonesControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) { }

        #endregion
    }
}
