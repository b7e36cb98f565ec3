/*
 * Provides the floor plan screen: adding, re-importing, renaming and deleting per-floor drawings,
 * selecting and removing items on the drawing, and drag-and-drop linking of remotes to other model
 * objects. One popup with Add and Edit tabs is driven by two toggle buttons whose Checked and
 * Unchecked handlers keep only one tab active and hide the popup once both are off. Selecting a
 * floor binds the shown plan's zoom and design mode two-way to this view, then restores a zoom
 * level stored per controller and floor name, and every later zoom change is written back. The
 * Controller setter rebuilds all command bindings, and the Delete command routes to OnCmdRemove
 * and CanRemove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Microsoft.Win32;
using Sydera.Milania.FloorPlans;
using Utilities.DnD;
using IDrawingLocation = ZalnoTo.DomainModel.IDrawingLocation;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for FloorPlanView.xaml
    /// </summary>
    public partial class FloorPlanView : ViewBase, IFloorPlanView, ISelection, IZoomableWorkArea, IDropObjectProvider, IDesignView
    {
        public FloorPlanView()
        {
            InitializeComponent();
            // XAML bindings resolve against the view's own properties, such as Floors, Scaling and
            // ZoomLevel.
            DataContext = this;
            Scaling = 1;
            zoomManager = new ZoomManager(this);

            // Drags start from the floor plan holder with a Link effect, and GetDropObject
            // supplies what they carry.
            var ds = new DragSource(floorPlanHolder as FrameworkElement, this)
                         {
                             CaptureMouse = false,
                             Effects = DragDropEffects.Link
                         };
            var dt = new DropTarget(floorPlanHolder)
                         {
                             Accepts = DnDAccepts,
                             Drop = DnDDrop
                         }; 
        }
        #region UI Event Handlers
        private void AddFloorButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless both a file and a floor name are given.
            if (!string.IsNullOrEmpty(FloorPlanFileAdd.Text) && !string.IsNullOrEmpty(FloorPlanAdd.Text))
            {
                // Floor names are matched case-insensitively under the current culture, so
                // "Ground" and "ground" count as the same floor; on a match the popup stays open
                // with its input kept.
                if (FloorPlanManager.FloorPlans.Any(f => f.FloorName.Equals(FloorPlanAdd.Text, StringComparison.CurrentCultureIgnoreCase)))
                {
                    MessageBox.Show(String.Format(Properties.Resources.strFloorAlreadyHasAFloorPlan, FloorPlanAdd.Text), Properties.Resources.strFloorplanImportTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                addDrawingPopup.Visibility = Visibility.Hidden;
                ProgressIndicator.Show();
                AddFloorButton.IsChecked = false;
                // The callback selects the imported plan in the combo box and raises a change for
                // CurrentFloorPlan so bindings pick up the new drawing.
                FloorPlanManager.Import(FloorPlanFileAdd.Text, FloorPlanAdd.Text, 
                    a =>
                    {
                        comboFloors.SelectedItem = a;
                        Changed("CurrentFloorPlan");
                    }, Scaling, ImportBW);
                FloorPlanAdd.Text = "";
                FloorPlanFileAdd.Clear();
                editTabs.SelectedIndex = 0;
                // Scaling and black-and-white go back to their defaults (1 and off) so the next
                // import does not inherit this one's options.
                Scaling = 1;
                ImportBW = false;
                Changed("Floors");
                ProgressIndicator.Hide();
            }
        }

        private void BrowseFloorPlan_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Filter = string.Format("{0} (*.DXF, *.DWG, *.JPG)|*.dxf;*.dwg;*.jpg", Properties.Resources.strAutoCadFilesFilter) };
            // One handler serves both browse buttons, and the sender decides whether the path goes
            // to the Edit tab (OrgFile) or the Add tab's file box.
            if(dlg.ShowDialog() == true)
            {
                if (sender == BrowseFloorPlan)
                {
                    OrgFile = dlg.FileName;
                } 
                else if (sender == BrowseFloorPlanAdd)
                {
                   FloorPlanFileAdd.Text = dlg.FileName; 
                }
            }
        }
             
        private void FloorPlanCancel_Click(object sender, RoutedEventArgs e)
        {
            addDrawingPopup.Visibility = Visibility.Hidden;
            AddFloorButton.IsChecked = false;
            EditFloorButton.IsChecked = false;
            FloorPlanFileAdd.IsEnabled = false;
            FloorPlanFileAdd.Text = null;
        }

        /// <summary>
        /// ScrollViewer is computed from CurrentFloorPlan, so its change is raised before anything
        /// else.
        /// </summary>
        private void comboFloors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed("ScrollViewer");
            if(CurrentFloorPlan != null)
            {
                // Two-way bindings keep the plan's zoom and design mode in step with this view's
                // ZoomLevel and IsLayoutMode.
                CurrentFloorPlan.SetBinding(Sydera.Milania.FloorPlans.FloorPlan.ZoomLevelProperty, new Binding("ZoomLevel") { Source = this, Mode = BindingMode.TwoWay });
                CurrentFloorPlan.SetBinding(Sydera.Milania.FloorPlans.FloorPlan.IsDesignModeProperty, new Binding("IsLayoutMode") { Source = this, Mode = BindingMode.TwoWay });
                Changed("Floors");
                // Runs after the bindings so the restored zoom flows into the newly bound plan.
                LoadSettings();
                // Copies the plan's current import settings into the edit fields;
                // EditFloorButton_Click compares against these to decide whether a re-import is
                // needed.
                ScalingEdit = CurrentFloorPlan.ScaleFactor;
                OrgFile = CurrentFloorPlan.OriginalFile;

                FloorPlanEdit.Text = CurrentFloorPlan.FloorName;
                if(comboFloors.HasItems)
                {
                    DeleteFloorButton.IsEnabled = true;
                    EditFloorButton.IsEnabled = true;
                }
                else
                {
                    DeleteFloorButton.IsEnabled = false;
                    EditFloorButton.IsEnabled = false;
                }
            }
        }

        private void EditFloorButton_Click(object sender, RoutedEventArgs e)
        {
            if(CurrentFloorPlan != null)
            {
                bool refresh = false;

                // IF original file, scaling or b/w changed -> reimport picture
                if (OrgFile != CurrentFloorPlan.OriginalFile || ScalingEdit != CurrentFloorPlan.ScaleFactor || BwBoxEdit.IsChecked != CurrentFloorPlan.IsBlackAndWhite )
                {
                            // The existence check uses the path in FloorPlanFileEdit; when it
                            // fails only a message is shown, and refresh stays false unless the
                            // name also changed.
                            if (!File.Exists(FloorPlanFileEdit.Text))
                            {
                                MessageBox.Show(Properties.Resources.strFileDoesNotExist, Properties.Resources.strFloorplanImportTitle);
                            }
                            else
                            {
                                addDrawingPopup.Visibility = Visibility.Hidden;
                                ProgressIndicator.Show();
                                // The old drawing is cleared and zoom reset to 100 before
                                // importing, and the floor plan cache is refreshed afterwards.
                                CurrentFloorPlan.ClearDrawing();
                                CurrentFloorPlan.ZoomLevel = 100;

                                // Import's result decides whether the popup is closed below.
                                refresh = CurrentFloorPlan.Import(FloorPlanFileEdit.Text, ScalingEdit, BwBoxEdit.IsChecked.Value);
                                FloorPlanManager.CacheFloorplans();

                                Changed("Floors");
                                ProgressIndicator.Hide();
                            }
                }

                // IF name changed -> rename
                if(!string.IsNullOrEmpty(FloorPlanEdit.Text) && CurrentFloorPlan.FloorName != FloorPlanEdit.Text)
                {
                    CurrentFloorPlan.FloorName = FloorPlanEdit.Text;
                    refresh = true;
                }
                
                // Closes the popup only after a successful re-import or a rename; otherwise it
                // stays open for correction.
                if(refresh)
                {
                    addDrawingPopup.Visibility = Visibility.Hidden;
                    AddFloorButton.IsChecked = false;
                    EditFloorButton.IsChecked = false;
                    FloorPlanFileAdd.IsEnabled = false;
                    FloorPlanFileAdd.Text = null;

                    if (comboFloors.HasItems)
                    {
                        DeleteFloorButton.IsEnabled = true;
                        EditFloorButton.IsEnabled = true;
                    }
                }
            }
        }
        
        private void FloorPlanDelete_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes and both toggles are released whether or not deletion is confirmed.
            addDrawingPopup.Visibility = Visibility.Hidden;
            AddFloorButton.IsChecked = false;
            EditFloorButton.IsChecked = false;
            if(MessageBox.Show(String.Format(Properties.Resources.strRemoveFloorplanConfirm, CurrentFloorPlan.ToString()), Properties.Resources.strRemoveFloorPlanTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                FloorPlanManager.Remove(CurrentFloorPlan);
                // After removal the first remaining floor becomes selected.
                comboFloors.SelectedIndex = 0;
                Changed("Floor");
            }

            // Delete and Edit are disabled once no floors are left.
            if (!comboFloors.HasItems)
            {
                DeleteFloorButton.IsEnabled = false;
                EditFloorButton.IsEnabled = false;
            }
        }

        private void FloorPlan_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var fp = e.OriginalSource as FloorPlanItem;
            if (fp != null)
            {
                // For an actuator, every actuator currently selected is published, not just the
                // clicked one, and the remote check is skipped.
                var a = fp.DataContext as Actuator;
                if (a != null)
                {
                    SelectionEvents.TriggerActuatorSelected(this, SelectedItems.OfType<Actuator>());
                    return;
                }

                var r = fp.DataContext as Remote;
                if (r != null)
                {
                    SelectionEvents.TriggerRemoteSelected(this, r);
                }
            }
        }

        private void CanRemove(object sender, CanExecuteRoutedEventArgs e)
        {
            // In read-only mode CanExecute is left at its default, which keeps Delete unavailable.
            if (!IsReadOnly)
            {
                e.CanExecute = SelectedItems.Count() > 0;
            }
        }

        private void OnCmdRemove(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentFloorPlan != null)
            {
                // Loops over a copy of the selection so removing items does not alter the sequence
                // being looped over.
                var selItems = new List<FloorPlanItem>(CurrentFloorPlan.canvas.SelectedItems);

                foreach (var i in selItems)
                {
                    // Holds the item's actuator, or nothing when the item is bound to something
                    // else; the event is raised with that list either way.
                    var removed = new[] { i.DataContext }.OfType<Actuator>().ToList();
                    CurrentFloorPlan.canvas.RemoveItem(i);
                    // This is raised once per removed item with that item's actuator.
                    SelectionEvents.TriggerActuatorRemovedFromFloorPlan(this, removed);
                }
            }
        }

        private void floorPlanHolder_DoubleClick(object sender, RoutedEventArgs e)
        {
            // Passes the double-clicked element as the command target, so the Properties command
            // is routed from that element.
            ApplicationCommands.Properties.Execute(null, e.OriginalSource as IInputElement);
        }
        #endregion
        #region DnD

        private DragDropEffects DnDAccepts(DropEventArgs e)
        {
            // In layout mode the event is left unhandled and None is returned, leaving drags to
            // other handlers such as item placement.
            if (IsLayoutMode)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
                var tgt = e.OriginalSenderElement.DataContext as IModelObject;
                var drg = e.Obj.Object as IModelObject;
                // Linking is offered only when both ends are model objects and at least one is a
                // Remote, for example dragging an actuator onto a remote.
                if (tgt != null && drg != null)
                {
                    // only handle, if a remote is involved
                    if (tgt is Remote || drg is Remote)
                        return DragDropEffects.Link;    // link: a remote is bound to an actuator  
                }
            }
            return DragDropEffects.None;
        }

        private DragDropEffects DnDDrop(DropEventArgs e)
        {
            var tgt = e.OriginalSenderElement.DataContext as IModelObject;
            var drg = e.Obj.Object as IModelObject;
            if (tgt != null && drg != null)
            {
                // A remote as target takes precedence, so when both ends are remotes the target is
                // the one passed as the remote.
                var remote = tgt as Remote;
                if (remote != null)
                {
                    RemoteAssociation(remote, drg, false);
                    return DragDropEffects.Link;
                }
                remote = drg as Remote;
                if (remote != null)
                {
                    RemoteAssociation(remote, tgt, false);
                    return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;
        }

        #endregion

        #region Model

        #region Dependency properties

        /// <summary>
        /// Defaults to true, so the view starts in layout mode.
        /// </summary>
        public static readonly DependencyProperty IsLayoutModeProperty = DependencyProperty.Register(
            "IsLayoutMode", typeof(bool), typeof(FloorPlanView), new UIPropertyMetadata(true, null));

        #region public bool IsLayoutMode

        /// <summary>
        /// Gets/sets whether the ux is in layout mode.
        /// </summary>
        public bool IsLayoutMode
        {
            get { return (bool)GetValue(IsLayoutModeProperty); }
            set { SetValue(IsLayoutModeProperty, value); }
        }

        #endregion


        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsDownloadingProperty = DependencyProperty.Register(
            "IsDownloading", typeof(bool), typeof(FloorPlanView), new UIPropertyMetadata(false, null));

        #region public bool IsDownloading

        /// <summary>
        /// Gets/sets whether the ux is in Download mode.
        /// </summary>
        public bool IsDownloading
        {
            get { return (bool)GetValue(IsDownloadingProperty); }
            set { SetValue(IsDownloadingProperty, value); }
        }

        #endregion


        #endregion Dependency properties
        public Sydera.Milania.FloorPlans.FloorPlan currentFloorPlan;
        private IBuCoController controller;
        private double scaling;
        private double scalingEdit;
        private bool importBW;
        private string orgFile;
        private Configuration configuration;

        public FloorPlanManager FloorPlanManager { get; set; }

        public Sydera.Milania.FloorPlans.FloorPlan CurrentFloorPlan
        {
            get
            {
                return currentFloorPlan;
            }
            set
            {
                currentFloorPlan = value;
                Changed("CurrentFloorPlan");
            }
        }

        public IBuCoController Controller
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
                
                // Clearing first means setting Controller replaces all earlier bindings, including
                // the Delete binding, which is added again.
                CommandBindings.Clear();
                CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Controller, this));
                CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, Controller,this));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnCmdRemove, CanRemove));

                Changed("Controller");
            }
        }

        /// <summary>
        /// Lists floor names that do not yet have a floor plan, feeding the Add tab; it is
        /// re-evaluated on every enumeration, which is why callers raise Floors after changes.
        /// </summary>
        public IEnumerable<string> Floors
        {
            get
            {
                // Facade-based configurations take distinct floor names from all facades;
                // otherwise floors come from actuators and remotes.
                if (Configuration.Type == ConfigurationType.FacadeBased)
                {
                    return Configuration.BuCo.Facades.SelectMany(f => f.Floors).Select(f => f.Name).Distinct().Where(f => !FloorPlanManager.FloorPlans.Any(fp => fp.FloorName == f));
                }
                else
                {
                    // Union removes duplicates and empty names are dropped: actuator floors "1",
                    // "2" and remote floors "2", "" with a plan already on "1" yield just "2".
                    // Names here are compared exactly, unlike the case-insensitive check in
                    // AddFloorButton_Click.
                    return Configuration.BuCo.Actuators.Select(a => a.Floor).Union(Configuration.BuCo.Remotes.Select(r => r.Floor))
                        .Where(f => !string.IsNullOrEmpty(f) && !FloorPlanManager.FloorPlans.Any(fp => fp.FloorName == f));
                }
            }
        }

        public double Scaling
        {
            get { return scaling; }
            set{
                scaling = value;
                Changed("Scaling");
            } 
        }

        public double ScalingEdit
        {
            get { return scalingEdit; }
            set
            {
                scalingEdit = value;
                Changed("ScalingEdit");
            }
        }

        public bool ImportBW
        {
            get { return importBW; }
            set
            {
                importBW = value;
                Changed("ImportBW");
            }
        }

        public string OrgFile
        {
            get { return orgFile; }
            set
            {
                orgFile = value;
                Changed("OrgFile");
            }
        }
        
        public Configuration Configuration
        {
            get { return configuration; }
            // Floors depends on Configuration, so its change is raised too.
            set { configuration = value; Changed("Configuration"); Changed("Floors"); }
        }
        #endregion

        private int zoomLevel;
        private ZoomManager zoomManager;

        public int ZoomLevel
        {
            get
            {
                return zoomLevel;
            }
            set
            {
                zoomLevel = value;

                Changed("ZoomLevel");
                // Every assignment is stored, including the one made by LoadSettings and the
                // two-way binding from the plan.
                PersistSettings();
            }
        }

        public ScrollViewer ScrollViewer
        {
            get
            {
                if (CurrentFloorPlan != null)
                {
                    return CurrentFloorPlan.Scroll;
                }
                return null;
            }
        }

        #region Settings
        /// <summary>
        /// Builds a key from the running config's MAC address and the floor name, e.g.
        /// "&lt;mac&gt;(Ground)", or "&lt;mac&gt;()" with no plan; it requires Controller to be
        /// set.
        /// </summary>
        private string GetZoomLevelKey()
        {
            return string.Format("{0}({1})", Controller.RunningConfig.MACAddress, CurrentFloorPlan != null ? CurrentFloorPlan.FloorName : "");
        }

        private void PersistSettings()
        {
            Settings.Default.FloorplanZoomlevel[GetZoomLevelKey()] = ZoomLevel;
        }

        private void LoadSettings()
        {
            // Falls back to 100 when no zoom level is stored under this key.
            ZoomLevel = Settings.Default.FloorplanZoomlevel.Get(GetZoomLevelKey(), 100);
        }
        #endregion

        public RemoteAssociationDelegate RemoteAssociation { get; set; }

        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement,
                                          FrameworkElement originalSourceElement)
        {
            // In layout mode the drag carries no model object; otherwise it carries the element's
            // DataContext if it is an IDrawingLocation, or null.
            return new DropObject(source, IsLayoutMode ? null : originalSourceElement.DataContext as IDrawingLocation);
        }

        #region IDesignView Member

        public bool CanToggleDesignMode
        {
            get
            {
                // Design mode can be toggled only while the application is in configuration mode.
                return ApplicationMode == ApplicationMode.Configuration;
            }
        }

        public void ToggleDesignMode()
        {
            IsLayoutMode = !IsLayoutMode;
        }
        #endregion
    
        private void AddFloorButton_Checked(object sender, RoutedEventArgs e)
        {
            // Refreshing Floors first removes floors that gained a plan from the Add tab's
            // choices.
            Changed("Floors");
            addDrawingPopup.Visibility = Visibility.Visible;
            FloorPlanFileAdd.Text = "";
            FloorPlanAdd.Text = "";
            TabAdd.IsEnabled = true;
            TabAdd.IsSelected = true;
            EditFloorButton.IsChecked = false;
            TabEdit.IsEnabled = false;
            // The file box stays disabled and empty until a file is chosen with Browse; its
            // TextChanged handler then re-enables it.
            FloorPlanFileAdd.IsEnabled = false;
            FloorPlanFileAdd.Text = null;
        }

        private void EditFloorButton_Checked(object sender, RoutedEventArgs e)
        {
            Changed("Floors");
            addDrawingPopup.Visibility = Visibility.Visible;
            // Reads the selected plan's name, so a floor plan must be selected before Edit is
            // checked.
            FloorPlanEdit.Text = CurrentFloorPlan.FloorName;
            TabEdit.IsSelected = true;
            TabEdit.IsEnabled = true;
            AddFloorButton.IsChecked = false;
            TabAdd.IsEnabled = false;
        }

        private void AddFloorButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both toggles share one popup, so it is hidden only when the other is off too; when
            // checking one unchecks the other, the popup stays visible.
            if(EditFloorButton.IsChecked == false)
            {
                addDrawingPopup.Visibility = Visibility.Hidden;
            }
        }

        private void EditFloorButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if(AddFloorButton.IsChecked == false)
            {
                addDrawingPopup.Visibility = Visibility.Hidden;
            }
        }

        private void FloorPlanFileAdd_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Scale and black-and-white options are usable only once a file path is present.
            if (FloorPlanFileAdd.Text == null || FloorPlanFileAdd.Text == "")
            {
                FloorPlanFileAdd.IsEnabled = false;
                ScalingBox.IsEnabled = false;
                BwBox.IsEnabled = false;
            }
            else
            {
                FloorPlanFileAdd.IsEnabled = true;
                ScalingBox.IsEnabled = true;
                BwBox.IsEnabled = true;
            }
        }
        public IEnumerable<IModelObject> SelectedItems
        {
            get
            {
                // Yields an empty list when no floor plan is shown, so callers such as CanRemove
                // see zero items.
                if (CurrentFloorPlan != null)
                {
                    return CurrentFloorPlan.canvas.SelectedObjects.Cast<IModelObject>();
                }
                return new List<IModelObject>();
            }
        }
    }
}
