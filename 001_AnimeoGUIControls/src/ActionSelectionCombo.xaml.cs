/*
 * ComboBox that shows a one-line summary of a positioning action in ActionText, built from
 * Position, Angle and either a named generic position or a plain target. Changes to any of the
 * five inputs are caught through DependencyPropertyDescriptor hooks and re-announced as a
 * PropertyChanged for ActionText, so bindings to that computed property refresh. Two events pass
 * position-management requests from inner handlers on to outside subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for ActionSelectionCombo.xaml
    /// </summary>
    public partial class ActionSelectionCombo : ComboBox, INotifyPropertyChanged
    {
        public IEnumerable<GenericPosition> Positions
        {
            get { return (IEnumerable<GenericPosition>)GetValue(PositionsProperty); }
            set { SetValue(PositionsProperty, value); }
        }

        public bool IsPositionGeneric
        {
            get { return (bool)GetValue(IsPositionGenericProperty); }
            set { SetValue(IsPositionGenericProperty, value); }
        }

        /// <summary>
        /// Wraps IsPositionGeneric so that setting it also raises PropertyChanged under this name;
        /// the change to the dependency property itself then raises the ActionText notification
        /// through the hook on IsPositionGenericProperty.
        /// </summary>
        public bool IntIsPositionGeneric
        {
            get { return IsPositionGeneric; }
            set { IsPositionGeneric = value; Changed("IntIsPositionGeneric"); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int Angle
        {
            get { return (int)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public string PositionName
        {
            get { return (string)GetValue(PositionNameProperty); }
            set { SetValue(PositionNameProperty, value); }
        }

        public string ActionText
        {
            get
            {
                // Example: Position 40, Angle 10 and a PositionName matching the ID of a position
                // named Shade give "Shade (40% 10%)"; if no ID matches, the raw PositionName is
                // shown instead; the non-generic case gives "Goto 40% 10%".
                if (IntIsPositionGeneric)
                {
                    // A null Positions is treated as empty, because querying a
                    // null sequence throws.
                    var pos = (from p in this.Positions ?? Enumerable.Empty<GenericPosition>() where p.ID == this.PositionName select p).FirstOrDefault();
                    return String.Format("{0} ({1}% {2}%)", (pos != null ? pos.Name : PositionName), this.Position, this.Angle);
                }
                else
                    return String.Format("Goto {0}% {1}%", this.Position, this.Angle);
            }
        }

        public ActionSelectionCombo()
        {
            // These five properties are the ones ActionText reads. The hooks are added before
            // InitializeComponent so that values assigned from XAML also raise the ActionText
            // notification.
            DependencyPropertyDescriptor.FromProperty(ActionSelectionCombo.IsPositionGenericProperty, typeof(ActionSelectionCombo)).AddValueChanged(this, UpdateActionText);
            DependencyPropertyDescriptor.FromProperty(ActionSelectionCombo.PositionProperty, typeof(ActionSelectionCombo)).AddValueChanged(this, UpdateActionText);
            DependencyPropertyDescriptor.FromProperty(ActionSelectionCombo.AngleProperty, typeof(ActionSelectionCombo)).AddValueChanged(this, UpdateActionText);
            DependencyPropertyDescriptor.FromProperty(ActionSelectionCombo.PositionNameProperty, typeof(ActionSelectionCombo)).AddValueChanged(this, UpdateActionText);
            DependencyPropertyDescriptor.FromProperty(ActionSelectionCombo.PositionsProperty, typeof(ActionSelectionCombo)).AddValueChanged(this, UpdateActionText);
            InitializeComponent();
        }

        /// <summary>
        /// Both events are raised with the inner sender and arguments unchanged, so handlers see
        /// the originating element rather than this combo.
        /// </summary>
        public event EventHandler<PositionEventArgs> ManagePositionsSelected;
        public event EventHandler<PositionEventArgs> AddPositionSelected;


        /// <summary>
        /// Forwarding does nothing when no one has subscribed.
        /// </summary>
        private void SetPositionCtrl_AddPositionSelected(object sender, PositionEventArgs e)
        {
            if (AddPositionSelected != null)
                AddPositionSelected(sender, e);
        }

        private void SetPositionCtrl_ManagePositionsSelected(object sender, PositionEventArgs e)
        {
            if (ManagePositionsSelected != null)
                ManagePositionsSelected(sender, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; does nothing without subscribers.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Defaults are Positions null, IsPositionGeneric false, Position and Angle 0 and
        /// PositionName empty, so a fresh control shows "Goto 0% 0%".
        /// </summary>
        public static readonly DependencyProperty PositionsProperty = DependencyProperty.Register("Positions", typeof(IEnumerable<GenericPosition>), typeof(ActionSelectionCombo), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsPositionGenericProperty = DependencyProperty.Register("IsPositionGeneric", typeof(bool), typeof(ActionSelectionCombo), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(int), typeof(ActionSelectionCombo), new UIPropertyMetadata(0));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(int), typeof(ActionSelectionCombo), new UIPropertyMetadata(0));
        public static readonly DependencyProperty PositionNameProperty = DependencyProperty.Register("PositionName", typeof(string), typeof(ActionSelectionCombo), new UIPropertyMetadata(""));

        /// <summary>
        /// One handler serves all five hooks; it ignores which property changed and always
        /// re-announces ActionText.
        /// </summary>
        private void UpdateActionText(object sender, EventArgs e)
        {
            Changed("ActionText");
        }
    }
}
