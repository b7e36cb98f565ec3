using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Edits the SMTP settings of its DataContext (FromEmail, SmtpHost, SmtpPort, SmtpUseSSL,
    /// SmtpAuthRequired, SmtpAuthMethod, SmtpUser). The password is read and written through
    /// SmtpPassword, because a PasswordBox cannot be bound.
    /// </summary>
    public partial class MailSettingsControl : UserControl
    {
        public MailSettingsControl()
        {
            InitializeComponent();
        }

        public string SmtpPassword
        {
            get { return PasswordCtrl.Password; }
            set { PasswordCtrl.Password = value ?? ""; }
        }
    }
}
