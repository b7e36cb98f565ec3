/*
 * Collects password changes for three levels, one tab each, and hands them to the presenter
 * through ChangePassword with the old, new and retyped entries. The presenter sets the
 * *PasswordSet and Old*PasswordVisible flags, which raise Changed for the layout. Each
 * Old*PasswordVisible value is also passed on as the flag asking for the old password to be
 * checked. The presenter replies through AskSetClearPassword and the message methods, which all
 * show modal boxes owned by this window.
 */
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Interfaces;
using ZalnoTo;

namespace BuCoClient.Views
{
    /// <summary>
    /// Sets or changes the operator, administrator and service passwords, one tab each. The
    /// presenter checks the passwords and answers through the message methods.
    /// </summary>
    public partial class PasswordView : WindowBase, IPasswordView
    {
        private bool syderaPasswordSet;
        private bool adminPasswordSet;
        private bool operatorPasswordSet;
        private bool oldOpPasswordVisible;
        private bool oldAdmPasswordVisible;
        private bool oldSyderaPasswordVisible;
        private bool showSyderaTab;

        public PasswordView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public event PasswordViewChangeAction ChangePassword;

        public bool SyderaPasswordSet
        {
            get { return syderaPasswordSet; }
            set { syderaPasswordSet = value; Changed("SyderaPasswordSet"); }
        }

        public bool AdminPasswordSet
        {
            get { return adminPasswordSet; }
            set { adminPasswordSet = value; Changed("AdminPasswordSet"); }
        }

        public bool OperatorPasswordSet
        {
            get { return operatorPasswordSet; }
            set { operatorPasswordSet = value; Changed("OperatorPasswordSet"); }
        }

        public bool OldOpPasswordVisible
        {
            get { return oldOpPasswordVisible; }
            set { oldOpPasswordVisible = value; Changed("OldOpPasswordVisible"); }
        }

        public bool OldAdmPasswordVisible
        {
            get { return oldAdmPasswordVisible; }
            set { oldAdmPasswordVisible = value; Changed("OldAdmPasswordVisible"); }
        }

        public bool OldSyderaPasswordVisible
        {
            get { return oldSyderaPasswordVisible; }
            set { oldSyderaPasswordVisible = value; Changed("OldSyderaPasswordVisible"); }
        }

        public bool ShowSyderaTab
        {
            get { return showSyderaTab; }
            set { showSyderaTab = value; Changed("ShowSyderaTab"); }
        }

        /// <summary>
        /// Password boxes can't be bound, so their values are read here and cleared after the
        /// request.
        /// </summary>
        private void RaiseChangePassword(string user, UserLevel level, PasswordBox oldPassword, PasswordBox newPassword, PasswordBox retypePassword, bool validateOld)
        {
            if (ChangePassword != null)
                ChangePassword(this, user, level, oldPassword.Password, newPassword.Password, retypePassword.Password, validateOld);
            // The boxes are cleared even when no handler is attached or the change fails, so
            // nothing typed stays in them afterwards.
            oldPassword.Clear();
            newPassword.Clear();
            retypePassword.Clear();
        }

        private void SetOpPassword_Click(object sender, RoutedEventArgs e)
        {
            // Each tab passes its own user name, level and three boxes; only the arguments differ
            // between the three handlers.
            RaiseChangePassword("operator", UserLevel.Operator, OldOpPassword, NewOpPassword, RetypeOpPassword, OldOpPasswordVisible);
        }

        private void SetAdmPassword_Click(object sender, RoutedEventArgs e)
        {
            RaiseChangePassword("administrator", UserLevel.Admin, OldAdmPassword, NewAdmPassword, RetypeAdmPassword, OldAdmPasswordVisible);
        }

        private void SetSyderaPassword_Click(object sender, RoutedEventArgs e)
        {
            RaiseChangePassword("sydera", UserLevel.Sydera, OldSyderaPassword, NewSyderaPassword, RetypeSyderaPassword, OldSyderaPasswordVisible);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void ShowDialog(IView owner)
        {
            // The as cast leaves Owner null when the owner is not a Window, and the dialog then
            // opens unowned.
            this.Owner = owner as Window;
            this.ShowDialog();
        }

        public bool AskSetClearPassword()
        {
            // Returns true only when the user clicks Yes.
            return MessageBox.Show(this, Properties.Resources.strConfirmEmptyPassword, Properties.Resources.strEmptyPasswordTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void Say(string text, string title, MessageBoxImage image)
        {
            // Every reply is modal and owned by this window, so it stays above it.
            MessageBox.Show(this, text, title, MessageBoxButton.OK, image);
        }

        public void PasswordChanged(string user)
        {
            Say(Properties.Resources.strPasswordChangedSuccessfully, Properties.Resources.strPasswordChangedTitle, MessageBoxImage.Information);
        }

        public void PasswordInvalid()
        {
            Say(Properties.Resources.strInvalidPasswordSet, Properties.Resources.strInvalidPasswordTitle, MessageBoxImage.Warning);
        }

        public void PasswordMissmatch()
        {
            // A mismatch and a wrong current password share the invalid-password title but each
            // has its own text.
            Say(Properties.Resources.strPasswordsDoesNotMatch, Properties.Resources.strInvalidPasswordTitle, MessageBoxImage.Warning);
        }

        public void PasswordSetFailed()
        {
            Say(Properties.Resources.strSetPasswordFailed, Properties.Resources.strInvalidPasswordTitle, MessageBoxImage.Error);
        }

        public void CurrentPasswordInvalid()
        {
            Say(Properties.Resources.strOldPasswordWrong, Properties.Resources.strInvalidPasswordTitle, MessageBoxImage.Warning);
        }
    }
}
