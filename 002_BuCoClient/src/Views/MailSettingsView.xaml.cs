/*
 * Holds the mail settings as bindable properties and lets the window show them and send them back.
 * The constructor makes the view its own data source, so the controls bind to these properties.
 * Each setter stores its value and passes the property name to Changed. LoadSending copies the
 * sending settings from a Configuration into the properties, and SaveSending copies them back. The
 * OK button closes the dialog with a positive result.
 */
using System.ComponentModel;
using System.Windows;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
	/// <summary>
	/// Interaction logic for MailSettingsView.xaml
	/// </summary>
	public partial class MailSettingsView : INotifyPropertyChanged
	{
		#region Fields (9) 

		private string errorsEmail;
		private string fromEmail;
		private string serviceEmail;
		private bool smtpAuthRequired;
		private SMTPAuthMethod smtpAuthMethod;
		private string smtpHost;
		private int smtpPort;
		private bool smtpUseSSL;
		private string smtpUser;
		#endregion Fields 

		#region Constructors (1) 
		public MailSettingsView()
		{
			InitializeComponent();
			// Only LayoutRoot gets the view as its DataContext, so bindings inside it resolve
			// against these properties.
			LayoutRoot.DataContext = this;
		}

		#endregion Constructors 

		#region Properties (9) 
		public string ErrorsEmail
		{
			get { return errorsEmail; }
			set
			{
				errorsEmail = value;
				Changed("ErrorsEmail");
			}
		}
		public string FromEmail
		{
			get { return fromEmail; }
			set
			{
				fromEmail = value;
				Changed("FromEmail");
			}
		}
		public string ServiceEmail
		{
			get { return serviceEmail; }
			set
			{
				serviceEmail = value;
				Changed("ServiceEmail");
			}
		}
		public bool SmtpAuthRequired
		{
			get { return smtpAuthRequired; }
			set
			{
				smtpAuthRequired = value;
				Changed("SmtpAuthRequired");
			}
		}
		public SMTPAuthMethod SmtpAuthMethod
		{
			get { return smtpAuthMethod; }
			set
			{
				smtpAuthMethod = value;
				Changed("SmtpAuthMethod");
			}
		}
		public string SmtpHost
		{
			get { return smtpHost; }
			set
			{
				smtpHost = value;
				Changed("SmtpHost");
			}
		}
		/// <summary>
		/// Unlike the other properties, this one has no backing field. It reads and writes
		/// MailSettings.SmtpPassword and never calls Changed.
		/// </summary>
		public string SmtpPassword
		{
			get { return MailSettings.SmtpPassword; }
			set
			{
				MailSettings.SmtpPassword = value;
			}
		}
		public int SmtpPort
		{
			get { return smtpPort; }
			set
			{
				smtpPort = value;
				Changed("SmtpPort");
			}
		}
		public bool SmtpUseSSL
		{
			get { return smtpUseSSL; }
			set
			{
				smtpUseSSL = value;
				Changed("SmtpUseSSL");
			}
		}
		public string SmtpUser
		{
			get { return smtpUser; }
			set
			{
				smtpUser = value;
				Changed("SmtpUser");
			}
		}
		#endregion Properties 

		#region Methods (1) 

		/// <summary>
		/// Shows how the configuration sends its mails: the sender and the SMTP server.
		/// </summary>
		public void LoadSending(Configuration configuration)
		{
			// The values go through the property setters, so bound controls are updated.
			// ErrorsEmail and ServiceEmail are not loaded here.
			FromEmail = configuration.FromEmail;
			SmtpHost = configuration.SmtpHost;
			SmtpPort = configuration.SmtpPort;
			SmtpAuthRequired = configuration.SmtpAuthRequired;
			SmtpAuthMethod = configuration.SmtpAuthMethod;
			SmtpUseSSL = configuration.SmtpUseSSL;
			SmtpUser = configuration.SmtpUser;
			SmtpPassword = configuration.SmtpPassword;
		}

		/// <summary>
		/// This is the reverse of LoadSending and writes the same eight values back to the
		/// configuration.
		/// </summary>
		public void SaveSending(Configuration configuration)
		{
			configuration.FromEmail = FromEmail;
			configuration.SmtpHost = SmtpHost;
			configuration.SmtpPort = SmtpPort;
			configuration.SmtpAuthRequired = SmtpAuthRequired;
			configuration.SmtpAuthMethod = SmtpAuthMethod;
			configuration.SmtpUseSSL = SmtpUseSSL;
			configuration.SmtpUser = SmtpUser;
			configuration.SmtpPassword = SmtpPassword;
		}

		// Private Methods (1) 
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult closes a window opened with ShowDialog and makes
            // ShowDialog return true.
            DialogResult = true;
        }

		#endregion Methods 
	}
}
