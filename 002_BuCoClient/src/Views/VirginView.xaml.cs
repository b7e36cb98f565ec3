/*
 * An empty-state view with a settable status message and button text, both bound through change
 * notifications. The button click is passed on as the OpenWizardsHome event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for VirginView.xaml
    /// </summary>
    public partial class VirginView : ViewBase, IVirginView
    {
        private string statusMessage;
        private string buttonText;

        public VirginView()
        {
            InitializeComponent();

            // Sets this view as its own DataContext, so the XAML binds directly to StatusMessage
            // and ButtonText.
            this.DataContext = this;
            this.Header = "Virgin";
        }

        void ShowWelcomeCenter_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised only when something has subscribed.
            if (OpenWizardsHome != null)
                OpenWizardsHome(this, new EventArgs());
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            // Change notification keeps the bound text in step with each new value.
            set { statusMessage = value; Changed("StatusMessage"); }
        }

        public string ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; Changed("ButtonText"); }
        }

        public event EventHandler OpenWizardsHome;
    }
}
