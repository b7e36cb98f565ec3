/*
 * Lets the user choose between a regular position and a suntrack position for a FunctionParameter,
 * and keeps that parameter, the radio buttons and the selected position objects in step. A new
 * Parameter selects the matching SuntrackPosition and Position from the bound collections, checks
 * the radios and starts the matching storyboards. Choosing a SuntrackPosition writes its ID back
 * into the parameter, and in generic mode also its limits. The radio handlers write UseSuntrack
 * and IsSuntrackGeneric into the parameter, and add or manage requests from the inner selection
 * controls are re-raised as this control's own events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using System.Linq;
using System.Windows.Media.Animation;

namespace AnimeoGUIControls
{
    public partial class SetSuntrackPositionControl : UserControl
    {
        #region DependencyProperties
        /// <summary>
        /// Candidate regular positions, searched by PositionName in Parameter_Changed. There is no
        /// change callback, so replacing this collection does not reselect Position.
        /// </summary>
        public static readonly DependencyProperty PositionsProperty =
            DependencyProperty.Register("Positions",
                                        typeof(ICollection<GenericPosition>),
                                        typeof(SetSuntrackPositionControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Replacing this collection re-runs the lookup of SuntrackPosition by the parameter's
        /// SuntrackName.
        /// </summary>
        public static readonly DependencyProperty SuntrackPositionsProperty =
                        DependencyProperty.Register("SuntrackPositions",
                                                       typeof(ICollection<SuntrackPosition>),
                                                       typeof(SetSuntrackPositionControl),
                                                       new UIPropertyMetadata(null, (d, e) => ((SetSuntrackPositionControl)d).SuntrackPositions_Changed(d, EventArgs.Empty)));
                                                       
        public ICollection<GenericPosition> Positions
        {
            get { return (ICollection<GenericPosition>)GetValue(PositionsProperty); }
            set { SetValue(PositionsProperty, value); }
        }

        public ICollection<SuntrackPosition> SuntrackPositions
        {
            get { return (ICollection<SuntrackPosition>)GetValue(SuntrackPositionsProperty); }
            set { SetValue(SuntrackPositionsProperty, value); }
        }
        
        /// <summary>
        /// Assigning a new parameter object syncs the whole control from it. Changing properties
        /// inside the same object does not raise this callback.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(FunctionParameter),
                                        typeof(SetSuntrackPositionControl),
                                        new UIPropertyMetadata(null, (d, e) => ((SetSuntrackPositionControl)d).Parameter_Changed(d, EventArgs.Empty)));

        public FunctionParameter Parameter
        {
            get { return (FunctionParameter)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        public static readonly DependencyProperty PositionProperty =
             DependencyProperty.Register("Position",
                                         typeof(GenericPosition),
                                         typeof(SetSuntrackPositionControl),
                                         new UIPropertyMetadata(null));

        public GenericPosition Position
        {
            get { return (GenericPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so selecting the same object
        /// again writes nothing back to Parameter.
        /// </summary>
        public static readonly DependencyProperty SuntrackPositionProperty =
             DependencyProperty.Register("SuntrackPosition",
                                         typeof(SuntrackPosition),
                                         typeof(SetSuntrackPositionControl),
                                         new UIPropertyMetadata(null, (d, e) => ((SetSuntrackPositionControl)d).SuntrackPosition_Changed(d, EventArgs.Empty)));

        public SuntrackPosition SuntrackPosition
        {
            get { return (SuntrackPosition)GetValue(SuntrackPositionProperty); }
            set { SetValue(SuntrackPositionProperty, value); }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised with this control as sender when the inner selection controls ask to add or
        /// manage positions.
        /// </summary>
        public event EventHandler<PositionEventArgs> ManagePositionsSelected;
        public event EventHandler<PositionEventArgs> AddPositionSelected;
        public event EventHandler<SuntrackPositionEventArgs> ManageSuntrackPositionsSelected;
        public event EventHandler<SuntrackPositionEventArgs> AddSuntrackPositionSelected;
        
        #endregion


        public SetSuntrackPositionControl()
        {            
            InitializeComponent();
            
            // Only LayoutRoot is bound to the control itself, so inner bindings read these
            // properties while the control's own DataContext stays with its host.
            LayoutRoot.DataContext = this;
            
        }

        private void Parameter_Changed(object sender, EventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                var suntrackPositions = this.SuntrackPositions;
                if (suntrackPositions != null)
                {
                    // Assigned before the radios are set, so its change callback copies limits
                    // according to the parameter's current IsSuntrackGeneric. The result is null
                    // when SuntrackName has no match.
                    this.SuntrackPosition = suntrackPositions.FirstOrDefault(p => p.ID == param.SuntrackName);
                }
                if (param.IsSuntrackGeneric)
                {
                    GenericSuntrackRadio.IsChecked = true;
                }
                else
                {
                    CustomSuntrackRadio.IsChecked = true;
                }
                // select tabs
                if (param.UseSuntrack)
                {
                    SuntrackPositionRadio.IsChecked = true;
                    // Each branch begins one OnChecked and one OnUnchecked storyboard resource
                    // with opposite numbers, matched to the radio it checks.
                    var sb = this.FindResource("OnChecked1") as Storyboard;
                    sb.Begin();
                    var sb2 = this.FindResource("OnUnchecked2") as Storyboard;
                    sb2.Begin();
                }
                else
                {                    
                    RegularPositionRadio.IsChecked = true;
                    var sb = this.FindResource("OnChecked2") as Storyboard;
                    sb.Begin();
                    var sb2 = this.FindResource("OnUnchecked1") as Storyboard;
                    sb2.Begin();
                }

                // search position object that matches the parameter
                var positions = this.Positions;
                if (positions != null)
                {
                    var pos = positions.FirstOrDefault(p => p.ID == param.PositionName);
                    // Position keeps its previous value when no match is found, whereas
                    // SuntrackPosition above becomes null.
                    if (pos != null)
                    {
                        this.Position = pos;
                    }
                }
            }
            else
            {
                // With no parameter only the custom radio is reset; Position and SuntrackPosition
                // keep their old values.
                CustomSuntrackRadio.IsChecked = true;
            }            
        }

        private void SuntrackPositions_Changed(object sender, EventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                // search position object that matches the parameter
                var positions = this.SuntrackPositions;
                if (positions != null)
                {
                    // Same lookup as in Parameter_Changed, but an unmatched ID keeps the current
                    // SuntrackPosition.
                    var pos = positions.FirstOrDefault(p => p.ID == param.SuntrackName);
                    if (pos != null)
                    {
                        this.SuntrackPosition = pos;
                    }
                }
            }
        }

        private void SuntrackPosition_Changed(object sender, EventArgs e)
        {
            var param = Parameter;
            var pos = SuntrackPosition;
            if (param != null && pos != null)
            {
                // Limits are copied only in generic mode, so in custom mode the parameter keeps
                // its own maximum, unsupported and minimum-move values.
                param.SuntrackName = pos.ID;
                if (param.IsSuntrackGeneric)
                {
                    param.MaximumPosition = pos.MaximumPosition;
                    param.MaximumAngle = pos.MaximumAngle;
                    param.UnsupportedPosition = pos.UnsupportedPosition;
                    param.UnsupportedAngle = pos.UnsupportedAngle;
                    param.MinimumPositionMove = pos.MinimumPositionMove;
                    param.MinimumAngleMove = pos.MinimumAngleMove;
                }
            }
        }

        #region Event Proxies

        private void PositionSelectionControl_AddPositionSelected(object sender, PositionEventArgs e)
        {
            if (AddPositionSelected != null)
            {
                // Forwards the inner control's args unchanged, with this control as sender.
                AddPositionSelected(this, e);
            }
        }

        private void PositionSelectionControl_ManagePositionsSelected(object sender, PositionEventArgs e)
        {
            if (ManagePositionsSelected != null)
            {
                ManagePositionsSelected(this, e);
            }
        }

        private void SuntrackPositionSelectionControl_AddPositionSelected(object sender, RoutedEventArgs e)
        {
            if (AddSuntrackPositionSelected != null)
            {
                // Handlers get empty args and may fill Position with a newly added suntrack
                // position. If they do, it becomes the selection, and its change callback stores
                // its ID in the parameter.
                SuntrackPositionEventArgs a = new SuntrackPositionEventArgs();
                AddSuntrackPositionSelected(this, a);
                if (a.Position != null)
                {
                    this.SuntrackPosition = a.Position;
                }
            }
        }

        private void SuntrackPositionSelectionControl_ManagePositionsSelected(object sender, RoutedEventArgs e)
        {
            if (ManageSuntrackPositionsSelected != null)
            {
                // Passes the current selection so handlers know which suntrack position to manage.
                ManageSuntrackPositionsSelected(this, new SuntrackPositionEventArgs() { Position = SuntrackPosition });
            }
        }
        #endregion

        private void CustomSuntrackRadio_Checked(object sender, RoutedEventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                // Switching to custom only clears the flag; the limits already in the parameter
                // stay.
                param.IsSuntrackGeneric = false;
            }
        }

        private void GenericSuntrackRadio_Checked(object sender, RoutedEventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                param.IsSuntrackGeneric = true;
            }
            // Called directly because SuntrackPosition itself did not change, so its callback
            // would not copy the selected position's limits into the now generic parameter.
            this.SuntrackPosition_Changed(sender, e);
        }

        private void SuntrackPositionRadio_Checked(object sender, RoutedEventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                // Only the mode flag is written; SuntrackName and any stored position name stay
                // untouched.
                param.UseSuntrack = true;
            }
        }

        private void RegularPositionRadio_Checked(object sender, RoutedEventArgs e)
        {
            var param = Parameter;
            if (param != null)
            {
                param.UseSuntrack = false;
            }
        }
    }

    /// <summary>
    /// Carries a suntrack position between this control and its handlers. The control sets it for
    /// manage requests, and a handler sets it for add requests.
    /// </summary>
    public class SuntrackPositionEventArgs : EventArgs
    {
        public SuntrackPosition Position { get; set; }
    }
}
