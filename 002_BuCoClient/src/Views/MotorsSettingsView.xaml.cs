using System;
using System.Windows;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for MotorsSettingsView.xaml: the settings of the motor selected in the
    /// owning MotorsView.
    /// </summary>
    public partial class MotorsSettingsView : ToolWindowBase
    {
        public MotorsSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner is set after construction, so the motor is taken from it when the window is
        /// shown.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            MotorsView motors = Owner as MotorsView;
            LayoutRoot.DataContext = motors == null ? null : motors.SelectedMotor;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
