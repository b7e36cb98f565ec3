/*
 * Contract for managing a License. It raises events to import a file, given as a string, and to
 * add or remove a LicenseKey.
 */
using System;
using BuCoClient.EventHandlers;
using ZalnoTo;
using Utilities;

namespace BuCoClient.Views.Interfaces {
    public interface ILicenseView : IView {
        License License { get; set; }
        void ShowDialog(IView owner);
        event EventHandler<GenericEventArgs<string>> ImportFile;
        event EventHandler<GenericEventArgs<LicenseKey>> AddKeyRequested;
        event EventHandler<GenericEventArgs<LicenseKey>> RemoveKeyRequested;
        /// <summary>
        /// Reports that importing a file failed; it returns nothing.
        /// </summary>
        void ShowLoadFileFailedError();
    }
}
