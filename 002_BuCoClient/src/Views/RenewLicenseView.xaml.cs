using System.Windows;
using Utilities;

namespace BuCoClient.Views
{
    /// <summary>
    /// Takes the renewed key of one service: the service, its new expiry date and the key typed in.
    /// Whether the key is right is the caller's check.
    /// </summary>
    public partial class RenewLicenseView : WindowBase
    {
        private LicenseKey licenseKey;

        public RenewLicenseView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public LicenseKey LicenseKey
        {
            get { return licenseKey; }
            set { licenseKey = value; Changed("LicenseKey"); }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
