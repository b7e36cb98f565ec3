/*
 * Holds the project settings page. The presenter fills the properties, and each setter announces
 * its own name so bindings refresh. The four buttons raise events instead of changing values here,
 * so the presenter opens the location, mail and password dialogs or sets the time, then writes the
 * results back through the properties. The ShowError methods report problems that block
 * continuing, using Header as the caption.
 */
using System;
using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: the project's settings. The location, the passwords and the mail server are changed in their
    /// own dialogs, which the presenter opens on the events.
    /// </summary>
    public partial class ProjectParametersView : ViewBase, IProjectParametersView
    {
        /// <summary>
        /// Only displayed; the set-time button sends the PC's current time, not this value.
        /// </summary>
        private DateTime currentBuCoTime;
        private string locationID, city, country, region, timeZone, projectName, configPassword, errorsEmail, serviceEmail,
            installerCompany, installerContact, installerPhone, installerEMail, configuredBy;
        private float longitude, latitude;
        /// <summary>
        /// The three password flags only record whether each password is set; the passwords
        /// themselves change through the ChangePassword event.
        /// </summary>
        private bool enableEvalLicense, syderaPasswordSet, adminPasswordSet, operatorPasswordSet;

        public ProjectParametersView()
        {
            // DataContext is set before InitializeComponent so the bindings resolve against this
            // view from the start.
            this.DataContext = this;

            InitializeComponent();
        }

        #region IProjectParametersView implementation
        public string Header
        {
            get { return "Project parameters"; }
        }

        /// <summary>
        /// Setting this only updates the display; it does not raise SetCurrentTime.
        /// </summary>
        public DateTime CurrentBuCoTime { get { return currentBuCoTime; } set { currentBuCoTime = value; Changed("CurrentBuCoTime"); } }
        public string LocationID { get { return locationID; } set { locationID = value; Changed("LocationID"); } }
        public string City { get { return city; } set { city = value; Changed("City"); } }
        public string Country { get { return country; } set { country = value; Changed("Country"); } }
        public string Region { get { return region; } set { region = value; Changed("Region"); } }
        public float Longitude { get { return longitude; } set { longitude = value; Changed("Longitude"); } }
        public float Latitude { get { return latitude; } set { latitude = value; Changed("Latitude"); } }
        public string TimeZone { get { return timeZone; } set { timeZone = value; Changed("TimeZone"); } }
        public string ProjectName { get { return projectName; } set { projectName = value; Changed("ProjectName"); } }
        public string ConfigPassword { get { return configPassword; } set { configPassword = value; Changed("ConfigPassword"); } }
        public string ErrorsEmail { get { return errorsEmail; } set { errorsEmail = value; Changed("ErrorsEmail"); } }
        public string ServiceEmail { get { return serviceEmail; } set { serviceEmail = value; Changed("ServiceEmail"); } }
        public bool EnableEvalLicense { get { return enableEvalLicense; } set { enableEvalLicense = value; Changed("EnableEvalLicense"); } }
        /// <summary>
        /// The presenter can use this flag to decide when to call ShowErrorSyderaPasswordNotSet.
        /// </summary>
        public bool SyderaPasswordSet { get { return syderaPasswordSet; } set { syderaPasswordSet = value; Changed("SyderaPasswordSet"); } }
        public bool AdminPasswordSet { get { return adminPasswordSet; } set { adminPasswordSet = value; Changed("AdminPasswordSet"); } }
        public bool OperatorPasswordSet { get { return operatorPasswordSet; } set { operatorPasswordSet = value; Changed("OperatorPasswordSet"); } }
        public string InstallerCompany { get { return installerCompany; } set { installerCompany = value; Changed("InstallerCompany"); } }
        public string InstallerContact { get { return installerContact; } set { installerContact = value; Changed("InstallerContact"); } }
        public string InstallerPhone { get { return installerPhone; } set { installerPhone = value; Changed("InstallerPhone"); } }
        public string InstallerEMail { get { return installerEMail; } set { installerEMail = value; Changed("InstallerEMail"); } }
        public string ConfiguredBy { get { return configuredBy; } set { configuredBy = value; Changed("ConfiguredBy"); } }

        /// <summary>
        /// SetCurrentTime carries a time value; the other three events carry only the view.
        /// </summary>
        public event ProjectParametersTimeAction SetCurrentTime;
        public event ProjectParametersAction ChangeMailSettings;
        public event ProjectParametersAction ChangeLocation;
        public event ProjectParametersAction ChangePassword;

        public void ShowErrorSyderaPasswordNotSet()
        {
            // Shown without an owner window, as are the other two error boxes.
            MessageBox.Show("The Sydera password is not set. Please set it before you continue.", Header, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowErrorSyderaPasswordCheckFailed()
        {
            // Uses the Hand icon because this reports a failed read rather than missing input.
            MessageBox.Show("The passwords of the BuCo could not be read.", Header, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public void ShowErrorNoLocationSet()
        {
            MessageBox.Show("No location is set. Please choose the location of the building before you continue.", Header, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        #endregion

        private void ChangeLocation_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeLocation != null)
                ChangeLocation(this);
        }

        private void SetTime_Click(object sender, RoutedEventArgs e)
        {
            // DateTime.Now is the PC's local time at the moment of the click.
            if (SetCurrentTime != null)
                SetCurrentTime(this, DateTime.Now);
        }

        private void ChangeMailSettings_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeMailSettings != null)
                ChangeMailSettings(this);
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            if (ChangePassword != null)
                ChangePassword(this);
        }
    }
}
