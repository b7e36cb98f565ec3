/*
 * Wizard page for project settings. Location, time zone, contacts, e-mail addresses and password
 * flags are read and written through properties. Four events ask the caller to set the BuCo clock
 * or to change the mail, location or password settings, and three Show methods report a missing
 * password, a failed password check or a missing location.
 */
using System;
using BuCoClient.Views.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void ProjectParametersAction(IProjectParametersView sender);
    /// <summary>
    /// The time variant adds the DateTime that SetCurrentTime carries.
    /// </summary>
    public delegate void ProjectParametersTimeAction(IProjectParametersView sender, DateTime time);

    public interface IProjectParametersView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        DateTime CurrentBuCoTime { get; set; }

        string LocationID { get; set; }
        string City { get; set; }
        string Country { get; set; }
        String Region { get; set; }

        /// <summary>
        /// Longitude and Latitude are floats, kept apart from the City, Country and Region text
        /// fields.
        /// </summary>
        float Longitude { get; set; }
        float Latitude { get; set; }
        string TimeZone { get; set; }

        string ProjectName { get; set; }
        string ConfigPassword { get; set; }

        string ErrorsEmail { get; set; }
        string ServiceEmail { get; set; }

        bool EnableEvalLicense { get; set; }

        /// <summary>
        /// These three are bools, so they carry only whether each password is set and never its
        /// value.
        /// </summary>
        bool SyderaPasswordSet { get; set; }
        bool AdminPasswordSet { get; set; }
        bool OperatorPasswordSet { get; set; }

        String InstallerCompany { get; set; }
        String InstallerContact { get; set; }
        String InstallerPhone { get; set; }
        String InstallerEMail { get; set; }
        String ConfiguredBy { get; set; }

        event ProjectParametersTimeAction SetCurrentTime;
        event ProjectParametersAction ChangeMailSettings;
        event ProjectParametersAction ChangeLocation;
        event ProjectParametersAction ChangePassword;

        /// <summary>
        /// The three error prompts return nothing and only inform the user.
        /// </summary>
        void ShowErrorSyderaPasswordNotSet();
        void ShowErrorSyderaPasswordCheckFailed();
        void ShowErrorNoLocationSet();
    }
}
