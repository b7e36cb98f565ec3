/*
 * Draws an actuator's current position as a light-blue bar whose height follows
 * State.CurrentPosition, clamped to 0–100. The control subscribes to PropertyChanged on the
 * assigned Actuator and on its current State object. It moves the State subscription when the
 * actuator reports a new State, and moves both when a new Actuator is assigned. Every trigger,
 * including each layout pass, ends in RebuildLayout, which replaces Content only when the clamped
 * position differs from the last one drawn. Model notifications reach the UI thread through
 * Dispatch.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using ZalnoTo.DomainModel;

 namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for ActuatorImageControl.xaml
    /// </summary>
    public partial class ActuatorImageControl : UserControl, INotifyPropertyChanged
    {
        ImageSource source;
        private ImageSource Source
        {
            get { return source; }
            set { source = value; Changed("Source"); }
        }
        /// <summary>
        /// Last clamped position drawn; int.MinValue forces the next RebuildLayout to redraw, since
        /// clamped values never reach it.
        /// </summary>
        int lastPosition;

        /// <summary>
        /// The actuator currently subscribed to, kept so its handler can be removed once another is
        /// assigned; detachState removes the handler from whichever State was hooked.
        /// </summary>
        Actuator actuator;
        Action detachState;
        public Actuator Actuator
        {
            get { return (Actuator)GetValue(ActuatorProperty); }
            set { SetValue(ActuatorProperty, value); }
        }

        public ActuatorImageControl()
        {
            InitializeComponent();
            LayoutUpdated += new EventHandler(ActuatorImageControl_LayoutUpdated);
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ActuatorProperty, typeof(ActuatorImageControl));
            dpd.AddValueChanged(this, OnActuatorChanged);
        }

        void ActuatorImageControl_LayoutUpdated(object sender, EventArgs e)
        {
            RebuildLayout();
        }

        private void OnActuatorChanged(object sender, EventArgs args)
        {
            // Reset so the new actuator is drawn even if its position equals the old one's.
            lastPosition = int.MinValue;
            RebuildLayout();
            if (Actuator != null)
            {
                ((ModelObject)Actuator).PropertyChanged += Actuator_PropertyChanged;
            }
            HookState();
            // The previous actuator is unhooked only after the new one is hooked, then the new one
            // is remembered for the next change.
            if (actuator != null)
            {
                ((ModelObject)actuator).PropertyChanged -= Actuator_PropertyChanged;
            }
            actuator = Actuator;
        }

        void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any State property change leads here; RebuildLayout itself skips the work unless the
            // position actually changed.
            Dispatch(() =>
                {
                    RebuildLayout();
                });
        }

        void Actuator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                // A replaced State object needs its subscription moved before redrawing, or
                // changes on the new State would go unnoticed.
                case "State":
                    Dispatch(() =>
                    {
                        HookState();
                        RebuildLayout();
                    });
                    break;
            }
        }

        private void HookState()
        {
            if (detachState != null)
                detachState();
            detachState = null;
            if (Actuator == null || Actuator.State == null)
                return;
            // The closure keeps this State instance, so detaching still targets it after
            // Actuator.State has been replaced.
            var state = Actuator.State;
            state.PropertyChanged += State_PropertyChanged;
            detachState = () => { state.PropertyChanged -= State_PropertyChanged; };
        }

        private void RebuildLayout()
        {
            int currentPosition;
            // With no actuator or no state the bar is drawn at position 100.
            if (Actuator != null && Actuator.State != null)
            {
                currentPosition = Actuator.State.CurrentPosition;
                if (currentPosition > 100)
                    currentPosition = 100;
                if (currentPosition < 0)
                    currentPosition = 0;
            }
            else
                currentPosition = 100;

            // Skipping unchanged positions stops LayoutUpdated from rebuilding on every pass;
            // replacing Content schedules another layout pass.
            if (currentPosition == lastPosition)
                return;
            else
                lastPosition = currentPosition;

            Grid outerGrid = new Grid();

            RowDefinition rdMaxOpen = new RowDefinition();
            RowDefinition rdMinOpen = new RowDefinition();
            // Star weights: position 30 gives 40* over 70*, so the first row takes 40/110 of the
            // height; 100 gives 110* over 0*, and 0 still leaves a 10/110 sliver.
            rdMaxOpen.Height = new GridLength(currentPosition + 10, GridUnitType.Star);
            rdMinOpen.Height = new GridLength(100 - currentPosition, GridUnitType.Star);
            outerGrid.RowDefinitions.Add(rdMaxOpen);
            outerGrid.RowDefinitions.Add(rdMinOpen);

            // The border has no Grid.Row set, so it sits in the first row and its height follows
            // the position.
            Border shadowOnBorder = new Border();
            shadowOnBorder.BorderBrush = Brushes.CornflowerBlue;
            shadowOnBorder.Margin = new Thickness(2);
            shadowOnBorder.BorderThickness = new Thickness(1);
            shadowOnBorder.Background = Brushes.LightBlue;
            outerGrid.Children.Add(shadowOnBorder);

            Content = outerGrid;
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        public void Dispatch(Action act)
        {
            // Runs inline on the UI thread; otherwise Invoke blocks the calling thread until the
            // action has completed there.
            if (Dispatcher.CheckAccess())
                act();
            else
                Dispatcher.Invoke(act);
        }

        public static readonly DependencyProperty ActuatorProperty = DependencyProperty.Register("Actuator", typeof(

Actuator), typeof(ActuatorImageControl), new UIPropertyMetadata(null));
    }
}
