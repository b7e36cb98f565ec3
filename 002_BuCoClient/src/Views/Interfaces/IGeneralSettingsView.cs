/*
 * Contract for the general settings dialog, covering location, units, BuCo time, email and SMTP,
 * proxy, and IP network settings. ShowDialog returns a bool and can open on a chosen tab index.
 * Setting the time goes through SetTimeDelegate, with ShowTimeSetFailed, ShowTimeSetSuccess and
 * AskSetTimeReboot reporting back. Password changes go through SetPwdDelegate.
 */
using System;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;
using System.Net;
using Utilities;
using Utilities.Locations;
using System.Diagnostics.Contracts;
using static System.Net.IPAddress;

namespace BuCoClient.Views.Interfaces {
    public interface IGeneralSettingsView : IView  {
        LocationManager Locations {get;set;}
        string SelectedLocation {get;set;}
        float Longitude {get;set;}
        float Latitude {get;set;}
        string TimeZone {get;set;}
        /// <summary>
        /// The units are get-only, so through this interface callers can read the view's choice but
        /// not set it.
        /// </summary>
        Unit TemperatureUnit {get;}
        Unit WindSpeedUnit {get;}
        Unit LightLevelUnit {get;}
        Unit LengthUnit {get;}
        /// <summary>
        /// The BuCo time is editable here, and it is applied through SetTimeDelegate, not by
        /// setting this property alone.
        /// </summary>
        DateTime BuCoTime {get;set;}
        int RemoteTimeout {get;set;}
        string BuildingName {get;set;}
        string ErrorsEmail {get;set;}
        string ServiceEmail {get;set;}
        string FromEmail {get;set;}
        string SmtpHost {get;set;}
        int SmtpPort {get;set;}
        bool SmtpAuthRequired {get;set;}
        SMTPAuthMethod SmtpAuthMethod {get;set;}
        bool SmtpUseSSL {get;set;}
        string SmtpUser {get;set; }
        string SmtpPassword {get;set; }
        bool UseAngle { get; set; }
        bool SmallAngleRange { get; set; }
        bool SetOSBpolling { get; set; }
        bool IsMaster { get; set; }
        bool UseDefaultCredentials { get; set; }
        string ProxyUser { get; set; }
        string ProxyPassword { get; set; }
        bool UseDHCP { get; set; }
        /// <summary>
        /// Network fields are typed as IPAddress, so callers exchange parsed addresses rather than
        /// text.
        /// </summary>
        IPAddress IPAddress { get; set; }
        IPAddress SubnetMask { get; set; }
        IPAddress DefaultGateway { get; set; }
        IPAddress PrimaryDNS { get; set; }
        IPAddress SecondaryDNS { get; set; }
        IPAddress NtpServer { get; set; }
        bool ShowDialog(IView owner);
        /// <summary>
        /// This overload opens the dialog on the tab with the given index.
        /// </summary>
        bool ShowDialog(IView owner, int tabIndex);
        /// <summary>
        /// Takes the new time and a bool flag, and returns a bool result.
        /// </summary>
        Func<DateTime, bool, bool> SetTimeDelegate { get; set; }
        Action SetPwdDelegate { get; set; }
        void ShowTimeSetFailed();
        void ShowTimeSetSuccess();
        bool AskSetTimeReboot();
    }
}
