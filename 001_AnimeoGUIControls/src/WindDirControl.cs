/*
 * User control exposing a numeric Value and eight compass-point labels as dependency properties
 * for its XAML to bind to. The constructor makes the control itself the data context of
 * LayoutRoot, so bindings inside read these properties directly. Each label defaults to a one- or
 * two-letter abbreviation, and callers can replace it with other text.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    public partial class WindDirControl : UserControl
    {
        /// <summary>
        /// The default is 0f because a dependency property's default must match its registered type
        /// exactly; a plain int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(float), typeof(WindDirControl),
            new UIPropertyMetadata(0f));
        /// <summary>
        /// Bindings, styles and animations set the value through the dependency property system,
        /// not through this wrapper, so logic added to the setter would not run for them.
        /// </summary>
        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Each registration name must match its wrapper property's name for XAML and bindings to
        /// find it.
        /// </summary>
        public static readonly DependencyProperty WestStringProperty =
            DependencyProperty.Register("WestString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("W"));

        public string WestString
        {
            get { return (string)GetValue(WestStringProperty); }
            set { SetValue(WestStringProperty, value); }
        }
        /// <summary>
        /// The registered default applies until a value is set, and clearing a local value returns
        /// the label to it.
        /// </summary>
        public static readonly DependencyProperty NorthWestStringProperty =
           DependencyProperty.Register("NorthWestString", typeof(string), typeof(WindDirControl),
               new UIPropertyMetadata("NW"));

        public string NorthWestString
        {
            get { return (string)GetValue(NorthWestStringProperty); }
            set { SetValue(NorthWestStringProperty, value); }
        }
        public static readonly DependencyProperty EastStringProperty =
            DependencyProperty.Register("EastString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("E"));

        public string EastString
        {
            get { return (string)GetValue(EastStringProperty); }
            set { SetValue(EastStringProperty, value); }
        }
        public static readonly DependencyProperty SouthEastStringProperty =
            DependencyProperty.Register("SouthEastString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("SE"));

        public string SouthEastString
        {
            get { return (string)GetValue(SouthEastStringProperty); }
            set { SetValue(SouthEastStringProperty, value); }
        }
        public static readonly DependencyProperty NorthStringProperty =
            DependencyProperty.Register("NorthString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("N"));

        public string NorthString
        {
            get { return (string)GetValue(NorthStringProperty); }
            set { SetValue(NorthStringProperty, value); }
        }
        public static readonly DependencyProperty NorthEastStringProperty =
            DependencyProperty.Register("NorthEastString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("NE"));

        public string NorthEastString
        {
            get { return (string)GetValue(NorthEastStringProperty); }
            set { SetValue(NorthEastStringProperty, value); }
        }
        public static readonly DependencyProperty SouthStringProperty =
            DependencyProperty.Register("SouthString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("S"));

        public string SouthString
        {
            get { return (string)GetValue(SouthStringProperty); }
            set { SetValue(SouthStringProperty, value); }
        }
        public static readonly DependencyProperty SouthWestStringProperty =
            DependencyProperty.Register("SouthWestString", typeof(string), typeof(WindDirControl),
                new UIPropertyMetadata("SW"));

        public string SouthWestString
        {
            get { return (string)GetValue(SouthWestStringProperty); }
            set { SetValue(SouthWestStringProperty, value); }
        }

        public WindDirControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, once LayoutRoot from the XAML exists; the control's
            // own DataContext is left to its parent.
            LayoutRoot.DataContext = this;
        }
    }
}
