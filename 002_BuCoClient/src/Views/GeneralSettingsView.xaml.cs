/*
 * A WPF modal dialog that holds general settings (location, measurement units, mail, proxy,
 * network addresses and time) as properties and reports changes through Changed with each
 * property's name. Location, latitude, longitude and time zone are passed straight through to
 * locationCtrl, proxy values go to their controls, and the SMTP password is stored in
 * MailSettings. A half-second DispatcherTimer keeps the displayed device clock moving by
 * re-announcing a time computed as the PC clock minus a stored offset. Setting the time and
 * changing the password are done by delegates the caller supplies, and the dialog reports true
 * only when closed with OK.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BuCoClient.Views.Interfaces;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Net;
using AnimeoGUIControls;
using Utilities.Locations;
using Utilities;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for GeneralSettingsView.xaml
    /// </summary>
    public partial class GeneralSettingsView : ToolWindowBase, BuCoClient.Views.Interfaces.IGeneralSettingsView
    {
        /// <summary>
        /// The timer is created and started here, so the device clock display starts moving as soon
        /// as the window exists.
        /// </summary>
        public GeneralSettingsView()
        {
            // Must run before the timer and before any property that reads named controls such as
            // locationCtrl or tabControl, because those fields are set by InitializeComponent.
            InitializeComponent();
            // Bindings in the XAML (UseDHCP, BuCoTimeString and the rest) resolve against this
            // window's own properties; the unit lists are the application's resources.
            this.DataContext = this;

            // DispatcherTimer raises Tick on the UI thread, so the handler can raise property
            // notifications for bindings without marshalling.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(0.5);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Neither time property stores a value; both are recomputed on each read, so announcing
        /// them every tick is enough to move the displayed clock forward.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            Changed("BuCoTime");
            Changed("BuCoTimeString");
        }

        /// <summary>
        /// PC clock minus device clock. Example: if the PC reads 12:00:10 when BuCoTime is set to
        /// 12:00:00, the offset is 10 s, and half a minute later the getters return 12:00:30.
        /// </summary>
        private TimeSpan bucoTimeOffset = TimeSpan.Zero;
        private System.Windows.Threading.DispatcherTimer timer;

        /// <summary>
        /// Keeps only the last assigned value; the getters use bucoTimeOffset instead.
        /// </summary>
        private DateTime bucoTime;

        public string BuCoTimeString
        {
            // ToLongTimeString formats with the current culture, so the display follows the user's
            // regional settings.
            get { return (DateTime.Now-bucoTimeOffset).ToLongTimeString(); }
        }

        public DateTime BuCoTime
        {
            get { return DateTime.Now - bucoTimeOffset; }
            set 
            { 
                bucoTime = value;
                // The offset is fixed at assignment, so later reads follow the device clock only
                // as long as both clocks run at the same rate.
                bucoTimeOffset = DateTime.Now - bucoTime;
            }
        }

        /// <summary>
        /// These location members forward to locationCtrl and store nothing here, so they raise no
        /// Changed notification from this class.
        /// </summary>
        public LocationManager Locations
        {
            get
            {
               return locationCtrl.Locations;
            }
            set
            {
                locationCtrl.Locations = value;
            }
        }

        public string SelectedLocation
        {
            get
            {
                return locationCtrl.SelectedLocation;
            }
            set
            {
                locationCtrl.SelectedLocation = value;
            }
        }

        /// <summary>
        /// Shows a Modal Dialog.
        /// </summary>
        /// <param name="owner">A view that will serve as an owner for this dialog.</param>
        /// <returns>True if dialog has been closed with OK.</returns>
        public bool ShowDialog(IView owner)
        {
            // Opens on the first tab.
            return ShowDialog(owner, 0);
        }

        /// <summary>
        /// Shows a Modal Dialog.
        /// </summary>
        /// <param name="owner">A view that will serve as an owner for this dialog.</param>
        /// <param name="selectedTab">Selected tab</param>
        /// <returns>True if dialog has been closed with OK.</returns>
        public bool ShowDialog(IView owner, int selectedTab)
        {
            // The cast uses as, so an owner that is not a Window leaves the dialog without an
            // owner rather than throwing.
            this.Owner = owner as Window;
            // An index at or beyond the tab count is ignored and the tab chosen in XAML stays
            // selected.
            if (selectedTab < tabControl.Items.Count)
            {
                tabControl.SelectedIndex = selectedTab;
            }
            // Window.ShowDialog returns bool?; comparing with true turns both false and null into
            // false.
            return this.ShowDialog() == true;
        }

        /// <summary>
        /// Called with the new date and time plus a flag that is true when the PC clock is used and
        /// false for a manually entered time; it returns whether the set succeeded.
        /// </summary>
        public Func<DateTime, bool, bool> SetTimeDelegate { get; set; }

        /// <summary>
        /// Invoked by the change-password button; while null the button does nothing.
        /// </summary>
        public Action SetPwdDelegate { get; set; }

        #region IGeneralSettingsView Members

        public float Longitude
        {
            get
            {
                return locationCtrl.Longitude;
            }
            set
            {
                locationCtrl.Longitude = value;
            }
        }

        public float Latitude
        {
            get
            {
                return locationCtrl.Latitude;
            }
            set
            {
                locationCtrl.Latitude = value;
            }
        }

        public string TimeZone
        {
            get
            {
                return locationCtrl.TimeZone;
            }
            set
            {
                locationCtrl.TimeZone = value;
            }
        }

        /// <summary>
        /// Current Temperature unit
        /// </summary>
        public Unit TemperatureUnit { get; private set; }

        /// <summary>
        /// Current Wind Speed unit
        /// </summary>
        public Unit WindSpeedUnit { get; private set; }

        /// <summary>
        /// Current Light Level unit
        /// </summary>
        public Unit LightLevelUnit { get; private set; }

        /// <summary>
        /// Current Length unit
        /// </summary>
        public Unit LengthUnit { get; private set; }

        private int remoteTimeout;
        /// <summary>
        /// Like the stored settings below it, the setter saves the value and calls Changed even
        /// when the value is unchanged; the string passed must match the property name for bindings
        /// to refresh.
        /// </summary>
        public int RemoteTimeout
        {
            get
            {
                return remoteTimeout;
            }
            set
            {
                remoteTimeout = value;
                Changed("RemoteTimeout");
            }
        }
        private string buildingName;

        public string BuildingName
        {
            get { return buildingName; }
            set
            {
                buildingName = value;
                Changed("BuildingName");
            }
        }

        private string errorsEmail;

        public string ErrorsEmail
        {
            get { return errorsEmail; }
            set
            {
                errorsEmail = value;
                Changed("ErrorsEmail");
            }
        }

        private string serviceEmail;

        public string ServiceEmail
        {
            get { return serviceEmail; }
            set
            {
                serviceEmail = value;
                Changed("ServiceEmail");
            }
        }

        private string smtpHost;

        public string SmtpHost
        {
            get { return smtpHost; }
            set
            {
                smtpHost = value;
                Changed("SmtpHost");
            }
        }

        private string fromEmail;

        public string FromEmail
        {
            get { return fromEmail; }
            set
            {
                fromEmail = value;
                Changed("FromEmail");
            }
        }

        private int smtpPort;

        public int SmtpPort
        {
            get { return smtpPort; }
            set
            {
                smtpPort = value;
                Changed("SmtpPort");
            }
        }

        private bool smtpAuthRequired;

        public bool SmtpAuthRequired
        {
            get { return smtpAuthRequired; }
            set
            {
                smtpAuthRequired = value;
                Changed("SmtpAuthRequired");
            }
        }

        private SMTPAuthMethod smtpAuthMethod;

        public SMTPAuthMethod SmtpAuthMethod
        {
            get { return smtpAuthMethod; }
            set
            {
                smtpAuthMethod = value;
                Changed("SmtpAuthMethod");
            }
        }

        private bool smtpUseSSL;

        public bool SmtpUseSSL
        {
            get { return smtpUseSSL; }
            set
            {
                smtpUseSSL = value;
                Changed("SmtpUseSSL");
            }
        }

        private string smtpUser;

        public string SmtpUser
        {
            get { return smtpUser; }
            set
            {
                smtpUser = value;
                Changed("SmtpUser");
            }
        }

        private bool useAngle;
        private bool smallAngleRange;
        private bool setOSBpolling;
        private bool isMaster;

        public bool UseAngle
        {
            get { return useAngle; }
            set { useAngle = value; Changed("UseAngle"); }
        }

        public bool SmallAngleRange
        {
            get { return smallAngleRange; }
            set { smallAngleRange = value; Changed("SmallAngleRange"); }
        }

        public bool SetOSBpolling
        {
            get { return setOSBpolling; }
            set { setOSBpolling = value; Changed("SetOSBpolling"); }
        }

        public bool IsMaster
        {
            get { return isMaster; }
            set { isMaster = value; Changed("IsMaster"); }
        }

        /// <summary>
        /// Kept in MailSettings rather than in a field of this window, and no Changed notification
        /// is raised.
        /// </summary>
        public string SmtpPassword
        {
            get
            {
                return MailSettings.SmtpPassword;
            }
            set
            {
                MailSettings.SmtpPassword = value;
            }
        }

        private bool useDefaultCredentials;
        public bool UseDefaultCredentials
        {
            get { return useDefaultCredentials; }
            set { useDefaultCredentials = value; Changed("UseDefaultCredentials"); }
        }

        /// <summary>
        /// The proxy values read and write the controls directly; PasswordBox.Password is not a
        /// dependency property and cannot be bound, so the password needs this route.
        /// </summary>
        public string ProxyUser
        {
            get { return ProxyUserBox.Text; }
            set { ProxyUserBox.Text = value; }
        }

        public string ProxyPassword
        {
            get { return ProxyPasswordBox.Password; }
            set { ProxyPasswordBox.Password = value; }
        }

        /// <summary>
        /// Starts as true, so a new dialog shows DHCP mode until the caller assigns a value.
        /// </summary>
        private bool useDHCP = true;

        public bool UseDHCP
        {
            get { return useDHCP; }
            set { useDHCP = value; Changed("UseDHCP"); }
        }

        /// <summary>
        /// The address fields stay null until the caller assigns them.
        /// </summary>
        private IPAddress ipAddress;

        public IPAddress IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; Changed("IPAddress"); }
        }

        private IPAddress subnetMask;

        public IPAddress SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; Changed("SubnetMask"); }
        }

        private IPAddress defaultGateway;

        public IPAddress DefaultGateway
        {
            get { return defaultGateway; }
            set { defaultGateway = value; Changed("DefaultGateway"); }
        }

        private IPAddress primaryDNS;

        public IPAddress PrimaryDNS
        {
            get { return primaryDNS; }
            set { primaryDNS = value; Changed("PrimaryDNS"); }
        }

        private IPAddress secondaryDNS;

        public IPAddress SecondaryDNS
        {
            get { return secondaryDNS; }
            set { secondaryDNS = value; Changed("SecondaryDNS"); }
        }

        private IPAddress ntpServer;

        public IPAddress NtpServer
        {
            get { return ntpServer; }
            set { ntpServer = value; Changed("NtpServer"); }
        }

        #endregion

        /// <summary>
        /// Setting DialogResult on a modal window closes it and makes ShowDialog(owner,
        /// selectedTab) return true.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


        /// <summary>
        /// Builds the new time from the date picked in the calendar and the time of day typed in
        /// txtTime.
        /// </summary>
        private void btnSetTime_Click(object sender, RoutedEventArgs e)
        {
            if (SetTimeDelegate != null)
            {
                try
                {
                    // Only TimeOfDay from the parsed value is used, so any date typed in the box
                    // is ignored; with "14:30:00" entered, the result is the calendar day at
                    // 14:30:00.
                    var time = DateTime.Parse(txtTime.Text, CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal);
                    // SelectedDate.Value throws InvalidOperationException when no day is selected;
                    // that exception falls to the general catch below and is shown as its message.
                    if (SetTimeDelegate(calendar.SelectedDate.Value.Date + time.TimeOfDay, false))
                    {
                        ShowTimeSetSuccess();
                    }
                    else
                    {
                        ShowTimeSetFailed();
                    }
                }
                catch (FormatException)
                {
                    // A parse failure shows a localized warning looked up by key instead of the
                    // raw exception text.
                    MessageBox.Show(this.GetString("strInvalidTimeFormat"), this.GetString("strGeneralSettings"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                catch (Exception ex)
                {
                    // Other exceptions, including any thrown by the delegate, are shown with their
                    // bare message.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void ShowTimeSetFailed()
        {
            MessageBox.Show(this.GetString("strTimeSetFailed"), this.GetString("strGeneralSettings"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowTimeSetSuccess()
        {
            // Restarts the clock refresh that focusing the time box stopped; calling Start on a
            // running DispatcherTimer has no further effect.
            timer.Start();
            MessageBox.Show(this.GetString("strTimeSuccessfullySet"), this.GetString("strGeneralSettings"), MessageBoxButton.OK,
                         MessageBoxImage.Information);
        }
        public bool AskSetTimeReboot()
        {
            // Returns true only when the user answers Yes; closing the box any other way counts as
            // No.
            return MessageBox.Show("After setting the time the BuCo needs to reboot.\nDo you want to continue", this.GetString("strGeneralSettings"), MessageBoxButton.YesNo,
                         MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Sends the PC's current time with the flag set to true; nothing is parsed, so only
        /// exceptions from the delegate can reach the catch.
        /// </summary>
        private void btnSetFromPC_Click(object sender, RoutedEventArgs e)
        {
            if (SetTimeDelegate != null)
            {
                try
                {
                    if (SetTimeDelegate(DateTime.Now, true))
                    {
                        ShowTimeSetSuccess();
                    }
                    else
                    {
                        ShowTimeSetFailed();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void TemperatureUnits_Checked(object sender, RoutedEventArgs e)
        {
            // The checked button's DataContext is the Unit item it was generated for; the as casts
            // make a non-Unit DataContext store null.
            TemperatureUnit = (sender as RadioButton).DataContext as Unit;
        }

        private void SpeedUnits_Checked(object sender, RoutedEventArgs e)
        {
            WindSpeedUnit = (sender as RadioButton).DataContext as Unit;
        }

        private void LightLevelUnits_Checked(object sender, RoutedEventArgs e)
        {
            LightLevelUnit = (sender as RadioButton).DataContext as Unit;
        }

        private void ChangePwd_Click(object sender, RoutedEventArgs e)
        {
            if (SetPwdDelegate != null)
            {
                SetPwdDelegate();
            }
        }

        private void LengthUnits_Checked(object sender, RoutedEventArgs e)
        {
            LengthUnit = (sender as RadioButton).DataContext as Unit;
        }

        /// <summary>
        /// Stops the half-second refresh while the time box has focus, so the shown time no longer
        /// changes during editing; within this class only ShowTimeSetSuccess starts it again.
        /// </summary>
        private void txtTime_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            timer.Stop();
        }
    }
}
