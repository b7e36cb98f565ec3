/*
 * Displays a list of function parameters, picking a data template for each by its type, and passes
 * requests from the templates' child controls on to its host. Setting Parameters attaches a
 * PropertyChanged handler to each parameter and keeps that snapshot, so the handlers can be
 * detached when the value changes again. Those handlers and sensor updates raise change
 * notification for HasNoUnselectedSensors. Period, position and suntrack requests are re-raised as
 * this control's own events so the host can open its editors, and timer buttons add or remove
 * FunctionCommandTimer entries on the parameter's function.
 */
namespace BuCoClient.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using AnimeoGUIControls;
    using BuCoClient.Properties;
    using ZalnoTo.DomainModel;
    using Utilities;

    /// <summary>
    /// Interaction logic for FunctionParametersControl.xaml
    /// </summary>
    public partial class FunctionParametersControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Template/predicate pairs handed to GenericTemplateSelector in the order built by
        /// LoadTemplates; the field is static, so every new instance rebuilds it from its own
        /// resources.
        /// </summary>
        private static List<KeyValuePair<DataTemplate, Predicate<object>>> templates;

        /// <summary>
        /// The six events below let the host open or create periods, positions and suntrack
        /// positions; the control does not handle these requests itself and only forwards them.
        /// </summary>
        public event EventHandler<GenericEventArgs<TimePeriod>> ManagePeriodsSelected;
        public event EventHandler<GenericEventArgs<TimePeriod>> AddPeriodSelected;
        public event EventHandler<PositionEventArgs> ManagePositionsSelected;
        public event EventHandler<PositionEventArgs> AddPositionsSelected;
        public event EventHandler<SuntrackPositionEventArgs> ManageSuntrackPositionsSelected;
        public event EventHandler<SuntrackPositionEventArgs> AddSuntrackPositionsSelected;

        /// <summary>
        /// Snapshot of the parameters that currently carry Parameter_PropertyChanged, kept so
        /// exactly those instances can be detached later even if the bound enumerable changes.
        /// </summary>
        List<FunctionParameter> subscribedParameters;

        public FunctionParametersControl()
        {
            // LoadTemplates reads entries from this.Resources that the XAML defines, so it must
            // run after InitializeComponent has loaded them.
            this.InitializeComponent();

            // set all the data templates
            LoadTemplates();
            this.List.ItemTemplateSelector = new GenericTemplateSelector(templates);

            // Pointing both data contexts at the control lets the XAML bindings reach BuCo,
            // Parameters, Directions and HasNoUnselectedSensors directly.
            this.LayoutRoot.DataContext = this;
            this.List.DataContext = this;
        }

        /// <summary>
        /// Detaches the parameter handlers when the control is finalized.
        /// </summary>
        ~FunctionParametersControl()
        {
            UnsubscribeParameters();
        }

        /// <summary>
        /// The change callback discards the old and new values and passes EventArgs.Empty;
        /// BuCo_Changed would have to read the property itself.
        /// </summary>
        public static readonly DependencyProperty BuCoProperty = DependencyProperty.Register("BuCo", typeof(BuCo), typeof(FunctionParametersControl), new UIPropertyMetadata(null, (d, e) => ((FunctionParametersControl)d).BuCo_Changed(d, EventArgs.Empty)));
        public BuCo BuCo
        {
            get { return (BuCo)GetValue(BuCoProperty); }
            set { SetValue(BuCoProperty, value); }
        }

        void BuCo_Changed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// As with BuCo, the callback forwards no values, so Parameters_Changed reads the current
        /// Parameters value.
        /// </summary>
        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register("Parameters", typeof(IEnumerable<FunctionParameter>), typeof(FunctionParametersControl), new UIPropertyMetadata(null, (d, e) => ((FunctionParametersControl)d).Parameters_Changed(d, EventArgs.Empty)));
        public IEnumerable<FunctionParameter> Parameters
        {
            get { return (IEnumerable<FunctionParameter>)GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }

        /// <summary>
        /// Recomputed on every read: true when no parameter is a sensor list with zero sensors. For
        /// example, a text parameter plus a sensor list with Sensors.Count 0 gives false; add one
        /// sensor and it becomes true.
        /// </summary>
        public bool HasNoUnselectedSensors
        {
            get
            {
                return !this.Parameters.Any(p => p.IsSensorList && p.Sensors.Count == 0);
            }
        }

        void Parameters_Changed(object sender, EventArgs e)
        {
            // Detach from the previous set first, so a parameter that appears in both the old and
            // new sets is not subscribed twice.
            UnsubscribeParameters();
            // ToList fixes the instances being subscribed; when Parameters is null nothing is
            // subscribed and no notification is raised.
            var subscribed = this.Parameters != null ? this.Parameters.ToList() : null;
            if (subscribed != null)
            {
                foreach (var p in subscribed)
                    p.PropertyChanged += Parameter_PropertyChanged;
                subscribedParameters = subscribed;
                // Raised after subscribing so bindings re-read the property for the new set.
                Changed("HasNoUnselectedSensors");
            }
        }

        void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a HasValidValue change triggers re-evaluation; other parameter property changes
            // are ignored here.
            if (e.PropertyName == "HasValidValue")
                Changed("HasNoUnselectedSensors");
        }

        /// <summary>
        /// Used when user wants to add new time period 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TimersParameter_AddPeriodSelected(object sender, RoutedEventArgs e)
        {
            // Here a new time period is being created,
            // so use AddPeriodSelected event
            if (AddPeriodSelected != null)
            {
                // The period starts as null; a handler supplies the created period through
                // args.Object before the call returns.
                var args = new GenericEventArgs<TimePeriod>(null);
                this.AddPeriodSelected(this, args);

                // If user specified new time period, add it to a parameter
                if (args.Object != null) 
                {
                    
                    // The sender's DataContext is the parameter row the button belongs to; if it
                    // is not a FunctionParameter, the new period is not assigned.
                    var fe = sender as FrameworkElement;
                    var fp = fe.DataContext as FunctionParameter;
                    if (fp != null)
                    {
                        // The parameter refers to its period by ID, which
                        // TimeSetPeriodControl_ManagePeriodsSelected later matches against
                        // BuCo.TimePeriods.
                        fp.PeriodName = args.Object.ID;
                    }
                }
            }
        }

        void TimeSetPeriodControl_AddPeriodSelected(object sender, GenericEventArgs<TimePeriod> e)
        {
            // Re-raised with this control as sender and the child's own args object, so any value
            // a handler sets reaches the child.
            if (AddPeriodSelected != null)
                AddPeriodSelected(this, e);
        }


        void TimeSetPeriodControl_ManagePeriodsSelected(object sender, EventArgs e)
        {
            if (ManagePeriodsSelected != null)
            {
                var fe = sender as FrameworkElement;
                var fp = fe.DataContext as FunctionParameter;
                // Finds the period whose ID equals the parameter's PeriodName; with no parameter
                // or no match the host receives null.
                var period = fp != null ? this.BuCo.TimePeriods.FirstOrDefault(t => t.ID == fp.PeriodName) : null;

                var args = new GenericEventArgs<TimePeriod>(period);
                
                ManagePeriodsSelected(this, args);
            }
        }

        void SetPositionControl_AddPositionSelected(object sender, PositionEventArgs e)
        {
            // Forwarded unchanged to the host with this control as sender; the three handlers
            // below do the same for their events.
            if (AddPositionsSelected != null)
                AddPositionsSelected(this, e);
        }


        void SetPositionControl_ManageSelected(object sender, PositionEventArgs e)
        {
            if (ManagePositionsSelected != null)
                ManagePositionsSelected(this, e);
        }

        void SetSuntrackPositionControl_AddPositionSelected(object sender, SuntrackPositionEventArgs e)
        {
            if (AddSuntrackPositionsSelected != null)
                AddSuntrackPositionsSelected(this, e);
        }


        void SetSuntrackPositionControl_ManageSelected(object sender, SuntrackPositionEventArgs e)
        {
            if (ManageSuntrackPositionsSelected != null)
                ManageSuntrackPositionsSelected(this, e);
        }

        void AddTimerButton_Click(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var par = fe.Tag as FunctionParameter;
            // Adds only while the function holds fewer timers than Max. With Max 3 and 2 timers
            // one is added; with 3 a message shows the limit. A negative Max skips both branches,
            // so the click does nothing.
            if (par.Max >= 0 && par.Function.CommandTimers.Count < par.Max)
            {
                // Timer-type functions start each new entry at Actuator.PositionSecure for both
                // Position and Angle; other types set only TimerID.
                if (par.Function.Type == FunctionType.Timer)
                    par.Function.CommandTimers.Add(new FunctionCommandTimer { TimerID = par.ID, Position = Actuator.PositionSecure, Angle = Actuator.PositionSecure });
                else
                    par.Function.CommandTimers.Add(new FunctionCommandTimer { TimerID = par.ID });
            }
            else if (par.Max >= 0)
                MessageBox.Show(string.Format(BuCoClient.Properties.Resources.strMaxTimerIntervals, par.Max), BuCoClient.Properties.Resources.strMaxTimerIntervalsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        void AddLocalTimerButton_Click(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var par = fe.Tag as FunctionParameter;
            // Same cap rule as AddTimerButton_Click: a count below a non-negative Max adds, a full
            // count shows the limit message, and a negative Max does nothing.
            if (par.Max >= 0 && par.Function.CommandTimers.Count < par.Max)
            {
                // A local timer always starts with no local action (None, which activates) and is bound to this
                // parameter's ID.
                par.Function.CommandTimers.Add(new FunctionCommandTimer { TimerID = par.ID, LocalAction = FunctionTimerLocalAction.None });

            }
            else if (par.Max >= 0)
                MessageBox.Show(string.Format(BuCoClient.Properties.Resources.strMaxTimerIntervals, par.Max), BuCoClient.Properties.Resources.strMaxTimerIntervalsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        void RemoteTimerButton_Click(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            // Here the Tag holds the timer itself rather than a parameter, and the timer is
            // removed from its own function's list.
            var timer = fe.Tag as FunctionCommandTimer;
            timer.Function.CommandTimers.Remove(timer);
        }

        void SensorSelectionControl_SensorsUpdated(object sender, EventArgs e)
        {
            // The sensor selection changed, so bindings must re-read HasNoUnselectedSensors.
            Changed("HasNoUnselectedSensors");
        }

        private void UnsubscribeParameters()
        {
            if (subscribedParameters != null)
            {
                // Uses the stored snapshot, not Parameters, because by the time this runs
                // Parameters may already hold the new value.
                foreach (var p in subscribedParameters)
                    p.PropertyChanged -= Parameter_PropertyChanged;
                // Clearing makes a second call a no-op, for example from the finalizer after a
                // later Parameters change.
                subscribedParameters.Clear();
            }
        }

        private void LoadTemplates()
        {
            // Each predicate casts its item to FunctionParameter, so List items are expected to be
            // parameters. Several types, and any parameter with IsSensorList set, share
            // SensorsParameterTemplate. The last entry accepts every item and maps it to
            // TextParameterTemplate.
            templates = new List<KeyValuePair<DataTemplate, Predicate<object>>>
            {
              new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TextParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Text)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["ReadonlyTextParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.ReadonlyText)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["BoolParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Boolean)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["HiddenParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Hidden)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["PositionParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Position)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SuntrackPositionParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.SuntrackPosition)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TimePeriodParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.TimePeriod)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TimeSpanParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.TimeSpan)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["DirectionParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Direction)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.ValueDevice)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Position2D)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.WindSpeedSensors)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Sensors)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.SunSensors)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SensorsParameterTemplate"], 
                p => ((FunctionParameter)p).IsSensorList)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["SpeedParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.WindSpeed)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["LightParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.LightLevel)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TempratureParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Temperature)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TimersParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.Timers)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["LocalTimersParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.LocalTimers)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["WindDirRangeAngleParameterTemplate"], 
                p => ((FunctionParameter)p).Type == FunctionParameterType.DirectionSpan)
            , new KeyValuePair<DataTemplate, Predicate<object>>( 
                (DataTemplate)this.Resources["TextParameterTemplate"], 
                p => true)
            };
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // Copying the delegate to a local makes the null check and the call use the same
            // handler list.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        /// <summary>
        /// A new array of sixteen compass points on each read, ordered clockwise from North.
        /// </summary>
        public string[] Directions
        {
            get
            {
                return new[] { 
                                 "North", 
                                 "North North-east",
                                 "North-east",
                                 "East North-east",
                                 "East",
                                 "East South-east",
                                 "South-east",
                                 "South South-east",
                                 "South",
                                 "South South-west",
                                 "South-west",
                                 "West South-west",
                                 "West",
                                 "West North-west",
                                 "North-west",
                                 "North North-west"
                             };
            }
        }
    }
}
