/*
 * Shows the controller's license and handles importing a license file, extending a key and
 * removing a key. The License property holds the license taken from the configuration. The view
 * always gets a clone of it, with placeholder keys added for three services. Every change goes
 * through SetLicense, which refreshes that clone.
 */
using BuCoClient.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utilities;

namespace BuCoClient.Presenters
{
	public class LicensePresenter : PresenterBase<ILicenseView>
	{
		public License License { get; set; }


		public LicensePresenter(ILicenseView view)
			: base(view)
		{
			View.ImportFile += view_ImportFile;
			View.AddKeyRequested += view_AddKeyRequested;
			View.RemoveKeyRequested += view_RemoveKeyRequested;
		}

		/// <summary>
		/// The view's events are detached, so the view no longer calls into this presenter after
		/// disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			View.ImportFile -= view_ImportFile;
			View.AddKeyRequested -= view_AddKeyRequested;
			View.RemoveKeyRequested -= view_RemoveKeyRequested;
		}

		public override void OnConfigurationChanged(ZalnoTo.DomainModel.Configuration conf)
		{
			base.OnConfigurationChanged(conf);

			SetLicense(Configuration != null && Configuration.BuCo != null ? Configuration.BuCo.License : null);
		}

		/// <summary>
		/// A file that fails to load only shows the error; license stays null and nothing else
		/// runs. A loaded license is stored only if it matches the controller's MAC address and all
		/// its keys validate.
		/// </summary>
		void view_ImportFile(object sender, GenericEventArgs<string> e)
		{
			License license = null;
			try
			{
				license = License.FromFile(e.Object);
			}
			catch
			{
				View.ShowLoadFileFailedError();
			}
			
			if(license != null)
			{
				if (license.ValidateBuCoID(Configuration.BuCo.MACAddress) && license.ValidateKeys())
				{
					// All licenses are OK and valid, store and reload
					Configuration.BuCo.License = license;
					SetLicense(Configuration.BuCo.License);
				}
				else
				{
					MessageBox.Show(Properties.Resources.strLicenseNotValidForThisInstallation);
				}
			}
			
		}

		void view_AddKeyRequested(object sender, GenericEventArgs<LicenseKey> e)
		{
			Views.RenewLicenseView license = new Views.RenewLicenseView();
			
			string macAddress = Configuration.BuCo.MACAddress;
			// The proposed key runs 365 days past the current expiration, so a key ending on day D
			// is offered until D + 365. The dialog may change it before IsValid is checked.
			LicenseKey key = new LicenseKey(e.Object.ServiceName, e.Object.ExpirationDate + TimeSpan.FromDays(365), macAddress); // default add one year
			
			license.LicenseKey = key;

			bool? dialogResult = license.ShowDialog();
			if (dialogResult.HasValue && dialogResult.Value)
			{
				// Validate key
				if (key.IsValid)
				{
					// Replace key and update interface
					License.ReplaceKey(key);
					SetLicense(License);
				}
				else
					MessageBox.Show(Properties.Resources.strLicenseKeyIsNotCorrect);
			}
		}

		void view_RemoveKeyRequested(object sender, GenericEventArgs<LicenseKey> e)
		{
			License.Keys.Remove(e.Object);
			SetLicense(License);
		}

		public void ShowDialog(IView owner)
		{
			View.ShowDialog(owner);
		}

		void SetLicense(License license)
		{
			License = license;
			if (License == null)
				License = new License();

			// The view works on a clone, so the placeholder keys added below never enter the
			// stored License.
			License a = (License)License.Clone();

			AddKeyIfNotPresent("Floorplans", ref a);
			AddKeyIfNotPresent("Web-switches", ref a);
			AddKeyIfNotPresent("Energy-package", ref a);

			View.License = a;
		}

		void AddKeyIfNotPresent(string service, ref License license)
		{
			var servicekey = from key in license.Keys
							 where key.ServiceName == service
							 select key;

			// A placeholder key expires at today's UTC date and carries the license's BuCoID.
			if (servicekey.Count() == 0)
				license.Keys.Add(new LicenseKey(service, DateTime.UtcNow.Date, license.BuCoID));
		}
	}
}
