/*
 * Code-behind for a three-button manual control (Up, My, Down) that reports each click in three
 * ways: the button's own event, the shared Pressed event carrying the button identity, and a
 * routed command. The order is fixed: the button-specific event fires first, then Pressed, then
 * the command runs if the element tree around the control can execute it. ShowAngle is a
 * dependency property that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ZalnoTo.DomainModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Resources;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for ManualControl.xaml
    /// </summary>
    public partial class ManualControl : UserControl
    {
        public ManualControl()
        {
            this.InitializeComponent();
            // Binding the root grid to the control itself lets the XAML bind to ShowAngle and the
            // control's other members without an outside data context.
            this.RootGrid.DataContext = this;
        }

        public bool ShowAngle
        {
            set
            {
                SetValue(ShowAngleProperty, value);
            }
            get
            {
                return (bool)GetValue(ShowAngleProperty);
            }
        }
        public static readonly DependencyProperty ShowAngleProperty = DependencyProperty.Register("ShowAngle", typeof(bool), typeof(ManualControl), new UIPropertyMetadata(false));
        public enum Button { Up, My, Down };
        public delegate void ClickDelegate(ManualControl sender);
        public delegate void ClickButtonDelegate(ManualControl sender, Button button);

        public event ClickDelegate UpClick;
        public event ClickDelegate MyClick;
        public event ClickDelegate DownClick;
        public event ClickButtonDelegate Pressed;

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            if (UpClick != null)
                UpClick(this);
            // Each handler passes the command that matches its Button value, so Button.Up is
            // always paired with ManualControlCommand.Up.
            OnPressed(Button.Up, ManualControlCommand.Up);
        }

        private void MyButton_Click(object sender, RoutedEventArgs e)
        {
            if (MyClick != null)
                MyClick(this);
            OnPressed(Button.My, ManualControlCommand.My);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if (DownClick != null)
                DownClick(this);
            OnPressed(Button.Down, ManualControlCommand.Down);
        }

        /// <summary>
        /// Raises Pressed, then sends the manual command through the command bindings of the
        /// hosting view, if it has one for it.
        /// </summary>
        private void OnPressed(Button button, RoutedCommand command)
        {
            if (Pressed != null)
                Pressed(this, button);
            if (command.CanExecute(null, this))
                command.Execute(null, this);
        }
    }
}
