using System.Windows;

namespace AnimeoGUIControls {
    /// <summary>
    /// Modeless message window. The owner closes it when the condition it reports is over; the
    /// user may close it at any time.
    /// </summary>
    public partial class InfoBox : Window {

        public string Text {
            get { return InfoText.Text; }
            set { InfoText.Text = value; }
        }

        public InfoBox() {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
