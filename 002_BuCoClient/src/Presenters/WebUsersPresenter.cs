/*
 * Manages the web users of the current BuCo. It hands the user list to the dialog, gives each user
 * added in the view a free default ID, and imports users from a delimited text file. The import
 * tries the first line as a header and otherwise reads columns in the default order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters
{
	public class WebUsersPresenter : PresenterBase<IWebUsersView>
	{
		/// <summary>
		/// Read from Configuration on every use, so it follows the current configuration.
		/// </summary>
		BuCo buCo { get { return Configuration.BuCo; } }

		public WebUsersPresenter(IWebUsersView view)
			: base(view)
		{
			View.UserAdded += View_AddUser;
			View.ImportUsers += View_ImportUsers;
		}

		void View_ImportUsers(object sender, Utilities.GenericEventArgs<string> e)
		{
			if (System.IO.File.Exists(e.Object))
			{
				bool first = true;
				Dictionary<ColType, int> columns = new Dictionary<ColType, int>();

				System.IO.StreamReader reader = null;
				try
				{
					reader = new System.IO.StreamReader(e.Object);
				}
				catch (Exception ex)
				{
					MessageBox.Show((Window)View, ex.Message, AnimeoGUIControls.Properties.Resources.strImportFailureTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				while (reader.Peek() > -1)
				{
					string line = reader.ReadLine();
					// Comma, semicolon and tab all separate fields, so one line may mix them.
					var cols = line.Split(new char[] { ',', ';', '\t' });

					if (cols.Length > 0)
					{
						// Only the first line is tried as a header. A full header line is skipped;
						// any other first line is imported as data. For example, "User;Pwd;Full
						// Name" maps id to column 0, password to 1 and realname to 2.
						if (!first || !GetColumnHeaders(ref columns, cols))
						{
							try
							{
								// Columns are read where the header put them, else in the order id,
								// password, name; a line too short for them fails and is skipped
								// without notice.
								User newUser = new User(buCo) { UserType = UserType.Normal };
								newUser.ID = cols[columns[ColType.id]];
								newUser.Password = cols[columns[ColType.password]];
								newUser.Name = cols[columns[ColType.realname]];
								buCo.Users.Add(newUser);
							}
							catch { }
						}
					}

					first = false;
				}
			}
		}

		void View_AddUser(object sender, WebUsersEventArgs e)
		{
			string baseName = "WebUser";
			// Tries WebUser1, WebUser2 and so on until ChangeID returns true. With the first two
			// taken, the user gets WebUser3.
			for (int i = 1; !e.user.ChangeID(baseName + i, buCo); ++i);
			e.user.UserType = UserType.Normal;
			e.user.buco = buCo;
		}

		public void ShowDialog(IView owner)
		{
			// The view gets buCo.Users itself rather than a new list.
			View.Users = buCo.Users;
			View.ShowDialog(owner);
		}

		enum ColType
		{
			id,
			password,
			realname,
		}

		/// <summary>
		/// Header names match case-insensitively. With fewer than three recognised columns, the map
		/// is replaced and false is returned.
		/// </summary>
		static bool GetColumnHeaders(ref Dictionary<ColType, int> columns, string[] cols)
		{
			for (int i = 0; i < cols.Length; ++i)
			{
				switch (cols[i].ToLowerInvariant())
				{
					case "user":
					case "username":
					case "id":
						columns.Add(ColType.id,	i);
						break;
					case "password":
					case "pass":
					case "pwd":
						columns.Add(ColType.password, i);
						break;
					case "name":
					case "real name":
					case "realname":
					case "full name":
					case "fullname":
						columns.Add(ColType.realname, i);
						break;
				}
			}

			// Test if all needed columns are there
			if (columns.Count < 3)
			{
				// Without a full header the columns take their default order.
				columns = Enum.GetValues(typeof(ColType)).Cast<ColType>().ToDictionary(c => c, t => (int)t);
				return false;
			}
			else
				return true;
		}
	}
}
