/*
 * Presents one actuator slot of a grid as a bindable object that drives a FacadeCellControl.
 * Setting the actuator, state, display mode, row, column or element re-renders the cell through
 * UpdateCellControl, which does nothing until an element is attached, and raises PropertyChanged.
 * Selection chooses between a normal and a selected brush pair. Mouse enter and leave on the
 * attached element toggle Hovering, which swaps border and background and later restores them from
 * the selection state. The brush pairs are plain properties, so changing one shows only at the
 * next Selected assignment.
 */
using System;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace AnimeoGUIControls {
    public class UIActuator : INotifyPropertyChanged {
        private Actuator actuator = null;
        private ActuatorState actuatorState = null;
        private UIActuatorDisplayMode  displayMode;
        private bool selected = false;
        private int column;
        private int row;
        private bool hovering = false;

        private FacadeCellControl element = null;

        public Actuator Actuator {
            get { return actuator; }

            set {
                actuator = value;
                UpdateCellControl();
                Changed("Actuator");
            }
        }
       
     public ActuatorState ActuatorState
        {
            get { return actuatorState; }

            set
            {
                actuatorState = value;
                UpdateCellControl();
                Changed("ActuatorState");
            }
        }
        
        public UIActuatorDisplayMode DisplayMode {
            get { return displayMode; }

            set {
                displayMode = value;
                UpdateCellControl();
                Changed("DisplayMode");
            }
        }

        public bool Selected {
            get { return selected; }

            set {
                selected = value;
                // Copies the matching pair into BorderBrush and Background. Those are
                // auto-properties that raise no notification of their own, so the Changed calls
                // below announce them.
                if(selected) {
                    BorderBrush = SelectedBorderBrush;
                    Background = SelectedBackground;
                } else {
                    BorderBrush = NormalBorderBrush;
                    Background = NormalBackground;
                }
                Changed("Selected");
                Changed("BorderBrush");
                Changed("Background");
            }
        }

        public int Column {
            get { return column; }

            set {
                column = value;
                UpdateCellControl();

                Changed("Column");
            }
        }

        public int Row {
            get { return row; }

            set {
                row = value;
                UpdateCellControl();
                Changed("Row");
            }
        }

        public bool Hovering {
            get { return hovering; }

            set {
                hovering = value;
                // Example: when selected, the border is LightGreen and the background Lime. On
                // hover, the border becomes Lime and the background LightGreen.
                if(hovering) {
                    Brush swapBrush = BorderBrush;
                    BorderBrush = Background;
                    Background = swapBrush;
                } else {
                    // Reassigning Selected copies the pair for the current selection state back,
                    // which undoes the swap and raises the brush notifications.
                    Selected = selected;
                }
                Changed("Hovering");
                Changed("BorderBrush");
                Changed("Background");
            }
        }
        public Brush NormalBorderBrush { get; set; }
        public Brush NormalBackground { get; set; }
        public Brush SelectedBorderBrush { get; set; }
        public Brush SelectedBackground { get; set; }
        public Brush BorderBrush { get; set; }
        public Brush Background { get; set; }

        public FacadeCellControl Element {
            get { 
                return element; 
            }

            set { 
                // The old element's handlers are removed before switching, so the previous control
                // no longer holds this object or changes Hovering.
                if(element != null) {
                    // Remove Eventhandler preventing Garbage Collecting
                    element.MouseEnter -= new MouseEventHandler(element_MouseEnter);
                    element.MouseLeave -= new MouseEventHandler(element_MouseLeave);
                    element.MouseDown -= new MouseButtonEventHandler(element_MouseDown);
                }
                element = value;
                element.MouseEnter += new MouseEventHandler(element_MouseEnter);
                element.MouseLeave += new MouseEventHandler(element_MouseLeave);
                element.MouseDown += new MouseButtonEventHandler(element_MouseDown);

                UpdateCellControl();
                Changed("Element");
            }
        }

        private void element_MouseDown(object sender, MouseButtonEventArgs e) {
        }

        private void element_MouseLeave(object sender, MouseEventArgs e) {
            Hovering = false;
        }

        private void element_MouseEnter(object sender, MouseEventArgs e) {
            Hovering = true;
        }


        /// <summary>
        /// The brushes are assigned before Selected so that the Selected setter copies the normal
        /// pair, not nulls, into BorderBrush and Background.
        /// </summary>
        public UIActuator() {
            NormalBorderBrush = Brushes.LightBlue;
            NormalBackground = Brushes.AliceBlue;
            SelectedBorderBrush = Brushes.LightGreen;
            SelectedBackground = Brushes.Lime;
            Selected = false;
        }

        public void Update() {
            UpdateCellControl();
        }

        private void UpdateCellControl() {
            // With no element attached, values are only stored. They are rendered when Element is
            // set or Update is called.
            if(element == null) return;

            switch(displayMode) {
                case UIActuatorDisplayMode.None:
                case UIActuatorDisplayMode.Assingment:
                    // The position is shown one-based: row 0, column 2 gives "(1:3)".
                    element.Position = "(" + (row + 1) + ":" + (column + 1) + ")";
                    if(actuator != null) {
                        element.Text = actuator.Name;
                        element.Image = new BitmapImage(new Uri(@"..\Images\actuator.png", UriKind.Relative));
                    } else {
                        element.Text = "";
                        element.Image = null;
                    }
                    break;
                case UIActuatorDisplayMode.State:
                    element.Position = "(" + (row + 1) + ":" + (column + 1) + ")";
                    string text = "";
                    if(actuator != null) {
                        text += actuator.Name;
                    }
                    // The image is replaced only when a state is present; otherwise the previous
                    // image stays on the cell.
                    if(actuatorState!=null)
                    {
                        element.Image = GetPositionImage(actuatorState.CurrentPosition);
                    }
                    element.Text = text;
                    break;
                
            }
        }

        private ImageSource GetPositionImage(int position)
        {

            // Five bands, each 20 wide: below 20 picks the first file and 80 or more picks the
            // last, with no upper bound. Example: 45 fails the first two tests and falls in the
            // below-60 band. Negative values take the first band.
            if (position < 20)
            {
                return new BitmapImage(new Uri(@".\Images\solarshading_90.png", UriKind.Relative));
            }
            else if (position < 40)
            {
                return new BitmapImage(new Uri(@".\Images\solarshading_70.png", UriKind.Relative));
            }
            else if (position < 60)
            {
                return new BitmapImage(new Uri(@".\Images\solarshading_50.png", UriKind.Relative));
            }
            else if (position < 80)
            {
                return new BitmapImage(new Uri(@".\Images\solarshading_30.png", UriKind.Relative));
            }
            return new BitmapImage(new Uri(@".\Images\solarshading_10.png", UriKind.Relative));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
