/*
 * Holds a list of actuators for binding and starts a drag-and-drop move carrying one actuator once
 * the left button is pressed and moved far enough. A press stores the start point, each move
 * compares the pointer against it using the system drag thresholds, and StartDrag wraps the
 * element's data in a DataObject and blocks in DoDragDrop. The isDragging flag keeps further move
 * events from starting a second drag meanwhile.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ZalnoTo;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SimpleActuatorListControl.xaml
    /// </summary>
    public partial class SimpleActuatorListControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor, and the setter is private, so callers add to and clear this
        /// one instance.
        /// </summary>
        public ObservableCollection<ZalnoTo.DomainModel.Actuator> Actuators { get; private set; }
        /// <summary>
        /// Both this point and the move position come from GetPosition(null), so they share one
        /// coordinate space.
        /// </summary>
        Point startPos;
        bool isDragging = false;

        public SimpleActuatorListControl()
        {
            // Bindings in the markup resolve against this control, so they can reach Actuators
            // directly.
            this.DataContext = this;

            Actuators = new ObservableCollection<ZalnoTo.DomainModel.Actuator>();

            InitializeComponent();
        }

        private void Actuator_Pressed(object sender, MouseButtonEventArgs e)
        {
            startPos = e.GetPosition(null);
        }

        private void Actuator_Move(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !isDragging)
            {
                Point position = e.GetPosition(null);

                // For example, with a threshold of 4, moving 5 pixels on either axis starts the
                // drag, while jitter under the threshold on both axes does not.
                if (Math.Abs(position.X - startPos.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - startPos.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(sender, e);
                }
            }
        }

        private void StartDrag(object sender, MouseEventArgs e)
        {
            isDragging = true;
            FrameworkElement element = (FrameworkElement)sender;
            // Throws InvalidCastException if the element's DataContext is not an Actuator.
            ZalnoTo.DomainModel.Actuator data = (ZalnoTo.DomainModel.Actuator)element.DataContext;
            // Stored under the Actuator type as its format, so a drop target reads it back with
            // that type.
            DataObject dragData = new DataObject(typeof(ZalnoTo.DomainModel.Actuator), data);
            // DoDragDrop blocks until the drop completes or is cancelled, so the flag is cleared
            // only after the drag ends.
            DragDrop.DoDragDrop(element, dragData, DragDropEffects.Move);
            isDragging = false;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property, or does nothing when no handler is
        /// attached.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members
    }
}
