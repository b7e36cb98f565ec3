/*
 * A user control for choosing either a named generic position from a collection or a specific
 * position and angle. When PositionName changes, or Positions_Changed runs, the control looks up
 * the GenericPosition whose ID matches the name and selects it, falling back to the first entry.
 * Selecting a position copies its Position and Angle into the dependency properties, but only
 * while IsPositionGeneric is true. Two events let a host supply a new position or work on the
 * current one, and the position a handler leaves in the arguments becomes the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SetPositionControl.xaml
    /// </summary>
    public partial class SetPositionControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Has no change callback, so assigning a new collection does not reselect by itself;
        /// reselection happens in PositionName_Changed or Positions_Changed.
        /// </summary>
        public static readonly DependencyProperty PositionsProperty = DependencyProperty.Register("Positions",
            typeof(ICollection<GenericPosition>), typeof(SetPositionControl),
            new UIPropertyMetadata(null, null));

        /// <summary>
        /// All available generic positions
        /// </summary>
        public ICollection<GenericPosition> Positions
        {
            get { return (ICollection<GenericPosition>)GetValue(PositionsProperty); }
            set { SetValue(PositionsProperty, value); }
        }

        #region SelectedPosition
        /// <summary>
        /// A plain field rather than a dependency property, so the UI only learns of changes
        /// through Changed("SelectedPosition").
        /// </summary>
        private GenericPosition selectedPosition;

        /// <summary>
        /// Currently selected generic position
        /// </summary>
        public GenericPosition SelectedPosition
        {
            get { return selectedPosition; }
            set
            {
                selectedPosition = value;
                // Assigning null, or any position while IsPositionGeneric is false, leaves
                // Position and Angle as they were.
                UpdatePosition();
                Changed("SelectedPosition");
            }
        }
        #endregion

        /// <summary>
        /// Switching to true re-applies the current selection's Position and Angle; switching to
        /// false changes nothing.
        /// </summary>
        public static readonly DependencyProperty IsPositionGenericProperty = DependencyProperty.Register("IsPositionGeneric",
            typeof(bool), typeof(SetPositionControl),
            new UIPropertyMetadata(false, IsPositionGeneric_Changed));

        /// <summary>
        /// Does the position refers to a generic position or is it a specific position?
        /// </summary>
        public bool IsPositionGeneric
        {
            get { return (bool)GetValue(IsPositionGenericProperty); }
            set { SetValue(IsPositionGenericProperty, value); }
        }

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(int),
            typeof(SetPositionControl), new UIPropertyMetadata(0));
        
        /// <summary>
        /// (Specfic) Position
        /// </summary>
        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(int),
            typeof(SetPositionControl), new UIPropertyMetadata(0));
        
        /// <summary>
        /// (Specfic) Angle
        /// </summary>
        public int Angle
        {
            get { return (int)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty PositionNameProperty = DependencyProperty.Register("PositionName", typeof(string),
            typeof(SetPositionControl), new UIPropertyMetadata("", PositionName_Changed));
        
        /// <summary>
        /// Name of the generic ID (if IsPositionGeneric is set to true). Otherwise ""
        /// </summary>
        public string PositionName
        {
            get { return (string)GetValue(PositionNameProperty); }
            // Bindings and SetValue bypass this setter, so Changed is only raised for code that
            // assigns the CLR property; reselection itself comes from the PositionNameProperty
            // callback.
            set { SetValue(PositionNameProperty, value); Changed("PositionName"); }
        }

        #region C'tor
        public SetPositionControl()
        {
            InitializeComponent();
            // Bindings inside LayoutRoot resolve against this control's own properties.
            LayoutRoot.DataContext = this;
            UpdatePosition();
        }
        #endregion

        #region Event Handler
        private static void IsPositionGeneric_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SetPositionControl ctrl = (SetPositionControl)sender;
            ctrl.UpdatePosition();
        }

        private static void PositionName_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SetPositionControl ctrl = sender as SetPositionControl;
            if (ctrl != null) ctrl.UpdateSelectedPosition();
        }

        /// <summary>
        /// Update the Position
        /// </summary>
        private void UpdatePosition()
        {
            // For example, with a selection whose Position is 50 and Angle is 30, both values are
            // copied only if IsPositionGeneric is true.
            if (IsPositionGeneric && selectedPosition != null)
            {
                Position = selectedPosition.Position;
                Angle = selectedPosition.Angle;
            }
        }

        /// <summary>
        /// Update Position and its name
        /// </summary>
        private void UpdateSelectedPosition()
        {
            ICollection<GenericPosition> positions = Positions;
            if (positions != null)
            {
                // Only an exact ID match counts, so an empty PositionName matches only a position
                // whose ID is also "".
                GenericPosition pos = positions.FirstOrDefault(p => p.ID == PositionName);

                if (IsPositionGeneric && pos != null)
                {
                    SelectedPosition = pos;
                }
                else
                {
                    // Used when the control is not generic or no ID matches; an empty collection
                    // yields null here.
                    SelectedPosition = positions.FirstOrDefault();
                }

                // Writing the ID back reruns PositionName_Changed only if the value differs, and
                // the second pass picks the same position, so it settles. For example, with IDs
                // "A" and "B" and name "C": "A" is selected, the name becomes "A", and the rerun
                // finds "A" and stops.
                PositionName = SelectedPosition != null ? SelectedPosition.ID : "";
            }
        }

        private void Positions_Changed(object sender, EventArgs e)
        {
            UpdateSelectedPosition();
        }

        public event EventHandler<PositionEventArgs> ManagePositionsSelected;
        private void PositionSelectionControl_AddPositionSelected(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler is attached.
            if (AddPositionSelected != null)
            {
                PositionEventArgs args = new PositionEventArgs();
                AddPositionSelected(this, args);

                // A null result from the handler means nothing is changed.
                if (args.Position != null)
                {
                    // Setting the name first triggers a lookup in Positions; the explicit
                    // assignment below then selects the returned position even if it is not in
                    // Positions or the control is not generic.
                    PositionName = args.Position.ID;
                    SelectedPosition = args.Position;
                }
            }
        }

        public event EventHandler<PositionEventArgs> AddPositionSelected;
        private void PositionSelectionControl_ManagePositionsSelected(object sender, RoutedEventArgs e)
        {
            if (ManagePositionsSelected != null)
            {
                // The handler receives the current selection, and whatever it leaves in
                // args.Position, including null, becomes the new selection; PositionName is not
                // updated here.
                PositionEventArgs args = new PositionEventArgs() { Position = SelectedPosition };
                ManagePositionsSelected(this, args);
                SelectedPosition = args.Position;
            }
        }

        #endregion

        #region INotifyPropertyChanged implementations
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copies the delegate first so that a handler removed concurrently cannot leave it
            // null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
