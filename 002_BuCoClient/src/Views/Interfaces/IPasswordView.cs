
/*
 * Contract for the password dialog. Flags tell which passwords are already set and which
 * old-password fields are shown. ChangePassword requests a change, and PasswordChanged,
 * PasswordInvalid, PasswordMissmatch, PasswordSetFailed and CurrentPasswordInvalid report the
 * outcome.
 */
namespace BuCoClient.Views.Interfaces {
    public interface IPasswordView : IView {

        bool SyderaPasswordSet { get; set; }
        bool AdminPasswordSet { get; set; }
        bool OperatorPasswordSet { get; set; }
        bool OldOpPasswordVisible { get; set; }
        bool OldAdmPasswordVisible { get; set; }
        bool OldSyderaPasswordVisible { get; set; }
        bool ShowSyderaTab { get; set; }

        event PasswordViewChangeAction ChangePassword;
        void ShowDialog(IView owner);
        /// <summary>
        /// Returns the user's bool answer about setting an empty password.
        /// </summary>
        bool AskSetClearPassword();
        void PasswordChanged(string user);
        void PasswordInvalid();
        void PasswordMissmatch();
        void PasswordSetFailed();
        void CurrentPasswordInvalid();
    }
}
