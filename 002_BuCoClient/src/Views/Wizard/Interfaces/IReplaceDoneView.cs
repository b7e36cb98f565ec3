/*
 * Done page of a replace wizard. Type tells which kind was replaced, and there is one old and new
 * pair each for an actuator, a remote and an IPIO. Three flags, SkipUpload and UploadClick cover
 * the upload step.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using System;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IReplaceDoneView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        /// <summary>
        /// ReplaceType also has BuCo and Sensor, which have no old and new pair on this page.
        /// </summary>
        ReplaceType Type { get; set; }

        Actuator NewActuator { get; set; }
        Actuator OldActuator { get; set; }

        Remote NewRemote { get; set; }
        Remote OldRemote { get; set; }

        IPIO NewIPIO { get; set; }
        IPIO OldIPIO { get; set; }

        bool IsUploading { get; set; }
        bool HasUploaded { get; set; }
        bool UploadSuccessful { get; set; }

        Boolean SkipUpload { get; set; }

        event EventHandler UploadClick;
    }
}
