using System.Windows.Media.Animation;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for KeyTransferDlg.xaml
    /// </summary>
    public partial class KeyTransferDlg : WindowBase
    {
        #region Fields

        private Configuration config;
        private string msg;
        #endregion

        #region Constructor

        public KeyTransferDlg(Configuration configuration, string msg)
        {
            InitializeComponent();
            this.Msg = msg;
            this.Config = configuration;
            // Msg and Config are plain properties without change notification, so they must be set
            // before DataContext; later assignments will not update the bound text.
            DataContext = this;

            // The storyboard must exist in the window resources; FindResource throws if the key is
            // missing, so renaming it in the XAML breaks construction. It repeats forever with
            // auto-reverse, fading opacity from 1.0 to 0.2 and back every 1.6 seconds.
            var anim = this.FindResource("ST_KeyTransferAnim") as Storyboard;
            anim.Begin();
        }
        #endregion

        #region Properties
        public Configuration Config
        {
            get { return config; }
            set { config = value; }
        }

        public string Msg
        {
            get { return msg; }
            set { msg = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Close (a cancel button) and the title bar both close the dialog; closing ends key-transfer
        /// mode.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Without a configuration there is no controller to notify.
            if (config != null)
            {
                string text = ""; ;
                // The text returned by the controller is not used.
                config.Controller.SetKeyTransferMode(false, ref text);
            }
        }


        #endregion
    }
}
