/*
 * Shows an actuator's position by animating FillArea's height as a percentage of the control's own
 * height. On load the actuator is taken from the DataContext, and a DoubleAnimation from current
 * to target height over the state's TimeLeft is attached to FillArea and stopped at once. After
 * that the control follows the state's PropertyChanged events. A CurrentPosition change sets the
 * height directly while no animation runs. A MovingDirection change either restarts the animation
 * or stops it and snaps to the current height. The handler is detached on Unloaded and in the
 * finalizer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls {
    /// <summary>
    /// Interaction logic for WindowAnimationCtrl.xaml
    /// </summary>
    public partial class WindowAnimationCtrl : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// Once this is set, Subscribe does nothing, so a later DataContext change does not pick a
        /// new actuator; the setter does not attach handlers.
        /// </summary>
        Actuator actuator = null;
        public Actuator Actuator { get { return this.actuator; } set { this.actuator = value; } }

        public static readonly DependencyProperty FillAreaBrushProperty = DependencyProperty.Register(
            "FillAreaBrush", typeof(Brush), typeof(WindowAnimationCtrl), new UIPropertyMetadata(Brushes.Gray)
        );
        public Brush FillAreaBrush {
            get { return (Brush)GetValue(FillAreaBrushProperty); }
            set { SetValue(FillAreaBrushProperty, value); }
        }

        /// <summary>
        /// The animation object is reused and its From, To and Duration are rewritten on each
        /// restart; the clock is replaced each time.
        /// </summary>
        DoubleAnimation animation;
        AnimationClock animationClock;
        PropertyChangedEventHandler changedHandler;
        public WindowAnimationCtrl() {
            InitializeComponent();
            // Bindings inside LayoutRoot resolve against this control's properties, while the
            // control's own DataContext, which Subscribe reads, stays inherited.
            LayoutRoot.DataContext = this;
            this.Loaded += WindowAnimationCtrl_Loaded;
            this.Unloaded += WindowAnimationCtrl_Unloaded;
            // Kept in a field so that -= removes the same delegate instance that += added.
            changedHandler = new PropertyChangedEventHandler(changed_PropertyChanged);
        }

        void WindowAnimationCtrl_Unloaded(object sender, RoutedEventArgs e) {
            if (actuator != null && actuator.State != null)
                actuator.State.PropertyChanged -= changedHandler;
        }


        /// <summary>
        /// On the first load animationClock is still null, so setup happens in Subscribe. On a
        /// reload the handler is removed and re-added so it is attached exactly once, and a
        /// synthetic MovingDirection change brings the fill back in line with the state.
        /// </summary>
        void WindowAnimationCtrl_Loaded(object sender, RoutedEventArgs e) {
            if (this.DataContext != null) {
                if (animationClock != null && actuator != null && actuator.State != null) {
                    actuator.State.PropertyChanged -= changedHandler;
                    actuator.State.PropertyChanged += changedHandler;
                    changed_PropertyChanged(actuator.State, new PropertyChangedEventArgs("MovingDirection"));
                }
                Subscribe();
            }
        }
        void Subscribe() {
            if (actuator == null) {
                // DataContext may be a UIOpening or an Actuator; any other value leaves actuator
                // null, so the next Loaded tries again.
                UIOpening uiOpening = this.DataContext as UIOpening;
                if (uiOpening != null) {
                    actuator = uiOpening.Opening.Actuator;
                } else {
                    actuator = this.DataContext as Actuator;
                }
                if (actuator != null && actuator.State != null) {
                    this.animation = new DoubleAnimation(
                        CurrentPosition, TargetPosition,
                        actuator.State.TimeLeft
                    );
                    animationClock = animation.CreateClock();
                    FillArea.ApplyAnimationClock(
                        FrameworkElement.HeightProperty,
                        animationClock
                    );
                    // Stopped at once so nothing moves until a MovingDirection change begins it;
                    // while the clock is stopped the animation holds no value, so setting Height
                    // directly takes effect.
                    animationClock.Controller.Stop();



                    if (actuator != null && actuator.State != null)
                        actuator.State.PropertyChanged += changedHandler;
                    Changed("CurrentPosition");
                }
            }
        }


        ~WindowAnimationCtrl() {
            if (actuator != null && actuator.State != null)
                actuator.State.PropertyChanged -= changedHandler;
        }


        /// <summary>
        /// Events may arrive off the UI thread, so each UI change is run through the animation's
        /// Dispatcher.
        /// </summary>
        void changed_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "CurrentPosition") {
                animation.Dispatcher.Invoke(() => {
                    if (animationClock.CurrentState == ClockState.Stopped) {
                        FillArea.Height = CurrentPosition;
                    }
                    Changed("CurrentPosition");
                });
            }
            if (e.PropertyName == "MovingDirection") {
                // Exceptions from reading the state or updating the fill are caught and dropped
                // here, so they never reach the code raising the event.
                try {
                    if (actuator.State.Status == ActuatorStatus.Moving && actuator.State.MovingDirection != ZalnoTo.DomainModel.MovingDirection.Stopped) {
                        MovingDirectionChanged();
                    } else {
                        // CheckAccess avoids a blocking Invoke when the event is already on the UI
                        // thread.
                        if (animation.Dispatcher.CheckAccess()) {
                            if (animationClock.CurrentState != ClockState.Stopped)
                                animationClock.Controller.Stop();
                            FillArea.Height = CurrentPosition;
                        } else
                            animation.Dispatcher.Invoke(new Action(() => {
                                if (animationClock.CurrentState != ClockState.Stopped)
                                    animationClock.Controller.Stop();
                                FillArea.Height = CurrentPosition;
                            }));
                    }
                } catch (Exception) {
                }

            }

        }

        /// <summary>
        /// Stops any running clock, reloads From, To and Duration from the live state, then begins
        /// a new clock. For example, with ActualHeight 200, position 25, target 75 and TimeLeft 3
        /// s, the fill grows from 50 to 150 over 3 seconds.
        /// </summary>
        void MovingDirectionChanged() {
            if (actuator.State.Status == ActuatorStatus.Moving) {
                animation.Dispatcher.Invoke(new Action(() => {
                    if (animationClock.CurrentState != ClockState.Stopped)
                        animationClock.Controller.Stop();

                    animation.From = CurrentPosition;
                    animation.To = TargetPosition;
                    animation.Duration = actuator.State.TimeLeft;
                    animationClock = animation.CreateClock();
                    FillArea.ApplyAnimationClock(
                        FrameworkElement.HeightProperty,
                        animationClock
                    );
                    animationClock.Controller.Begin();

                }));
            }
        }

        /// <summary>
        /// Percent of ActualHeight, with only negative results clamped to 0: 40 on a 250-high
        /// control gives 100, and -10 gives 0. Before layout ActualHeight is 0, so every position
        /// is 0.
        /// </summary>
        private double GetRelativeHeight(int percent) {
            double result = this.ActualHeight * (double)(((double)percent) / 100);
            if (result >= 0)
                return result;
            else
                return 0;
        }

        /// <summary>
        /// Returns 0 when no actuator or state is known.
        /// </summary>
        public double CurrentPosition {
            get {
                if (actuator != null && actuator.State != null) {
                    return GetRelativeHeight(actuator.State.CurrentPosition);
                }
                return 0;
            }
        }
        public double TargetPosition {
            get {
                if (actuator != null && actuator.State != null) {
                    return GetRelativeHeight(actuator.State.TargetPosition);
                }
                return 0;
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string property) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
