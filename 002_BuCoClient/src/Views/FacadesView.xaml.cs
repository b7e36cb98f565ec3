/*
 * Shows a building's facades as movable items on a floor-plan container, letting the user open,
 * merge, delete and link remotes to them. Assigning Facades fills the container, decides whether
 * it lays the items out by itself and restores a zoom level stored for the controller, and later
 * zoom changes are saved again. Drag and drop runs both ways: this view supplies facades as drag
 * payloads and accepts remotes dropped on a facade or opening. Dragging one facade over another
 * highlights a merge side, and releasing asks for confirmation before MergeFacades is raised.
 * Selection is kept in step with other views through the static SelectionEvents, and the
 * Controller setter rebuilds the command bindings, including Delete.
 */
using BuCoClient.EventHandlers;
using BuCoClient.Presenters;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Utilities.DnD;
using AnimeoGUIControls;
using System.Collections.ObjectModel;
using Sydera.Milania.FloorPlans;
using System.Collections.Specialized;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for FacadesView.xaml
    /// </summary>
    public partial class FacadesView : ViewBase, IFacadesView, IZoomableWorkArea, IDropObjectProvider, IDesignView, ISelection
    {
        ZoomManager zoomManager;
        /// <summary>
        /// When true, GetDropObject hands out an empty payload, so dragging items rearranges them
        /// instead of starting a link drag.
        /// </summary>
        bool isLayoutMode = false;

        #region Events

        /// <summary>
        /// Raised by OpenFacade, both on double-click and while a Function or Actuator is dragged
        /// over a facade or opening.
        /// </summary>
        public event FacadesViewFacadeAction FacadeClicked;
        /// <summary>
        /// Raised with the dragged facade, the facade it was dropped on and the converted
        /// alignment, once the user confirms the merge.
        /// </summary>
        public event MergeFacadesAction MergeFacades;
        public event FacadesViewFacadeAction FacadeDeleted;

        #endregion

        #region DependencyProperties

        public bool SeenFromOutside
        {
            get { return (bool)GetValue(SeenFromOutsideProperty); }
            set { SetValue(SeenFromOutsideProperty, value); }
        }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty SeenFromOutsideProperty =
           DependencyProperty.Register("SeenFromOutside", typeof(bool), typeof(FacadesView), new UIPropertyMetadata(true));

        #endregion

        #region Constructor

        public FacadesView()
        {
            InitializeComponent();
            // The view is its own data context, so the XAML binds straight to properties such as
            // Facades, ZoomLevel and IsLayoutMode.
            this.DataContext = this;

            zoomManager = new ZoomManager(this);

            // Drag n drop
            var dropTarget = new DropTarget(facadeContainer);
            // Accepts is asked while something hovers over the container and picks the cursor
            // effect; Drop runs on release and does the association.
            dropTarget.Accepts = DnDAccepts;
            dropTarget.Drop = DnDDrop;

            // This view is passed as the IDropObjectProvider, so GetDropObject decides what a drag
            // started in the container carries.
            var dragSource = new DragSource(facadeContainer, this);
            dragSource.CaptureMouse = false;
            dragSource.Effects = DragDropEffects.Link;

            // Both handlers ignore events this view raised itself, so its own selection broadcasts
            // do not come back to it.
            SelectionEvents.FacadeSelected += new SelectionEvents.FacadeEvent(SelectionEvents_FacadeSelected);
            SelectionEvents.GroupSelected += new SelectionEvents.GroupEvent(SelectionEvents_GroupSelected);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raises Changed so bindings update; ToggleDesignMode flips it.
        /// </summary>
        public bool IsLayoutMode
        {
            get { return isLayoutMode; }
            set
            {
                isLayoutMode = value;
                Changed("IsLayoutMode");
            }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion

        #region Helper

        /// <summary>
        /// Each call builds a new ObservableCollection over the current facades instead of editing
        /// the old one. AutoLayout is switched on only when every item has NaN for both X and Y,
        /// meaning no position is stored; an empty list also gives true. The stored zoom is
        /// restored last.
        /// </summary>
        private void UpdateFacades()
        {
            if (facades == null)
            {
                return;
            }
            facadeContainer.ItemsSource = new ObservableCollection<IDrawingLocation>(facades.Cast<IDrawingLocation>());
            facadeContainer.AutoLayout = facadeContainer.Items.OfType<IDrawingLocation>().All(i => Double.IsNaN(i.X) && Double.IsNaN(i.Y));
            LoadSettings();
        }

        /// <summary>
        /// Returns an item to its idle look: merge indicator hidden, no side highlighted.
        /// </summary>
        private void ResetMergeState(FloorPlanItem control)
        {
            VisualStateManager.GoToState(control, "MergeHidden", true);
            VisualStateManager.GoToState(control, "NoHighlight", true);
        }

        /// <summary>
        /// Zoom is stored per controller, keyed by the MAC address of the first facade's BuCo; with
        /// no facades nothing is written. Called from the ZoomLevel change callback.
        /// </summary>
        private void PersistSettings()
        {
            if (Facades != null)
            {
                Facade f = Facades.FirstOrDefault();
                if (f != null)
                {
                    Settings.Default.FacadesZoomLevel[f.BuCo.MACAddress] = ZoomLevel;
                }
            }
        }

        /// <summary>
        /// Reads the zoom for the first facade's BuCo, with 100 when none is stored. Setting
        /// ZoomLevel here fires its change callback, which writes the same value back through
        /// PersistSettings.
        /// </summary>
        private void LoadSettings()
        {
            if (Facades != null)
            {
                Facade f = Facades.FirstOrDefault();
                if (f != null)
                {
                    ZoomLevel = Settings.Default.FacadesZoomLevel.Get(f.BuCo.MACAddress, 100);
                }
            }
        }

        /// <summary>
        /// Compares floor counts to name a visual-state suffix. It is called as (intersected,
        /// dragged), so with 3 floors under the cursor and 2 dragged the result is "ChildLess".
        /// </summary>
        private string GetEqualitySuffix(Facade f1, Facade f2)
        {
            if (f1.Floors.Count < f2.Floors.Count)
                return "ChildMore";
            else if (f1.Floors.Count > f2.Floors.Count)
                return "ChildLess";
            return "Equal";
        }

        /// <summary>
        /// Maps the drop position on the target to a merge alignment. MiddleLeft and MiddleRight
        /// count as the bottom corners, and MiddleCenter falls to the default RightTop.
        /// </summary>
        private MergeAlignment Convert(System.Drawing.ContentAlignment contentAlignment)
        {
            switch(contentAlignment)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                    return MergeAlignment.LeftTop;
                case System.Drawing.ContentAlignment.TopCenter:
                    return MergeAlignment.Top;
                case System.Drawing.ContentAlignment.TopRight:
                    return MergeAlignment.RightTop;
                case System.Drawing.ContentAlignment.BottomCenter:
                    return MergeAlignment.Bottom;
                case System.Drawing.ContentAlignment.BottomRight:
                case System.Drawing.ContentAlignment.MiddleRight:
                    return MergeAlignment.RightBottom;
                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.MiddleLeft:
                    return MergeAlignment.LeftBottom;
                default:
                return MergeAlignment.RightTop;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Hands positioning back to the container, which arranges the items itself.
        /// </summary>
        private void ArrangeItems_Click(object sender, RoutedEventArgs e)
        {
            facadeContainer.AutoLayout = true;
        }
        /// <summary>
        /// OriginalSource is the element actually hit, which may be a facade or one of its
        /// openings; OpenFacade resolves both.
        /// </summary>
        private void facadeContainer_DoubleClick(object sender, RoutedEventArgs e)
        {
            var fe = e.OriginalSource as FrameworkElement;

            OpenFacade(fe);
        }

        /// <summary>
        /// Resolves the facade from the element's data context, either directly or through an
        /// opening's floor. Nothing is raised without a subscriber or when no facade is found.
        /// </summary>
        private void OpenFacade(FrameworkElement ele)
        {
            if (ele != null && FacadeClicked != null)
            {
                Facade f = ele.DataContext as Facade;
                if (f == null)
                {
                    UIOpening op = ele.DataContext as UIOpening;
                    if (op != null)
                    {
                        f = op.Opening.Floor.Facade;
                    }
                }

                if (f != null)
                {
                    FacadeClicked(this, f);
                }
            }
        }

        /// <summary>
        /// Only facades and openings are targets. A hovering Function or Actuator opens the facade
        /// under the cursor but is still refused with None. A single Remote, or a collection with
        /// at least one Remote, gives Link; anything else gives None.
        /// </summary>
        private DragDropEffects DnDAccepts(DropEventArgs e)
        {
            e.Handled = true;

            bool isDropTarget = e.OriginalSenderElement.DataContext is Facade;
            isDropTarget = isDropTarget || e.OriginalSenderElement.DataContext is UIOpening;

            if (isDropTarget)
            {
                if (e.Obj.Object is Function || e.Obj.Object is Actuator)
                    OpenFacade(e.OriginalSenderElement);

                if (e.Obj.Object is Remote)
                {
                    return DragDropEffects.Link;
                }
                else if (e.Obj.Object is IEnumerable<IModelObject>)
                {
                    var list = e.Obj.Object as IEnumerable<IModelObject>;
                    if (list.Any(i => i is Remote))
                    {
                        return DragDropEffects.Link;
                    }
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// An opening's data context overrides the facade lookup, so a drop on an opening goes to
        /// that opening's facade.
        /// </summary>
        private DragDropEffects DnDDrop(DropEventArgs e)
        {
            Facade f = e.OriginalSenderElement.DataContext as Facade;

            UIOpening uiOpening = e.OriginalSenderElement.DataContext as UIOpening;
            if (uiOpening != null)
            {
                f = uiOpening.Opening.Floor.Facade;
            }

            if (f != null)
            {
                // A single remote counts as linked only if RemoteAssociated reports success; the
                // remote's presenter is then shown.
                Remote r = e.Obj.Object as Remote;
                if (r != null)
                {
                    var rp = App.MainPresenter.RemotesPresenter;
                    if (rp.RemoteAssociated(r, f, false))
                    {
                        rp.Show(App.MainPresenter.View, r);
                        return DragDropEffects.Link;
                    }
                }
                else if (e.Obj.Object is IEnumerable<IModelObject>)
                {
                    // Non-remote items in the collection are skipped; the drop reports Link if at
                    // least one remote was associated.
                    var rp = App.MainPresenter.RemotesPresenter;
                    bool changed = false;
                    var remotes = (e.Obj.Object as IEnumerable<IModelObject>).OfType<Remote>();
                    foreach (Remote rem in remotes)
                    {
                        if (rp.RemoteAssociated(rem, f, false))
                            changed = true;
                    }
                    if (changed)
                        return DragDropEffects.Link;
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Fires while one facade overlaps another. With the left button still down it only
        /// previews the merge; once released it asks whether to merge.
        /// </summary>
        private void facadeContainer_Intersects(object sender, FloorPlanItem.IntersectsEventArgs e)
        {
            Facade intersected = (e.intersectedItem as FrameworkElement).DataContext as Facade;
            Facade selectedElement = ((e as RoutedEventArgs).OriginalSource as FrameworkElement).DataContext as Facade;
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                if (selectedElement != null && intersected != null)
                {
                    string directionWarningText = "";
                    // A direction warning wins when the facades face different ways and either has
                    // child functions. Otherwise a warning is added when one side has inside
                    // actuators and the other has outside ones.
                    if (selectedElement.Direction != intersected.Direction && (intersected.AllChildFunctions.Count() > 0 || selectedElement.AllChildFunctions.Count() > 0))
                        directionWarningText = this.GetString("strMergeFacadeDiffDirWarning");                        
                    else if ((selectedElement.Actuators.Any(a => a.IsInside) && intersected.Actuators.Any(a => !a.IsInside)) 
                        || (selectedElement.Actuators.Any(a => !a.IsInside) && intersected.Actuators.Any(a => a.IsInside)))
                        directionWarningText = this.GetString("strMergeFacadeIntExtWarning");

                    // The warning text is empty when neither case applies, so the confirmation
                    // carries only the two names.
                    if (MessageBox.Show(this.GetString("strMergeFacadeConfirmation", selectedElement.Name, intersected.Name, directionWarningText), this.GetString("strMergeFacadeConfirmationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // check for merge.
                        MergeFacades(this, selectedElement, intersected, Convert(e.alignment));
                    }

                    // The target's highlight is cleared whether the user answered yes or no.
                    ResetMergeState(e.intersectedItem);
                }
            }
            else
            {
                // Lifts the target one level above the dragged element so its merge indicator
                // draws on top.
                Panel.SetZIndex(e.intersectedItem as UIElement, Panel.GetZIndex((e as RoutedEventArgs).OriginalSource as UIElement) + 1);
                VisualStateManager.GoToState(e.intersectedItem as FloorPlanItem, "MergeShown", true);

                // Setup highlighting for Visual State
                String highlightSide = "";
                // Top and bottom map straight to a side. Left and right become a side when floor
                // counts match, otherwise a corner plus the floor-count suffix: with RightTop, 3
                // floors under the cursor and 2 dragged, the state is "TopRightConerChildLess".
                // The names must match the item's visual states.
                MergeAlignment cursorAlignment = Convert(e.alignment);
                if (cursorAlignment == MergeAlignment.Top)
                {
                    highlightSide = "TopSide";
                }
                else if (cursorAlignment == MergeAlignment.Bottom)
                {
                    highlightSide = "BottomSide";
                }
                else
                {
                    if (intersected.Floors.Count == selectedElement.Floors.Count)
                    {
                        switch (cursorAlignment)
                        {
                            case MergeAlignment.RightTop:
                            case MergeAlignment.RightBottom:
                                highlightSide = "RightSide";
                                break;
                            case MergeAlignment.LeftTop:
                            case MergeAlignment.LeftBottom:
                                highlightSide = "LeftSide";
                                break;
                        }
                    }
                    else
                    {
                        switch (cursorAlignment)
                        {
                            case MergeAlignment.RightBottom:
                                highlightSide = "BottomRightConer";
                                break;
                            case MergeAlignment.RightTop:
                                highlightSide = "TopRightConer";
                                break;
                            case MergeAlignment.LeftBottom:
                                highlightSide = "BottomLeftConer";
                                break;
                            case MergeAlignment.LeftTop:
                                highlightSide = "TopLeftConer";
                                break;
                        }
                        highlightSide = String.Format("{0}{1}", highlightSide, GetEqualitySuffix(intersected, selectedElement));
                    }
                }
                VisualStateManager.GoToState(e.intersectedItem as FloorPlanItem, highlightSide, true);
            }
        }


        /// <summary>
        /// Leaving the overlap undoes the preview started in facadeContainer_Intersects.
        /// </summary>
        private void facadeContainer_IntersectionLeave(object sender, RoutedEventArgs e)
        {
            ResetMergeState(e.OriginalSource as FloorPlanItem);
        }
        /// <summary>
        /// Broadcasts this view's selection with itself as sender, so the other views follow it and
        /// this view's own handler ignores it.
        /// </summary>
        private void facadeContainer_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectionEvents.TriggerFacadeSelected(this, SelectedItems.Cast<Facade>());
        }

        /// <summary>
        /// The handler is detached while the selection is set from outside so the change is not
        /// broadcast back, which would loop between views. A new delegate for the same method is
        /// equal, so -= removes the existing one.
        /// </summary>
        private void SelectionEvents_FacadeSelected(IView view, IEnumerable<Facade> facades)
        {
            if (view != this)
            {
                facadeContainer.SelectionChanged -= new RoutedEventHandler(facadeContainer_SelectionChanged);

                facadeContainer.SelectedObjects = facades.Cast<IDrawingLocation>();
                facadeContainer.SelectionChanged += new RoutedEventHandler(facadeContainer_SelectionChanged);
            }
        }

        /// <summary>
        /// Each selected group is reduced to its facade and handled like a facade selection.
        /// </summary>
        private void SelectionEvents_GroupSelected(IView view, IEnumerable<Group> group)
        {
            if (view != this)
            {
                SelectionEvents_FacadeSelected(view, group.SelectMany(g => new List<Facade>() { g.Facade }));
            }
        }

        /// <summary>
        /// Deleting needs Configuration mode, a user level of at least 3 and at least one selected
        /// facade.
        /// </summary>
        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.ApplicationMode == ApplicationMode.Configuration) && ((int)Controller.UserLevel >= 3) && (SelectedItems.Count() > 0);
        }

        /// <summary>
        /// Only the first selected facade is deleted, and only after the user confirms.
        /// </summary>
        private void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var facade = SelectedItems.FirstOrDefault() as Facade;
            if (facade != null)
            {
                if (MessageBox.Show(this.GetString("strRemoveFacade", facade), this.GetString("strDeleteTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (FacadeDeleted != null)
                    {
                        FacadeDeleted(this, facade);
                    }
                }
            }
        }

        #endregion

        #region IFacadesView


        private IEnumerable<Facade> facades = null;
        /// <summary>
        /// When the new collection raises CollectionChanged, a handler is attached that rebuilds
        /// the container on every change. Each assignment attaches one more handler, and none is
        /// removed.
        /// </summary>
        public IEnumerable<Facade> Facades
        {
            get { return facades; }
            set
            {
                facades = value;

                INotifyCollectionChanged coll = facades as INotifyCollectionChanged;
                if (coll != null)
                {
                    coll.CollectionChanged += (sender, e) => { UpdateFacades(); };
                }

                UpdateFacades();
                Changed("Facades");
            }
        }

        private IBuCoController controller = null;
        /// <summary>
        /// Setting a controller clears every command binding, then adds the manual-control bindings
        /// for it plus Delete, since those bindings are built from the controller.
        /// </summary>
        public IBuCoController Controller
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
                
                CommandBindings.Clear();
                CommandBindings.AddRange(ManualControlCommand.GetAllBindings(controller, this));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnDeleteCommand, CanDelete));

                Changed("Controller");
            }
        }

        #endregion

        #region IZoomableWorkArea

        public int ZoomLevel
        {
            get { return (int)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }

        }
        /// <summary>
        /// Defaults to 100; each change notifies bindings and saves the value for the current
        /// controller.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(int), typeof(FacadesView), new UIPropertyMetadata(100, (d, e) =>
        {
            FacadesView that = d as FacadesView;
            that.Changed("ZoomLevel");
            that.PersistSettings();
        }));

        /// <summary>
        /// Exposes the scroll area so the zoom logic can work on it.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get { return Scroll; }
        }

        #endregion

        #region ISelection

        /// <summary>
        /// The container's selected objects are cast to IModelObject as they are read.
        /// </summary>
        public IEnumerable<IModelObject> SelectedItems
        {
            get { return facadeContainer.SelectedObjects.Cast<IModelObject>(); }
        }

        #endregion

        #region IDropObjectProvider

        /// <summary>
        /// In read-only or layout mode the payload is null. A facade element gives its facade, an
        /// opening with an actuator gives that actuator's facade, and anything else gives null.
        /// </summary>
        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            if (!IsReadOnly && !isLayoutMode)
            {
                object dataContext = originalSourceElement.DataContext;
                if (originalSourceElement.DataContext is Facade)
                    return new DropObject(source, originalSourceElement.DataContext);

                UIOpening op = dataContext as UIOpening;
                if (op != null && op.Opening.HasActuator)
                {
                    return new DropObject(source, op.Opening.Actuator.Facade);
                }
            }
            return new DropObject(source, null);
        }

        #endregion

        #region IDesignView implementation

        /// <summary>
        /// Design mode can only be toggled in Configuration mode.
        /// </summary>
        public bool CanToggleDesignMode
        {
            get { return ApplicationMode == ApplicationMode.Configuration; }
        }

        public void ToggleDesignMode()
        {
            IsLayoutMode = !IsLayoutMode;
        }
        #endregion
    }
}
