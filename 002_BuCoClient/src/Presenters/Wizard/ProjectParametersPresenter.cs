/*
 * Moves the project settings between the configuration and the view and runs the dialogs that edit
 * them. Show fills the view and reads the controller's clock and password state. The view's events
 * open the location, password and mail dialogs or set the clock, and each writes its result back
 * into the view. NextPressed validates, and only after that copies the view's fields into the
 * configuration. Dispose removes the handlers that the constructor subscribes.
 */
using System;
using System.Windows;
using BuCoClient.Views;
using BuCoClient.Views.Wizard.Interfaces;
using Unity;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page for the project's settings: name, location, e-mail, installer, the BuCo's clock and passwords.
    /// Show copies them from the configuration, Next checks that a location and the Sydera password are set and
    /// writes them back.
    /// </summary>
    public class ProjectParametersPresenter : WizardPagePresenterBase<IProjectParametersView>
    {
        public ProjectParametersPresenter(IProjectParametersView view) : base(view)
        {
            View.SetCurrentTime += View_SetCurrentTime;
            View.ChangeLocation += View_ChangeLocation;
            View.ChangePassword += View_ChangePassword;
            View.ChangeMailSettings += View_ChangeMailSettings;
        }

        protected override void Dispose(bool disposing)
        {
            View.SetCurrentTime -= View_SetCurrentTime;
            View.ChangeLocation -= View_ChangeLocation;
            View.ChangePassword -= View_ChangePassword;
            View.ChangeMailSettings -= View_ChangeMailSettings;
            base.Dispose(disposing);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.ProjectName = Configuration.BuildingName;
            ShowLocation(Configuration.Location);
            View.Longitude = Configuration.Longitude;
            View.Latitude = Configuration.Latitude;
            View.TimeZone = Configuration.TimeZone;
            View.ErrorsEmail = Configuration.ErrorsEmail;
            View.ServiceEmail = Configuration.ServiceEmail;
            View.InstallerCompany = Configuration.InstallerCompany;
            View.InstallerContact = Configuration.InstallerContact;
            View.InstallerPhone = Configuration.InstallerPhone;
            View.InstallerEMail = Configuration.InstallerEMail;
            View.ConfiguredBy = Configuration.ConfiguredBy;

            DateTime utcTime, localTime;
            string timeZone, location;
            // Only the local time is used. If the controller does not answer, the view keeps the
            // time it showed before.
            if (Configuration.Controller.GetTime(out utcTime, out localTime, out timeZone, out location))
                View.CurrentBuCoTime = localTime;

            // Read again on every Show, so passwords changed elsewhere are reflected.
            UpdatePasswordsSet();
        }

        public override bool NextPressed()
        {
            bool operatorSet, adminSet, syderaSet;
            // A failed check and an unset Sydera password give different messages, and both keep
            // the wizard on this page. The operator and admin flags are not required here.
            if (!PasswordPresenter.CheckDefaultPasswordsSet(Configuration.Controller, out operatorSet, out adminSet, out syderaSet))
            {
                View.ShowErrorSyderaPasswordCheckFailed();
                return false;
            }
            if (!syderaSet)
            {
                View.ShowErrorSyderaPasswordNotSet();
                return false;
            }
            // Only the location ID is required; the coordinates, time zone and e-mail fields are
            // not validated.
            if (string.IsNullOrEmpty(View.LocationID))
            {
                View.ShowErrorNoLocationSet();
                return false;
            }

            // These fields are written only after all three checks pass, so a refused Next leaves
            // them unchanged in the configuration.
            Configuration.BuildingName = View.ProjectName;
            Configuration.Location = View.LocationID;
            Configuration.Longitude = View.Longitude;
            Configuration.Latitude = View.Latitude;
            Configuration.TimeZone = View.TimeZone;
            Configuration.ErrorsEmail = View.ErrorsEmail;
            Configuration.ServiceEmail = View.ServiceEmail;
            Configuration.InstallerCompany = View.InstallerCompany;
            Configuration.InstallerContact = View.InstallerContact;
            Configuration.InstallerPhone = View.InstallerPhone;
            Configuration.InstallerEMail = View.InstallerEMail;
            Configuration.ConfiguredBy = View.ConfiguredBy;

            return true;
        }

        private void UpdatePasswordsSet()
        {
            bool operatorSet, adminSet, syderaSet;
            // Unlike NextPressed, the result of the check is ignored here, and the flags are shown
            // as the call returns them.
            PasswordPresenter.CheckDefaultPasswordsSet(Configuration.Controller, out operatorSet, out adminSet, out syderaSet);
            View.OperatorPasswordSet = operatorSet;
            View.AdminPasswordSet = adminSet;
            View.SyderaPasswordSet = syderaSet;
        }

        /// <summary>
        /// The location is a city of the location database, stored by its ID.
        /// </summary>
        private void ShowLocation(string locationID)
        {
            // The names start empty, so an empty location shows blank names without a lookup.
            string city = "", country = "", region = "";
            if (!string.IsNullOrEmpty(locationID))
                using (var coordinates = App.Container.Resolve<CoordinatesPresenter>())
                    coordinates.LocationManager.GetRegionName(locationID, out city, out country, out region);

            // LocationID is set even when empty, so NextPressed then reports that no location is
            // set.
            View.LocationID = locationID;
            View.City = city;
            View.Country = country;
            View.Region = region;
        }

        void View_ChangeLocation(IProjectParametersView sender)
        {
            // The current values are passed by ref. The view changes only when the dialog returns
            // true, so cancelling keeps them.
            string location = View.LocationID;
            float longitude = View.Longitude, latitude = View.Latitude;
            string timeZone = View.TimeZone;

            if (App.Container.Resolve<CoordinatesPresenter>().ShowDialog(Wizard, ref location, ref longitude, ref latitude, ref timeZone))
            {
                ShowLocation(location);
                View.Longitude = longitude;
                View.Latitude = latitude;
                View.TimeZone = timeZone;
            }
        }

        void View_ChangePassword(IProjectParametersView sender)
        {
            var p = App.Container.Resolve<PasswordPresenter>();
            p.Controller = Configuration.Controller;
            // The wizard logs in on its own controller, not at the main window's user level: the
            // service tab is shown and no old password is asked.
            p.View.ShowSyderaTab = true;
            p.ShowDialog(View, false);

            // Refreshed after the dialog because passwords may have been set in it.
            UpdatePasswordsSet();
        }

        void View_ChangeMailSettings(IProjectParametersView sender)
        {
            var mail = App.Container.Resolve<MailSettingsView>();
            // The cast requires the wizard view to be a Window.
            mail.Owner = (Window)Wizard;
            mail.ErrorsEmail = View.ErrorsEmail;
            mail.ServiceEmail = View.ServiceEmail;
            // The sending settings are loaded from and saved to the configuration directly. The
            // two addresses go through the view and reach the configuration only on Next.
            mail.LoadSending(Configuration);

            if (mail.ShowDialog() == true)
            {
                View.ErrorsEmail = mail.ErrorsEmail;
                View.ServiceEmail = mail.ServiceEmail;
                mail.SaveSending(Configuration);
            }
        }

        void View_SetCurrentTime(IProjectParametersView sender, DateTime time)
        {
            // The shown time changes only when the controller accepts it. The time zone comes from
            // the view, which may not yet be saved in the configuration.
            if (Configuration.Controller.SetTime(time, View.TimeZone))
                View.CurrentBuCoTime = time;
        }
    }
}
