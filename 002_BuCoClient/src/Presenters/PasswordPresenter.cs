/*
 * Handles the password dialog. It shows which of the operator, administrator and sydera accounts
 * exist on the controller. When the view asks for a change, it checks the input and then adds or
 * updates that admin user through Controller. Controller has to be set before ShowDialog, because
 * UpdateView queries it first.
 */
using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters
{
	public class PasswordPresenter : PresenterBase<IPasswordView>
	{
		public ZalnoTo.IBuCoController Controller { get; set; }

		public PasswordPresenter(IPasswordView view)
			: base(view)
		{
			View.ChangePassword += View_ChangePassword;
		}

		/// <summary>
		/// Checks run in this order: null new password, old password, retyped match, then
		/// confirmation of an empty password; the first failing check reports to the view and
		/// stops. The old password is checked only on a BuCoController, when the view asks for it
		/// and the level being changed is the logged-in level.
		/// </summary>
		void View_ChangePassword(IPasswordView sender, string user, ZalnoTo.UserLevel level, string oldPassword, string newPassword, string retypePassword, bool validateOldPassword)
		{
			if (newPassword == null)
			{
				View.PasswordInvalid();
				return;
			}

			var c = Controller as ZalnoTo.BuCoController;
			if (c != null && SelectionEvents.UserLevel == level)
			{
				if (validateOldPassword && !c.Login(user, oldPassword, false))
				{
					View.CurrentPasswordInvalid();
					return;
				}
			}

			if (newPassword != retypePassword)
			{
				View.PasswordMissmatch();
				return;
			}

			if (newPassword == "")
			{
				if (!View.AskSetClearPassword())
					return;
			}

			IEnumerable<AdminUser> users = null;
			Controller.ListAdminUsers(out users);
			// If listing fails and users stays null, the user counts as new and is added with the
			// given level.
			bool userExists = users != null && users.Any(u => u.Username == user);

			if (!userExists)
			{
				if (!Controller.AddAdminUser(user, newPassword, level))
				{
					View.PasswordSetFailed();
				}
				else
				{
					View.PasswordChanged(user);
				}
			}
			else
			{
				if (!Controller.ChangeAdminUserPassword(user, newPassword))
				{
					View.PasswordSetFailed();
				}
				else
				{
					View.PasswordChanged(user);
				}
			}

			// Refreshes the three set flags, also after a failed attempt.
			UpdateView();
		}

		public void ShowDialog(IView owner)
		{
			ShowDialog(owner, true);
		}

		public void ShowDialog(IView owner, bool showOldPasswordField)
		{
			UpdateView();

			if (showOldPasswordField)
			{
				// The old-password field is shown only for the logged-in level; the Sydera tab is
				// shown only to Sydera users.
				if (SelectionEvents.UserLevel == ZalnoTo.UserLevel.Operator)
				{
					View.OldAdmPasswordVisible = true; 
					View.ShowSyderaTab = false;
				}
				else if(SelectionEvents.UserLevel == ZalnoTo.UserLevel.Sydera)
				{
					View.OldSyderaPasswordVisible = true;
					View.ShowSyderaTab = true;
				}
			}
			View.ShowDialog(owner);
			View = null;
		}

		/// <summary>
		/// Returns the listing result. When the listing fails, or returns null, all three flags are
		/// false; otherwise each flag is true when a user with that fixed name exists.
		/// </summary>
		public static bool CheckDefaultPasswordsSet(ZalnoTo.IBuCoController controller, out bool operatorSet, out bool adminSet, out bool syderaSet)
		{
			IEnumerable<AdminUser> users = null;
			var result = controller.ListAdminUsers(out users);

			if (result)
			{
				operatorSet = users != null ? users.Any(u => u.Username == "operator") : false;
				adminSet = users != null ? users.Any(u => u.Username == "administrator") : false;
				syderaSet = users != null ? users.Any(u => u.Username == "sydera") : false;
			}
			else
			{
				operatorSet = false;
				adminSet = false;
				syderaSet = false;
			}

			return result;
		}

		private void UpdateView()
		{
			bool operatorSet;
			bool adminSet;
			bool syderaSet;

			CheckDefaultPasswordsSet(Controller, out operatorSet, out adminSet, out syderaSet);

			View.OperatorPasswordSet = operatorSet;
			View.AdminPasswordSet = adminSet;
			View.SyderaPasswordSet = syderaSet;
		}
	}
}
