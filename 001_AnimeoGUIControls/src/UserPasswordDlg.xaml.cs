/*
 * Login dialog that collects a user name and password and can check them through a caller-supplied
 * Authenticate delegate before accepting. User is bound through the window's own DataContext,
 * while Password is copied from the password box when OK is clicked. A failed check shows
 * StatusLabel and returns before DialogResult is set to true; a passed check, or no delegate at
 * all, sets it to true.
 */
using AnimeoGUIControls.CustomControls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for UserPasswordDlg.xaml
    /// </summary>
    public partial class UserPasswordDlg : CustomWindow, INotifyPropertyChanged
    {
        public UserPasswordDlg()
        {
            // Set before InitializeComponent so bindings created while loading the XAML resolve
            // against this window's User and Password.
            DataContext = this;

            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            textBoxUser.SelectAll();
            textBoxUser.Focus();
        }

        /// <summary>
        /// Userame
        /// </summary>
        private string user;
        public string User
        {
            get { return user; }
            set { user = value;
                  Changed("User"); }
        }
        /// <summary>
        /// Password
        /// </summary>
        private string password; 
        public string Password
        {
            get { return password; }
            set { password = value;
                  Changed("Password"); }
        }
        /// <summary>
        /// Callback function responsible for authentication
        /// </summary>
        public delegate bool AuthenticateCallback(string user, string password);
        public AuthenticateCallback Authenticate { get; set; }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Read from the PasswordBox at click time, since its Password property is not a
            // dependency property and cannot be bound.
            Password = textBoxPassword.Password;
            // With no delegate set, any input is accepted.
            if(Authenticate != null)
                if (!Authenticate(User, Password))
                {
                    DialogResult = null;
                    StatusLabel.Visibility = Visibility.Visible;
                    return;
                }
            DialogResult = true;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot lead to calling null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;

            handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
