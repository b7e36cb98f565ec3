/*
 * Callback for a password change: the user, the level, the old, new and retyped passwords, and
 * whether the old one must be validated.
 */
using ZalnoTo;

namespace BuCoClient.Views.Interfaces
{
    public delegate void PasswordViewChangeAction(IPasswordView sender, string user, UserLevel level, string oldPassword, string newPassword, string retypePassword, bool validateOldPassword);
}
