/*
 * Shows one facade as a grid of opening cells and turns clicks, hovers, drags and drops on those
 * cells into events and dialogs for the presenter that drives this view. Setting Facade rebuilds
 * the grid through FacadeCtrl and refills the openings list. Selection, highlighting,
 * SelectedItems and remote drops all read that list. The ViewSZ and ViewCZ toggles decide whether
 * these act on security zones, comfort zones or single actuators. Selection is mirrored between
 * views through the static SelectionEvents, and the zoom level is stored per facade under a key
 * built from Facade. Controller has to be set before the lock and manual-control commands work,
 * because its setter creates their bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BuCoClient.EventHandlers;
using BuCoClient.ViewModel;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Sydera.Milania.FloorPlans;
using Utilities;
using Utilities.DnD;
using Domain = ZalnoTo.DomainModel;
using System.Collections;
using AnimeoGUIControls;
using System.ComponentModel;
using System.Windows.Threading;
using Cell = AnimeoGUIControls.Cell;

namespace BuCoClient.Views
{
    using Properties = Properties.Resources;
    using Interfaces;

    /// <summary>
    /// Interaction logic for FacadeConfigView.xaml
    /// </summary>
    public partial class FacadeConfigView : ViewBase, IFacadeConfigView, 
                                               Sydera.Milania.FloorPlans.IZoomableWorkArea, 
                                               System.ComponentModel.INotifyPropertyChanged,
                                               AnimeoGUIControls.ISelection, 
                                               IDropObjectProvider
    {
        /// <summary>
        /// The level that selection, highlighting and remote drops act on. View derives it from the
        /// toggle buttons, and drag handlers derive it from the dragged function's type.
        /// </summary>
        public enum ViewLevel
        {
            Security,
            Comfort,
            Actuator
        }

        /// <summary>
        /// Bound in the Controller setter to OnLockFacadeCmd and CanLockFacadeCmd, so it does
        /// nothing until a controller is assigned.
        /// </summary>
        public static RoutedCommand LockFacade = new RoutedCommand("LockFacade", typeof(FacadeConfigView));

        /// <summary>
        /// Default 3.0. The metadata has no change callback, so a new value only reaches FacadeCtrl
        /// on the next RebuildFacadeLayout.
        /// </summary>
        public static readonly DependencyProperty ComfortLineThicknessProperty =
            DependencyProperty.Register("ComfortLineThickness",
                                        typeof(double), typeof(FacadeConfigView),
                                        new UIPropertyMetadata(3.0));

        public double ComfortLineThickness
        {
            get
            {
                return (double)GetValue(ComfortLineThicknessProperty);
            }
            set
            {
                SetValue(ComfortLineThicknessProperty, value);
            }
        }

        /// <summary>
        /// Default 4.0. Like the comfort thickness, it is only read when RebuildFacadeLayout passes
        /// it to FacadeCtrl.
        /// </summary>
        public static readonly DependencyProperty SecurityLineThicknessProperty =
            DependencyProperty.Register("SecurityLineThickness",
                                        typeof(double), typeof(FacadeConfigView),
                                        new UIPropertyMetadata(4.0));

        public double SecurityLineThickness
        {
            get
            {
                return (double)GetValue(SecurityLineThicknessProperty);
            }
            set
            {
                SetValue(SecurityLineThicknessProperty, value);
            }
        }

        /// <summary>
        /// The default brush is created once at registration, so every instance that keeps the
        /// default shares that one brush object.
        /// </summary>
        public static readonly DependencyProperty SecurityStrokeProperty =
            DependencyProperty.Register("SecurityStroke",
                                        typeof(Brush), typeof(FacadeConfigView),
                                        new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0x60, 0x78))));

        public Brush SecurityStroke
        {
            get
            {
                return (Brush)GetValue(SecurityStrokeProperty);
            }
            set
            {
                SetValue(SecurityStrokeProperty, value);
            }
        }

        /// <summary>
        /// Shared default brush as with SecurityStroke; it reaches the grid only through
        /// RebuildFacadeLayout.
        /// </summary>
        public static readonly DependencyProperty ComfortStrokeProperty =
            DependencyProperty.Register("ComfortStroke",
                                        typeof(Brush), typeof(FacadeConfigView),
                                        new UIPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0x6B, 0xF4, 0x6B))));

        public Brush ComfortStroke
        {
            get
            {
                return (Brush)GetValue(ComfortStrokeProperty);
            }
            set
            {
                SetValue(ComfortStrokeProperty, value);
            }
        }

        /// <summary>
        /// Computed from the toggles, not stored, so ViewButton_Click raises Changed("View") by
        /// hand. ViewSZ is tested before ViewCZ, so with both checked this reports Security; with
        /// neither checked it reports Actuator.
        /// </summary>
        public ViewLevel View
        {
            get
            {
                if (ViewSZ.IsChecked == true)
                    return ViewLevel.Security;
                else if (ViewCZ.IsChecked == true)
                    return ViewLevel.Comfort;

                return ViewLevel.Actuator;
            }
        }

        /// <summary>
        /// Keeps the drop target that routes FacadeCtrl drops to FacadeCtrl_Accepts and
        /// FacadeCtrl_Drop.
        /// </summary>
        private Utilities.DnD.DropTarget dropTarget;

        /// <summary>
        /// Built with this view as its IZoomableWorkArea, which gives it ZoomLevel and
        /// ScrollViewer.
        /// </summary>
        private ZoomManager zoomManager;

        /// <summary>
        /// The UIOpening objects found in FacadeCtrl's cells at the last rebuild. It is cleared and
        /// refilled on every rebuild with a non-null facade, and it is what selection, highlighting
        /// and SelectedOpenings iterate.
        /// </summary>
        private List<UIOpening> openings = new List<UIOpening>();

        public FacadeConfigView()
        {
            // Must run first, because the following steps use FacadeCtrl and FacadeFrame, which
            // are created from the XAML.
            InitializeComponent();

            dropTarget = new DropTarget(FacadeCtrl)
            {
                Accepts = FacadeCtrl_Accepts,
                Drop = FacadeCtrl_Drop
            };
            
            // Passes this view as the drop-object provider, so GetDropObject decides what a drag
            // out of the grid carries; only Move and Link are offered.
            new DragSource(FacadeCtrl, this)
            {
                Effects = DragDropEffects.Move | DragDropEffects.Link,
                CaptureMouse = true
            };

            // Makes the view its own binding source, so XAML bindings reach members such as the
            // Can* flags and ZoomLevel.
            this.DataContext = this;
            zoomManager = new ZoomManager(this);

            // Listens to its own change notifications so that an IsReadOnly change reaches every
            // opening cell.
            PropertyChanged += FacadeConfigView_PropertyChanged;

            // Subscribes to the static selection events so selections made in other views show up
            // here. Each handler ignores events this view raised itself.
            SelectionEvents.ActuatorSelected += SelectionEvents_ActuatorSelected;
            SelectionEvents.GroupSelected += SelectionEvents_GroupSelected;
            SelectionEvents.FacadeSelected += SelectionEvents_FacadeSelected;

            // Bound on FacadeFrame, not on the view, so the CommandBindings.Clear in the
            // Controller setter leaves it in place.
            this.FacadeFrame.CommandBindings.Add(new CommandBinding(ApplicationCommands.Properties, OnProperties, CanProperties));
        }

        /// <summary>
        /// Decides the hover effect. Only elements whose DataContext is a UIOpening accept
        /// anything. A list holding one actuator and any number of remotes is treated as an
        /// actuator move. A list with two actuators and a remote falls through to the last branch
        /// and gives Link. Functions give Copy even over an empty opening; FacadeCtrl_Drop checks
        /// for an actuator later.
        /// </summary>
        DragDropEffects FacadeCtrl_Accepts(DropEventArgs e)
        {
            if (e.OriginalSenderElement.DataContext != null && e.OriginalSenderElement.DataContext is UIOpening)
            {
                if (e.Obj.Object is Domain.Function)
                    return DragDropEffects.Copy;

                var list = e.Obj.Object as IEnumerable<IModelObject>;
                if (e.Obj.Object is Actuator ||
                    (list != null && list.OfType<Actuator>().Count() == 1))
                {
                    // Modifiers must equal Control exactly, so Ctrl+Shift gives Move, not Link.
                    // FacadeCtrl_Drop uses the same test to pick copy mode.
                    if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                        return DragDropEffects.Link;
                    else
                        return DragDropEffects.Move;
                }
                else if (e.Obj.Object is Domain.Remote)
                {
                    return DragDropEffects.Link;
                }
                else
                {
                    // Reached for lists with zero or several actuators. Any remote in the list is
                    // enough for Link; lists of other objects get None.
                    var rList = e.Obj.Object as IEnumerable<IModelObject>;
                    if (rList != null)
                    {
                        if (rList.Any(i => i is Domain.Remote))
                            return DragDropEffects.Link;
                    }

                }
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Tries the payload kinds in a fixed order: actuator, function, single remote, list of
        /// remotes. The actuator branch runs only when ActuatorDroped has subscribers; otherwise an
        /// actuator payload falls through and usually yields None. Every branch except the actuator
        /// one needs the target opening to have an actuator.
        /// </summary>
        DragDropEffects FacadeCtrl_Drop(DropEventArgs e)
        {
            UIOpening targetOpening = e.OriginalSenderElement.DataContext as UIOpening;
            if (targetOpening != null)
            {
                if (ActuatorDroped != null)
                {
                    bool copyMode = System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control;

                    var source = e.Obj.Object as Actuator;
                    var list = e.Obj.Object as IEnumerable<IModelObject>;
                    // A list with exactly one actuator is treated like that actuator. With two or
                    // more, source stays null and the list goes on to the remote handling.
                    if (list != null && list.OfType<Actuator>().Count() == 1)
                        source = list.OfType<Actuator>().FirstOrDefault();

                    if (source != null)
                        {
                        // Passes the domain opening, not the UIOpening, together with the copy
                        // flag read from the keyboard at drop time.
                        ActuatorDroped(this, targetOpening.Opening, source, copyMode);
                        // Clears the zone and link highlights that Border_DragEnter set for this
                        // drag.
                        ClearAllHighlights();

                        if (!copyMode)
                            return DragDropEffects.Move;
                        else
                            return DragDropEffects.Link;
                    }
                }

                Domain.Function function = e.Obj.Object as Domain.Function;
                if (function != null && targetOpening.Opening.HasActuator)
                {
                    // Exceptions from FunctionDropped handlers are shown as a message box titled
                    // with the function-restrictions text. The drop still reports Copy and the
                    // highlights are still cleared.
                    try
                    {
                        if (FunctionDropped != null)
                            FunctionDropped(this, new FunctionActuatorArgs(function, targetOpening.Opening.Actuator));
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(App.Current.MainWindow,
                                                       ex.Message,
                                                       Properties.strFunctionRestrictions,
                                                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    ClearAllHighlights();
                    return DragDropEffects.Copy;
                }

                Remote remote = e.Obj.Object as Domain.Remote;
                if (remote != null && targetOpening.Opening.HasActuator)
                {
                    // A single remote is sent with showWindow true, so the event is marked as not
                    // a bulk operation.
                    DroppedRemote(targetOpening.Opening.Actuator, remote, true);
                    ClearAllHighlights();
                    return DragDropEffects.Link;
                }

                // Every remote in a mixed list is sent as its own bulk RemoteDropped event; other
                // items are ignored. For example, three remotes give three events with
                // isBulkOperation true and the result Link. A list without remotes gives None.
                var multipleObjects = e.Obj.Object as IEnumerable<IModelObject>;
                if (multipleObjects != null && targetOpening.Opening.HasActuator)
                {
                    var hasRemotes = false;
                    foreach (Remote dremote in multipleObjects.OfType<Remote>())
                    {
                        DroppedRemote(targetOpening.Opening.Actuator, dremote, false);
                        hasRemotes = true;
                    }

                    if (hasRemotes)
                    {
                        return DragDropEffects.Link;
                    }
                }
            }
            return DragDropEffects.None;
        }
        
        /// <summary>
        /// Chooses what the remote is bound to from the current View: the actuator's comfort zone,
        /// its security zone, or the actuator itself at Actuator level. It does nothing when
        /// RemoteDropped has no subscribers.
        /// </summary>
        private void DroppedRemote(Actuator actuator, Remote remote, bool showWindow)
        {
            if (RemoteDropped != null)
            {
                IManualControl target;
                if (View == ViewLevel.Comfort)
                    target = actuator.ComfortZone;
                else if (View == ViewLevel.Security)
                    target = actuator.SecurityZone;
                else
                    target = actuator;

                RemoteDropped(this, new RemoteDropArgs(remote, target) { isBulkOperation = !showWindow });
            }
        }

        #region Control Callbacks

        /// <summary>
        /// Each button handler in this region raises the matching event with only this view as its
        /// argument. The event carries no selection, so a handler has to read it from members such
        /// as SelectedOpenings or SelectedItems.
        /// </summary>
        void ActUnbindButton_Click(object sender, RoutedEventArgs e)
        {
            if (UnbindActuatorClicked != null)
                UnbindActuatorClicked(this);
        }

        void ActRenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (RenameActuatorClicked != null)
                RenameActuatorClicked(this);
        }

        void ActReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (ReplaceActuatorClicked != null)
                ReplaceActuatorClicked(this);
        }

        void ActSwapButton_Click(object sender, RoutedEventArgs e)
        {
            if (SwapActuatorClicked != null)
                SwapActuatorClicked(this);
        }

        void ComfAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddComfortZoneClicked != null)
                AddComfortZoneClicked(this);
        }

        void ComfRenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (RenameComfortZoneClicked != null)
                RenameComfortZoneClicked(this);
        }

        void ComfDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteComfortZoneClicked != null)
                DeleteComfortZoneClicked(this);
        }

        void ComfRedifineButton_Click(object sender, RoutedEventArgs e)
        {
            if (RedefineComfortZoneClicked != null)
                RedefineComfortZoneClicked(this);
        }

        void SecAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddSecurityZoneClicked != null)
                AddSecurityZoneClicked(this);
        }

        void SecRenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (RenameSecurityZoneClicked != null)
                RenameSecurityZoneClicked(this);
        }

        void SecRedifineButton_Click(object sender, RoutedEventArgs e)
        {
            if (RedefineSecurityZoneClicked != null)
                RedefineSecurityZoneClicked(this);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked(this);
        }

        void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (SaveClicked != null)
                SaveClicked(this);
        }

        /// <summary>
        /// Focusing FacadeFrame first puts keyboard focus inside the grid, which affects the
        /// focused element that SelectedItems adds to the selection. Clicks on elements whose Tag
        /// is not a UIOpening are ignored.
        /// </summary>
        private void Cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FacadeFrame.Focus();
            var senderElement = sender as FrameworkElement;
            var targetOpening = senderElement.Tag as UIOpening;

            if (targetOpening == null)
                return;

            // The two selection flags come from the view toggles, not from the keyboard. The
            // security view sets the first flag and the comfort view sets the second.
            bool ctrlPressed = (ViewSZ.IsChecked == true);
            bool shiftPressed = (ViewCZ.IsChecked == true);

            UIOpening.Select(targetOpening, openings, ctrlPressed, shiftPressed, false, false);

            // The local event is raised with the clicked opening and two false flags, whatever the
            // selection mode was.
            if (ActuatorSelected != null)
                ActuatorSelected(this, targetOpening.Opening, false, false);

            // Broadcasts to other views. SelectedItems depends on View: in comfort or security
            // view, fully selected zones come out as Group objects and reach other views through
            // TriggerGroupSelected instead of as actuators.
            SelectionEvents.TriggerActuatorSelected(this, SelectedItems.OfType<Actuator>());
            SelectionEvents.TriggerGroupSelected(this, SelectedItems.OfType<Group>());
        }

        /// <summary>
        /// Only IsReadOnly is acted on here. Other property names raised through Changed are
        /// ignored.
        /// </summary>
        private void FacadeConfigView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsReadOnly")
                SetReadOnlyonChilds();
        }
        #endregion

        /// <summary>
        /// Reads the opening from OriginalSource's DataContext, so the innermost element under the
        /// pointer decides. Highlighting follows the current view toggles.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            var senderElement = e.OriginalSource as FrameworkElement;
            UIOpening opening = senderElement.DataContext as UIOpening;

            HighlightGroups(true, opening);
        }

        /// <summary>
        /// Replaces this view's selection rather than adding to it. An opening stays selected only
        /// if it has an actuator that is in the list, so empty openings are always deselected.
        /// </summary>
        private void SelectionEvents_ActuatorSelected(IView view, IEnumerable<Actuator> actuators)
        {
            if (view != this)
                foreach (var o in openings)
                    o.Selected = (o.Opening.HasActuator && actuators.Contains(o.Opening.Actuator));
        }

        /// <summary>
        /// An opening is selected when its actuator belongs to any of the given groups. The
        /// SelectMany is evaluated again for each opening.
        /// </summary>
        private void SelectionEvents_GroupSelected(IView view, IEnumerable<Group> groups)
        {
            if (view != this)
                foreach (var o in openings)
                    o.Selected = (o.Opening.HasActuator && groups.SelectMany(g => g.Actuators).Contains(o.Opening.Actuator));
        }

        /// <summary>
        /// All or nothing: every opening is selected if this view's facade is in the list,
        /// otherwise all are deselected.
        /// </summary>
        private void SelectionEvents_FacadeSelected(IView view, IEnumerable<Facade> facade)
        {
            if (view != this)
            {
                bool selected = facade.Contains(Facade);
                
                foreach (var o in openings)
                    o.Selected = selected;
            }
        }

        #region Commands
        
        /// <summary>
        /// Toggles the lock for the current controller. Lock state is asked of the facade per
        /// controller on every execution.
        /// </summary>
        void OnLockFacadeCmd(object sender, ExecutedRoutedEventArgs e)
        {
            if (Facade.IsLocked(Controller))
                Facade.UnLock(Controller);
            else
                Facade.Lock(Controller);
        }

        /// <summary>
        /// Enabled only with a facade loaded and a controller that is connected and not local.
        /// </summary>
        void CanLockFacadeCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Facade != null && !Controller.Local && Controller.Connected;
        }

        /// <summary>
        /// Static, so it depends only on the command parameter. For a UIOpening with an actuator it
        /// opens the motor view for that actuator and marks the command handled; otherwise the
        /// event is left unhandled.
        /// </summary>
        static void OnProperties(object sender, ExecutedRoutedEventArgs e)
        {
            UIOpening o = e.Parameter as UIOpening;
            if (o != null && o.Opening.HasActuator)
            {
                App.MainPresenter.ShowMotorsHome(o.Opening.Actuator);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enables the command for any UIOpening, including empty ones, for which OnProperties then
        /// does nothing. Other parameters leave CanExecute untouched and the event unhandled.
        /// </summary>
        static void CanProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is UIOpening)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }
        #endregion

        #region Facade Layout

        /// <summary>
        /// With onlyUpdateGroups true, the existing grid is kept and only the zone outlines are
        /// redrawn. With false, the whole grid is rebuilt, using the side chosen by
        /// SeenFromOutside. Either way the openings list is rebuilt from the cells with selection
        /// and hover reset, and the zoom for this facade is reloaded. A null facade does nothing
        /// and leaves the openings list as it was.
        /// </summary>
        private void RebuildFacadeLayout(bool onlyUpdateGroups)
        {
            if (facade != null)
            {
                if (onlyUpdateGroups)
                {
                    FacadeCtrl.UpdateGroups(facade,
                                            SecurityLineThickness, SecurityStroke,
                                            ComfortLineThickness, ComfortStroke);
                }
                else
                {
                    FacadeCtrl.SetFacade(facade,
                                         SecurityLineThickness, SecurityStroke,
                                         ComfortLineThickness, ComfortStroke,
                                         64.0, 64.0, 128.0, 128.0,
                                         SeenFromOutside.IsChecked == true);
                }

                // Cleared before refilling so that UIOpening objects from the previous layout no
                // longer take part in selection or highlighting.
                openings.Clear();
                foreach (var row in FacadeCtrl.Rows)
                {
                    foreach (AnimeoGUIControls.Cell cell in row)
                    {
                        var opening = cell.Content as UIOpening;
                        if (opening != null)
                        {
                            // Every rebuild, even one that only updates groups, leaves nothing
                            // selected, so a selection has to be restored by the caller if needed.
                            opening.Selected = false;
                            opening.Hovering = false;
                            opening.IsReadOnly = IsReadOnly;
                            openings.Add(opening);
                        }
                    }
                }

                // Runs after the openings are collected. If the stored zoom differs, setting
                // ZoomLevel fires its callback, which raises Changed and writes the same value
                // back to the settings.
                LoadSettings();
            }
        }

        /// <summary>
        /// Copies the view's IsReadOnly to every opening in the current list; cells built later get
        /// it in RebuildFacadeLayout.
        /// </summary>
        private void SetReadOnlyonChilds()
        {
            foreach (var opening in openings)
                opening.IsReadOnly = IsReadOnly;
        }

        /// <summary>
        /// Picks the level from the toggles, testing ViewCZ before ViewSZ, which is the reverse of
        /// the order View uses.
        /// </summary>
        private void HighlightGroups(bool highlight, UIOpening opening)
        {
            ViewLevel level;
            if (ViewCZ.IsChecked == true)
            {
                level = ViewLevel.Comfort;
            }
            else if (ViewSZ.IsChecked == true)
            {
                level = ViewLevel.Security;
            }
            else
            {
                level = ViewLevel.Actuator;
            }
            HighlightGroups(highlight, opening, level);
        }

        /// <summary>
        /// Does nothing for a null opening or one without an actuator. At comfort or security
        /// level, every cell in FacadeCtrl whose actuator shares the hovered actuator's zone is
        /// flagged. At actuator level, the hovered cell plus any linked cells with the same
        /// actuator are flagged; if actuator A drives linked cells 2 and 5, hovering 2 highlights
        /// both.
        /// </summary>
        private void HighlightGroups(bool highlight, UIOpening opening, ViewLevel level)
        {
            if (opening == null || !opening.Opening.HasActuator)
                return;

            switch (level)
            {
                case ViewLevel.Comfort:
                    // A null comfort zone means no cell is highlighted, not even the hovered one.
                    var cz = opening.Opening.Actuator.ComfortZone;
                    if (cz != null)
                        foreach (var act in cz.Actuators)
                            foreach (var o in FindOpenings(act))
                                o.ComZoneHighlighted = highlight;
                    break;

                case ViewLevel.Security:
                    var sz = opening.Opening.Actuator.SecurityZone;
                    if (sz != null)
                        foreach (var act in sz.Actuators)
                            foreach (var o in FindOpenings(act))
                                o.SecZoneHighlighted = highlight;
                    break;

                default:
                    // Only other cells need IsLinked; the hovered cell itself is flagged on the
                    // next line regardless.
                    var og = openings.Where(o => o.Opening.IsLinked && opening.Opening.Actuator == o.Opening.Actuator);
                    opening.Highlighted = highlight;
                    foreach (var o in og)
                        o.Highlighted = highlight;
                    break;
            }
        }

        /// <summary>
        /// Resets all three highlight flags on every opening in the list but leaves Selected and
        /// Hovering alone.
        /// </summary>
        private void ClearAllHighlights()
        {
            foreach (var o in openings)
            {
                o.SecZoneHighlighted = false;
                o.Highlighted = false;
                o.ComZoneHighlighted = false;
            }
        }

        #endregion

        #region Misc
        /// <summary>
        /// Searches FacadeCtrl.CellContents rather than the openings list and returns the first
        /// matching cell, or null when none matches.
        /// </summary>
        private UIOpening FindOpening(Actuator act)
        {
            foreach (object o in FacadeCtrl.CellContents)
                if (o is UIOpening && ((UIOpening)o).Opening.Actuator == act)
                    return (UIOpening)o;

            return null;
        }

        /// <summary>
        /// Returns every cell driven by the actuator, or an empty list, never null. Several cells
        /// can share one actuator when openings are linked.
        /// </summary>
        private List<UIOpening> FindOpenings(Actuator act)
        {
            List<UIOpening> opens = new List<UIOpening>();

            foreach (object o in FacadeCtrl.CellContents)
                if (o is UIOpening && ((UIOpening)o).Opening.Actuator == act)
                    opens.Add((UIOpening)o);

            return opens;
        }
        #endregion

        /// <summary>
        /// Mirrors Border_MouseEnter and clears at the level the toggles show now. If the toggle
        /// changed while hovering, other flags than the ones set may be cleared.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var senderElement = e.OriginalSource as FrameworkElement;
            UIOpening opening = senderElement.DataContext as UIOpening;

            HighlightGroups(false, opening);
        }

        /// <summary>
        /// View has no backing field, so bindings on it learn about a toggle change only through
        /// this notification.
        /// </summary>
        private void ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Changed("View");
        }

        /// <summary>
        /// Only payloads wrapped in a DropObject are highlighted. The level comes from the payload:
        /// a function's type, Actuator level for an actuator, and the current view for anything
        /// else. A comfort function dragged in security view therefore highlights the whole comfort
        /// zone.
        /// </summary>
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            DropObject obj = e.Data.GetData(typeof(DropObject)) as DropObject;
            if (obj != null)
            {
                var senderElement = e.OriginalSource as FrameworkElement;
                if (senderElement == null)
                    return;

                UIOpening opening = senderElement.DataContext as UIOpening;
                var function = obj.Object as Domain.Function;
                if (function != null)
                {
                    HighlightGroups(true, opening,
                                    FunctionType2ViewLevel(function.Type));
                }
                else if (obj.Object is Actuator)
                {
                    HighlightGroups(true, opening, ViewLevel.Actuator);
                }
                else
                    HighlightGroups(true, opening);
            }
        }

        /// <summary>
        /// Comfort maps to Comfort and Security to Security. Every other function type maps to
        /// Actuator.
        /// </summary>
        private ViewLevel FunctionType2ViewLevel(Domain.FunctionType type)
        {
            if (type == ZalnoTo.DomainModel.FunctionType.Comfort)
                return ViewLevel.Comfort;
            else if (type == ZalnoTo.DomainModel.FunctionType.Security)
                return ViewLevel.Security;
            else
                return ViewLevel.Actuator;
        }

        /// <summary>
        /// Recomputes the level from the payload with the same rules as Border_DragEnter, so the
        /// flags it set are the ones cleared here.
        /// </summary>
        private void Border_DragLeave(object sender, DragEventArgs e)
        {
            DropObject obj = e.Data.GetData(typeof(DropObject)) as DropObject;
            if (obj != null)
            {
                var senderElement = e.OriginalSource as FrameworkElement;
                if (senderElement == null)
                    return;

                UIOpening opening = senderElement.DataContext as UIOpening;
                var function = obj.Object as Domain.Function;
                if (function != null)
                {
                    HighlightGroups(false, opening,
                                    FunctionType2ViewLevel(function.Type));
                }
                else if (obj.Object is Actuator)
                {
                    HighlightGroups(false, opening, ViewLevel.Actuator);
                }
                else
                    HighlightGroups(false, opening);
            }
        }

        /// <summary>
        /// Sizes FacadeFrame to the space offered minus its margins, but only while its Width is
        /// unset (NaN). Once set, it is never recomputed. For example, 800 by 600 with a margin of
        /// 10 on each side gives 780 by 580.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (double.IsNaN(FacadeFrame.Width))
            {
                Thickness margin = FacadeFrame.Margin;

                FacadeFrame.Width = constraint.Width - margin.Left - margin.Right;
                FacadeFrame.Height = constraint.Height - margin.Top - margin.Bottom;
            }

            return base.MeasureOverride(constraint);
        }

        #region IFacadeConfigView

        /// <summary>
        /// Backing field for Facade. RebuildFacadeLayout and its helpers read it directly.
        /// </summary>
        private Domain.Facade facade;
        public Domain.Facade Facade
        {
            get
            {
                return facade;
            }
            set
            {
                // Assigning the same reference again only refreshes the zone outlines. Any other
                // value, including the first assignment, rebuilds the grid.
                var onlyUpdateGroups = (facade == value);
                facade = value;
                RebuildFacadeLayout(onlyUpdateGroups);
                // Raised after the rebuild, so listeners see the new openings list and zoom.
                Changed("Facade");
            }
        }

        private IBuCoController controller;
        public IBuCoController Controller
        {
            get 
            {
                return controller; 
            }
            set 
            {
                controller = value;
                
                // Replaces every binding on the view so that commands of a previous controller
                // stop working. The Properties binding lives on FacadeFrame and survives.
                this.CommandBindings.Clear();
                this.CommandBindings.AddRange(ManualControlCommand.GetAllBindings(Controller, this));
                this.CommandBindings.Add(new CommandBinding(LockFacade, OnLockFacadeCmd, CanLockFacadeCmd));
                this.CommandBindings.Add(new ManualCommandBinding(ManualControlCommand.Wink, Controller, this));

                Changed("Controller");
            }
        }

        /// <summary>
        /// Only clears the opening flags; no selection event is raised, so other views keep their
        /// state.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var o in openings)
                o.Selected = false;
        }

        /// <summary>
        /// A deferred query. It reflects the openings list and its Selected flags at the time it is
        /// enumerated, not when the getter was called.
        /// </summary>
        public IEnumerable<Domain.Opening> SelectedOpenings
        {
            get
            {
                return from o in openings where o.Selected select o.Opening;
            }
        }

        /// <summary>
        /// Each Can* setter raises Changed even when the value does not change, so bindings through
        /// DataContext always re-read it.
        /// </summary>
        private bool canUnbindActuator;
        public bool CanUnbindActuator
        {
            get { return canUnbindActuator; }
            set
            {
                canUnbindActuator = value;
                Changed("CanUnbindActuator");
            }
        }

        private bool canRenameActuator;
        public bool CanRenameActuator
        {
            get { return canRenameActuator; }
            set
            {
                canRenameActuator = value;
                Changed("CanRenameActuator");
            }
        }

        private bool canReplaceActuator;
        public bool CanReplaceActuator
        {
            get { return canReplaceActuator; }
            set
            {
                canReplaceActuator = value;
                Changed("CanReplaceActuator");
            }
        }

        private bool canSwapActuator;
        public bool CanSwapActuator
        {
            get { return canSwapActuator; }
            set
            {
                canSwapActuator = value;
                Changed("CanSwapActuator");
            }
        }

        private bool canAddComfortZone;
        public bool CanAddComfortZone
        {
            get { return canAddComfortZone; }
            set
            {
                canAddComfortZone = value;
                Changed("CanAddComfortZone");
            }
        }

        private bool canRenameComfortZone;
        public bool CanRenameComfortZone
        {
            get { return canRenameComfortZone; }
            set
            {
                canRenameComfortZone = value;
                Changed("CanRenameComfortZone");
            }
        }

        private bool canDeleteComfortZone;
        public bool CanDeleteComfortZone
        {
            get { return canDeleteComfortZone; }
            set
            {
                canDeleteComfortZone = value;
                Changed("CanDeleteComfortZone");
            }
        }

        private bool canRedefineComfortZone;
        public bool CanRedefineComfortZone
        {
            get { return canRedefineComfortZone; }
            set
            {
                canRedefineComfortZone = value;
                Changed("CanRedefineComfortZone");
            }
        }

        private bool canAddSecurityZone;
        public bool CanAddSecurityZone
        {
            get { return canAddSecurityZone; }
            set
            {
                canAddSecurityZone = value;
                Changed("CanAddSecurityZone");
            }
        }

        private bool canRenameSecurityZone;
        public bool CanRenameSecurityZone
        {
            get { return canRenameSecurityZone; }
            set
            {
                canRenameSecurityZone = value;
                Changed("CanRenameSecurityZone");
            }
        }

        private bool canRedefineSecurityZone;
        public bool CanRedefineSecurityZone
        {
            get { return canRedefineSecurityZone; }
            set
            {
                canRedefineSecurityZone = value;
                Changed("CanRedefineSecurityZone");
            }
        }

        /// <summary>
        /// Raised by the handlers above. Each raise checks for null first, so having no subscriber
        /// is allowed.
        /// </summary>
        public event FacadeSelectActuatorAction ActuatorSelected;
        public event FacadeSelectActuatorDropAction ActuatorDroped;
        public event FacadeConfigAction UnbindActuatorClicked;
        public event FacadeConfigAction RenameActuatorClicked;
        public event FacadeConfigAction ReplaceActuatorClicked;
        public event FacadeConfigAction SwapActuatorClicked;
        public event FacadeConfigAction AddComfortZoneClicked;
        public event FacadeConfigAction RenameComfortZoneClicked;
        public event FacadeConfigAction DeleteComfortZoneClicked;
        public event FacadeConfigAction RedefineComfortZoneClicked;
        public event FacadeConfigAction AddSecurityZoneClicked;
        public event FacadeConfigAction RenameSecurityZoneClicked;
        public event FacadeConfigAction RedefineSecurityZoneClicked;
        public event FacadeConfigAction CancelClicked;
        public event FacadeConfigAction SaveClicked;
        public event EventHandler<FunctionActuatorArgs> FunctionDropped;
        public event EventHandler<RemoteDropArgs> RemoteDropped;
        

        /// <summary>
        /// Opens the input dialog filled with defaultName and returns the edited text, which may be
        /// empty, or null when the dialog is cancelled. The owner is the main view only if it is a
        /// Window.
        /// </summary>
        public string AskComfortZoneName(string defaultName)
        {
            string label = Properties.strNewComfortZoneTitle;
            string result = defaultName;

            if (InputDialog.QueryInput(App.MainPresenter.View as Window,
                                       label, Properties.strEnterNameOfComfortZone, ref result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same contract as AskComfortZoneName, with the security-zone resource texts.
        /// </summary>
        public string AskSecurityZoneName(string defaultName)
        {
            string label = Properties.strNewSecurityZoneTitle;
            string result = defaultName;

            if (InputDialog.QueryInput(App.MainPresenter.View as Window,
                                       label, Properties.strEnterSecurityZoneName, ref result))
            {
                return result;
            }
            return null;                                        
        }

        /// <summary>
        /// The ShowError methods below each show a modal message box with fixed resource texts and
        /// only an OK button. Unlike the dialogs here, they pass no owner window.
        /// </summary>
        public void ShowErrorNoOpeningsSelected()
        {
            System.Windows.MessageBox.Show(Properties.strNoWindowsSelected,
                                           Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void ShowErrorComfortSecurityZoneOverlap()
        {
            System.Windows.MessageBox.Show(Properties.strCZSpansSZones,
                                           Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowErrorNoSecurityZoneFound()
        {
            System.Windows.MessageBox.Show(Properties.strNoSecurityZone, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorRedefineSecUnboundActuators()
        {
            System.Windows.MessageBox.Show(Properties.strActionLeavesMotorsWithoutSZ, Properties.strErrorTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorRedefineComfUnboundActuators()
        {
            System.Windows.MessageBox.Show(Properties.strActionLeavesMotorsWithoutCZ, Properties.strErrorTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorNoZoneSelected()
        {
            System.Windows.MessageBox.Show(Properties.strNoZoneSelected, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorSwapNumActuators()
        {
            System.Windows.MessageBox.Show(Properties.strExactly2Motors2swap, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorRenameNumActuators()
        {
            System.Windows.MessageBox.Show(Properties.strSelectJust1Motor4Rename, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorReplaceNumActuators()
        {
            System.Windows.MessageBox.Show(Properties.strSelectJust1Motor4Replace, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorZoneNameExists()
        {
            System.Windows.MessageBox.Show(Properties.strZoneAlreadyExists, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowErrorActuatorNameExists()
        {
            System.Windows.MessageBox.Show(Properties.strMotorNameAlreadyExists, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowErrorZoneNameEmpty()
        {
            System.Windows.MessageBox.Show(Properties.strNameCannotBeEmpty, Properties.strWarningTitle,
                                           MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Offers the groups by name and returns the chosen group, or null when the dialog is
        /// cancelled. Two groups with the same name make Dictionary.Add throw ArgumentException
        /// before any dialog opens.
        /// </summary>
        public Domain.Group AskSelectGroupToRedefine(IEnumerable<Domain.Group> groups)
        {
            Dictionary<string, object> opts = new Dictionary<string, object>();
            foreach (var g in groups)
                opts.Add(g.Name, g);
            
            {
                KeyValuePair<string, object> selected = new KeyValuePair<string, object>();
                if (SelectDialog.Show(App.MainPresenter.View as Window,
                                      Properties.strRedefineZoneSelectTargetZoneTitle,
                                      Properties.strRedefineZoneSelectTargetZone, opts, ref selected))
                {
                    return selected.Value as Domain.Group;
                }
            }
            return null;
        }

        /// <summary>
        /// Same pattern as AskSelectGroupToRedefine, with the delete-zone texts, so duplicate group
        /// names throw here too.
        /// </summary>
        public Domain.Group AskSelectGroupToTakeOver(IEnumerable<Domain.Group> groups)
        {
            Dictionary<string, object> opts = new Dictionary<string, object>();
            foreach (var g in groups)
                opts.Add(g.Name, g);

            {
                KeyValuePair<string, object> selected = new KeyValuePair<string, object>();
                if (SelectDialog.Show(App.MainPresenter.View as Window,
                                      Properties.strDeleteZoneSelectTargetZoneTitle,
                                      Properties.strDeleteZoneSelectTargetZone, opts, ref selected))
                {
                    return selected.Value as Domain.Group;
                }
            }
            return null;
        }

        /// <summary>
        /// Same pattern again, with the texts for adding a motor whose target zone could not be
        /// determined.
        /// </summary>
        public Domain.Group AskSelectGroupToAddTo(IEnumerable<Domain.Group> groups)
        {
            Dictionary<string, object> opts = new Dictionary<string, object>();
            foreach (var g in groups)
                opts.Add(g.Name, g);

            {
                KeyValuePair<string, object> selected = new KeyValuePair<string, object>();
                if (SelectDialog.Show(App.MainPresenter.View as Window,
                                      Properties.strAddMotorTargetZoneUnidentifiedTitle,
                                      Properties.strAddMotorTargetZoneUnidentified,
                                      opts, ref selected))
                {
                    return selected.Value as Domain.Group;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the group names and returns the dialog's boolean answer directly.
        /// </summary>
        public bool ConfirmRemoveEmptyGroups(IEnumerable<Domain.Group> groups)
        {
            return ListInfoDialog.Show(App.MainPresenter.View as Window,
                                       Properties.strRemoveEmptyZonesTitle,
                                       Properties.strRemoveEmptyZones,
                                       from g in groups select g.Name);
        }

        public bool ConfirmRemoveGroups(IEnumerable<Domain.Group> groups)
        {
            return ListInfoDialog.Show(App.MainPresenter.View as Window,
                                       Properties.strRemoveZonesTitle,
                                       Properties.strRemoveZones,
                                       from g in groups select g.Name);
        }

        /// <summary>
        /// Shows the actuator names in the same list dialog and returns its answer.
        /// </summary>
        public bool ConfirmUnbindActuators(IEnumerable<Domain.Actuator> actuators)
        {
            return ListInfoDialog.Show(App.MainPresenter.View as Window,
                                       Properties.strUnassignMotorsTitle,
                                       Properties.strUnassignMotors,
                                       from a in actuators select a.Name);
        }

        /// <summary>
        /// Starts the input with the actuator's current name. It returns the edited name, or null
        /// on cancel.
        /// </summary>
        public string AskNewActuatorName(Domain.Actuator actuator)
        {
            string label = Properties.strNameNewMotorTitle;
            string result = actuator.Name;

            if (InputDialog.QueryInput(App.MainPresenter.View as Window,
                                       label, Properties.strNameNewMotor, ref result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Fills the format with the old name, old ID, new name and new ID as arguments 0 to 3.
        /// Only a Yes answer returns true.
        /// </summary>
        public bool ConfirmReplaceActuator(Domain.Actuator oldActuator, Domain.Actuator newActuator)
        {
            return System.Windows.MessageBox.Show(string.Format(Properties.strReplaceMotor,
                                                      oldActuator.Name, oldActuator.ID,
                                                      newActuator.Name, newActuator.ID),
                                                  Properties.strReplaceMotorTitle,
                                                  MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        #endregion

        #region Zooming

        /// <summary>
        /// Default 100. The callback raises Changed and stores the value on every change under a
        /// key built from Facade, so it reads Facade.BuCo and Facade.Name each time the zoom
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel",
                                        typeof(int), typeof(FacadeConfigView),
                                        new UIPropertyMetadata(100, 
                                                               (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                                                               {
                                                                   var v = (FacadeConfigView)d;
                                                                   v.Changed("ZoomLevel");
                                                                   v.PersistSettings();
                                                               }));

        public int ZoomLevel
        {
            get
            {
                return (int)GetValue(ZoomLevelProperty);
            }
            set
            {
                SetValue(ZoomLevelProperty, value);
            }
        }

        /// <summary>
        /// The scroll viewer named Scroll in the XAML, exposed for the zoom interface.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get { return Scroll; }
        }

        /// <summary>
        /// Writes into the in-memory settings object; this method does not save the settings.
        /// </summary>
        private void PersistSettings()
        {
            Settings.Default.FacadeZoomLevel[GetZoomLevelKey()] = ZoomLevel;
        }

        /// <summary>
        /// Falls back to 100 for a facade with no stored zoom.
        /// </summary>
        private void LoadSettings()
        {
            ZoomLevel = Settings.Default.FacadeZoomLevel.Get(GetZoomLevelKey(), 100);
        }

        /// <summary>
        /// The key has the form MAC(name). Two facades with the same name on the same controller
        /// therefore share one zoom level.
        /// </summary>
        private string GetZoomLevelKey()
        {
            return string.Format("{0}({1})",
                                 Facade.BuCo.MACAddress, Facade.Name);
        }
        #endregion

        #region ManualControl

        /// <summary>
        /// Combines the selected openings' actuators with the actuator under keyboard focus,
        /// without duplicates. In comfort or security view, each zone that ContainsAll reports as
        /// fully covered is returned as its Group, and only the remaining actuators are returned on
        /// their own. For example, with zone Z holding A and B and with A, B and C selected,
        /// comfort view yields Z and C, while selecting only A yields A.
        /// </summary>
        public IEnumerable<IModelObject> SelectedItems
        {
            get
            {
                // Looks up focus in this view's focus scope, so clicking a cell (see
                // Cell_MouseLeftButtonDown and Grid_MouseDown) can add its actuator to the result.
                var focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as System.Windows.FrameworkElement;
                IEnumerable<Actuator> actuators = SelectedOpenings.Where(o => o.HasActuator).Select(o => o.Actuator).Distinct();
                
                if (focusedElement != null)
                {
                    var focusedOpening = focusedElement.DataContext as UIOpening;

                    if (focusedOpening != null && focusedOpening.Opening.HasActuator)
                    {
                        actuators = actuators.Union(new Actuator[] { focusedOpening.Opening.Actuator });
                    }

                }

                switch (View)
                {
                    case ViewLevel.Comfort:
                        {
                            IEnumerable<Group> coms = from a in actuators select a.ComfortZone;
                            var fullCZs = coms.Distinct().Where(cz => cz != null && actuators.ContainsAll(cz.Actuators));
                            var otherActuators = actuators.Except(fullCZs.SelectMany(cz => cz.Actuators));

                            return fullCZs.Cast<IModelObject>().Concat(otherActuators.Cast<IModelObject>());
                        }
                    case ViewLevel.Security:
                        {
                            IEnumerable<Group> secs = from a in actuators select a.SecurityZone;
                            var fullSZs = secs.Distinct().Where(sz => sz != null && actuators.ContainsAll(sz.Actuators));
                            var otherActuators = actuators.Except(fullSZs.SelectMany(sz => sz.Actuators));

                            return fullSZs.Cast<IModelObject>().Concat(otherActuators.Cast<IModelObject>());
                        }

                    case ViewLevel.Actuator:
                    default:
                        // At Actuator level the distinct actuators are returned as they are,
                        // without grouping.
                        return actuators.Cast<IModelObject>();
                }
            }
        }

        /// <summary>
        /// A read-only view still returns a DropObject, but with a null payload. Otherwise the
        /// payload is SelectedItems plus the actuator of the cell where the drag started, so
        /// dragging an unselected cell still carries its actuator.
        /// </summary>
        public Utilities.DnD.DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            if (!IsReadOnly)
            {
                var senderElement = originalSourceElement as FrameworkElement;
                var senderOpening = senderElement == null ? null : senderElement.DataContext as UIOpening;

                var modelObjects = senderOpening != null && senderOpening.Opening.HasActuator ? SelectedItems.Concat(new IModelObject[] { senderOpening.Opening.Actuator }).Distinct() : SelectedItems;
                return new Utilities.DnD.DropObject(source, modelObjects);
            }
            return new Utilities.DnD.DropObject(source, null);
        }
        #endregion

        /// <summary>
        /// A side change rebuilds the grid so that the side flag is applied.
        /// </summary>
        private void InsideOutside_Checked(object sender, RoutedEventArgs e)
        {
            // Passing false forces a full SetFacade, so the grid is rebuilt for the new side;
            // selection is reset and the zoom reloaded as in every rebuild.
            RebuildFacadeLayout(false);
        }

        /// <summary>
        /// Gives focus to the element that was clicked, which changes the focused element
        /// SelectedItems checks, as long as that element accepts focus.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var senderElement = sender as FrameworkElement;
            senderElement.Focus();
        }
    }
}
