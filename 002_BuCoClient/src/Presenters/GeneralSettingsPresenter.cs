/*
 * Shows the general settings dialog for the connected controller. It copies site, e-mail, SMTP,
 * network and angle settings from Configuration, and the proxy credentials from the application
 * settings, into the view. It then runs the dialog, and on confirmation writes the values back and
 * reloads the proxy and unit settings. The location list is loaded through the container in the
 * constructor, before any dialog is shown. While the dialog is open, the view can call SetTime and
 * SetPwd through delegates. These act on the controller at once, so their effects remain even if
 * the dialog is cancelled.
 */
using System;
using Unity;
using BuCoClient.Views.Interfaces;
using Utilities;
using Utilities.Locations;

namespace BuCoClient.Presenters
{
	public class GeneralSettingsPresenter : PresenterBase<IGeneralSettingsView>
	{
		/// <summary>
		/// Location list handed to the view; filled by InitLocations when it is still null.
		/// </summary>
		LocationManager locations = null;

		public GeneralSettingsPresenter(IGeneralSettingsView view)
			: base(view)
		{
			InitLocations();
		}

		/// <summary>
		/// Opens the dialog on tab 0.
		/// </summary>
		public bool ShowDialog(IView owner)
		{
			return ShowDialog(owner, 0);
		}

		/// <summary>
		/// Returns true only when the view's dialog was confirmed, and only then writes the view's
		/// values back. On cancel, Configuration and the application settings stay as they were,
		/// apart from anything SetTime or SetPwd already changed on the controller.
		/// </summary>
		public bool ShowDialog(IView owner, int selectedTab)
		{
			View.Locations = locations;

			View.SelectedLocation = Configuration.Location;
			View.Latitude = Configuration.Latitude;
			View.Longitude = Configuration.Longitude;
			View.TimeZone = Configuration.TimeZone;
			// The view calls these while the dialog is open. They are cleared again once it
			// closes, so the view keeps no reference back into this presenter.
			View.SetTimeDelegate = new Func<DateTime, bool, bool>(SetTime);
			View.SetPwdDelegate = new Action(SetPwd);
			View.RemoteTimeout = Configuration.DefaultRemoteTimeout;

			View.BuildingName = Configuration.BuildingName;
			View.ErrorsEmail = Configuration.ErrorsEmail;
			View.ServiceEmail = Configuration.ServiceEmail;
			View.FromEmail = Configuration.FromEmail;

			View.SmtpHost = Configuration.SmtpHost;
			View.SmtpPort = Configuration.SmtpPort;
			View.SmtpAuthRequired = Configuration.SmtpAuthRequired;
			View.SmtpAuthMethod = Configuration.SmtpAuthMethod;
			View.SmtpUseSSL = Configuration.SmtpUseSSL;
			View.SmtpUser = Configuration.SmtpUser;
			View.SmtpPassword = Configuration.SmtpPassword;

			// An empty or missing proxy user means default credentials. The save path keeps this
			// rule by storing null for both user and password when default credentials are chosen.
			View.UseDefaultCredentials = string.IsNullOrEmpty(BuCoClient.Settings.Default.ProxyUser);
			View.ProxyUser = BuCoClient.Settings.Default.ProxyUser;
			View.ProxyPassword = BuCoClient.Settings.Default.ProxyPassword.Decrypt();

			View.UseDHCP = Configuration.UseDHCP;
			View.IPAddress = Configuration.IPAddress;
			View.SubnetMask = Configuration.SubnetMask;
			View.DefaultGateway = Configuration.DefaultGateway;
			View.PrimaryDNS = Configuration.PrimaryDNS;
			View.SecondaryDNS = Configuration.SecondaryDNS;
			View.NtpServer = Configuration.NtpServer;

			View.UseAngle = Configuration.UseAngle;
			View.SmallAngleRange = Configuration.SmallAngleRange;
			View.SetOSBpolling = Configuration.SetOSBpolling;
			View.IsMaster = Configuration.IsMaster;

			string scriptVersion, syderaVersion;
			DateTime bucoTime, bucoTimeRaw;
			bool dialogResult = false;

			// Only the raw time is shown. If reading the time fails, the view's BuCoTime is left
			// unchanged.
			if (Configuration.Controller.GetTime(out bucoTime, out bucoTimeRaw, out scriptVersion, out syderaVersion))
			{
				View.BuCoTime = bucoTimeRaw;
			}

			if (View.ShowDialog(owner, selectedTab))
			{
				// if already selected, allow changing of settings
				if (View.SelectedLocation != null)
					Configuration.Location = View.SelectedLocation;

				Configuration.Latitude = View.Latitude;
				Configuration.Longitude = View.Longitude;
				Configuration.TimeZone = View.TimeZone;
				Configuration.DefaultRemoteTimeout = View.RemoteTimeout;

				Configuration.BuildingName = View.BuildingName;
				Configuration.ErrorsEmail = View.ErrorsEmail;
				Configuration.ServiceEmail = View.ServiceEmail;
				Configuration.FromEmail = View.FromEmail;

				Configuration.SmtpHost = View.SmtpHost;
				Configuration.SmtpPort = View.SmtpPort;
				Configuration.SmtpAuthRequired = View.SmtpAuthRequired;
				Configuration.SmtpAuthMethod = View.SmtpAuthMethod;
				Configuration.SmtpUseSSL = View.SmtpUseSSL;
				Configuration.SmtpUser = View.SmtpUser;
				Configuration.SmtpPassword = View.SmtpPassword;

				// With default credentials both proxy fields become null, so the next ShowDialog
				// sees an empty user and selects default credentials again. Otherwise the password
				// is stored encrypted and decrypted when read back.
				BuCoClient.Settings.Default.ProxyUser = View.UseDefaultCredentials ? null : View.ProxyUser;
				BuCoClient.Settings.Default.ProxyPassword = View.UseDefaultCredentials ? null : View.ProxyPassword.Encrypt();

				Configuration.UseDHCP = View.UseDHCP;
				Configuration.IPAddress = View.IPAddress;
				Configuration.SubnetMask = View.SubnetMask;
				Configuration.DefaultGateway = View.DefaultGateway;
				Configuration.PrimaryDNS = View.PrimaryDNS;
				Configuration.SecondaryDNS = View.SecondaryDNS;
				Configuration.NtpServer = View.NtpServer;

				Configuration.UseAngle = View.UseAngle;
				Configuration.SmallAngleRange = View.SmallAngleRange;
				Configuration.SetOSBpolling = View.SetOSBpolling;
				Configuration.IsMaster = View.IsMaster;

				// Runs after the proxy user and password are stored, so the refresh sees the new
				// values.
				App.Current.UpdateProxySettings();

				// A null unit leaves the stored unit name and the loaded units unchanged.
				// Otherwise the name is saved and the matching units are reloaded.
				if (View.LightLevelUnit != null)
				{
					Settings.Default.LightLevelUnit = View.LightLevelUnit.Name;
					App.Current.LoadLightLevelUnits();
				}

				if (View.TemperatureUnit != null)
				{
					Settings.Default.TempratureUnit = View.TemperatureUnit.Name;
					App.Current.LoadTemperatureUnits();
				}

				if (View.WindSpeedUnit != null)
				{
					Settings.Default.SpeedUnit = View.WindSpeedUnit.Name;
					App.Current.LoadWindSpeedUnits();
				}

				if (View.LengthUnit != null)
				{
					Settings.Default.LengthUnit = View.LengthUnit.Name;
					App.Current.LoadLengthUnits();
				}

				dialogResult = true;
			}

			View.SetTimeDelegate = null;
			View.SetPwdDelegate = null;
			View = null;

			return dialogResult;
		}

		/// <summary>
		/// Resolves the LocationManager from the container and registers that same object as the
		/// container's instance, so later resolves share it. The city data is loaded only if the
		/// manager reports it isn't loaded yet.
		/// </summary>
		void InitLocations()
		{
			if (locations == null)
			{
				locations = App.Container.Resolve<LocationManager>();
				App.Container.RegisterInstance(locations);

				if (!locations.IsLoaded)
					locations.Load(App.GetCitiesConnectionString());
			}
		}

		/// <summary>
		/// Returns whether the controller saved the time; it is also false when the current
		/// controller time can't be read or the user declines the reboot. With fromPc the current
		/// UTC time is sent. Otherwise the entered time is shifted by the controller's offset. For
		/// example, bucoTime 14:00 and raw 12:00 give tzOffset +2h; an entered 10:00 at local 09:00
		/// gives delta +1h. That sends 12:00, plus the time that passed while the reboot question
		/// was open.
		/// </summary>
		bool SetTime(DateTime time, bool fromPc)
		{
			// We retreive the TimeZoneOffset as well to compare at which point it got set
			bool time_set = false;
			string scriptVersion, syderaVersion;
			DateTime bucoTime, bucoTimeRaw;
			if (Configuration.Controller.GetTime(out bucoTime, out bucoTimeRaw, out scriptVersion, out syderaVersion))
			{
				TimeSpan tzOffset = bucoTime - bucoTimeRaw;
				TimeSpan delta = time - DateTime.Now;

				if (View.AskSetTimeReboot())
				{
					// Maintenance mode is entered before the time is written. On success it is
					// left with a plain reboot, and the view shows the entered time.
					Configuration.Controller.SetMaintenanceMode(true, ZalnoTo.BuCoMaintenanceExitAction.Reboot, "Set time");
					time_set = Configuration.Controller.SetTime(fromPc ? DateTime.UtcNow :(DateTime.Now + delta + tzOffset), View.TimeZone);
					if (time_set)
					{
						View.BuCoTime = time;
						Configuration.Controller.SetMaintenanceMode(false, ZalnoTo.BuCoMaintenanceExitAction.Reboot); // Exit maintenance mode if time got saved
					}
					else
					{
						// When saving failed, maintenance mode is entered again with the
						// backup-restore reboot action and left with that same action.
						Configuration.Controller.SetMaintenanceMode(true, ZalnoTo.BuCoMaintenanceExitAction.Reboot_BackupRestore); // Exit maintenance mode if time did not get saved
						Configuration.Controller.SetMaintenanceMode(false, ZalnoTo.BuCoMaintenanceExitAction.Reboot_BackupRestore);
					}
				}
			}

			return time_set;
		}

		/// <summary>
		/// Opens the password dialog for the same controller, owned by this settings view.
		/// </summary>
		void SetPwd()
		{
			var p = BuCoClient.App.Container.Resolve<PasswordPresenter>();

			p.Controller = Configuration.Controller;
			p.ShowDialog((IView)View);
		}
	}
}
