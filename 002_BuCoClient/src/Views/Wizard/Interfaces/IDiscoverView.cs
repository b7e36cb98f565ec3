/*
 * Declares two discovery pages. IDiscoverActuatorsView exposes data the page supplies, along with
 * a parse-error flag that the caller sets back. IDiscoverView shows counts of found, new and
 * unused devices and offers option flags for skipping, redistributing and generating a new IO key.
 * It reports progress through three SetProgress overloads. DiscoverPressed starts a run, and the
 * Show methods report its failures.
 */
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Collections.Generic;
using ZalnoTo;
namespace BuCoClient.Views.Wizard.Interfaces
{
    public delegate void DiscoverAction(IDiscoverView sender);
    public delegate void DiscoverActuatorsAction(IDiscoverActuatorsView sender);
    /// <summary>
    /// ViewStyle picks one of these four styles for the same discover page.
    /// </summary>
    public enum DiscoverViewStyle { Virgin, Ipio, Actuator, Remote }

    public interface IDiscoverActuatorsView : IView, INotifyPropertyChanged
    {
        string Header { get; }
        bool HasILT2Motors { get; set; }


        /// <summary>
        /// HasData and Data have getters only, so the page alone supplies them; DataParseError is
        /// settable, so the caller can flag data that failed to parse.
        /// </summary>
        bool HasData { get; }
        string Data { get; }

        bool DataParseError { get; set; }
    }

    public interface IDiscoverView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        bool SDNInterfacesFound { get; set; }

        bool IgnoreWrongActuatorNum { get; set; }

        bool ShowDiff { get; set; }
        /// <summary>
        /// UserNumActuators is a separate count from NumActuators, and both sit beside the ShowDiff
        /// flag.
        /// </summary>
        int UserNumActuators { get; set; }

        int NumIPIOs { get; set; }
        int NumSensors { get; set; }
        int NumUnusedSensors { get; set; }
        int NumNewSensors { get; set; }
        int NumActuators { get; set; }
        int NumNewActuators { get; set; }
        int NumUnassignedActuators { get; set; }
        Actuator OldActuator { get; set; }

        int NumSensorBoxes { get; set; }
        int NumNewSensorBoxes { get; set; }
        int NumUnusedSensorBoxes { get; set; }

        /// <summary>
        /// The Show flags pair with option flags below, for example ShowRedistributeAll with
        /// RedistributeAll and ShowGenerateNewIOKey with GenerateNewIOKey.
        /// </summary>
        bool ShowSkip { get; set; }
        bool ShowRedistributeAll { get; set; }
        bool ShowGenerateNewIOKey { get; set; }
        bool RedistributeAll { get; set; }
        bool SkipDiscover { get; set; }
        bool GenerateNewIOKey { get; set; }
        bool SkipConfirmActuators { get; set; }

        DiscoverViewStyle ViewStyle { get; set; }

        event DiscoverAction DiscoverPressed;
        void SetProgress(DiscoverProgress progress);
        void SetProgress(string progressMsg);
        /// <summary>
        /// This overload adds a position to the progress, for example step 2 with ofstep 5.
        /// </summary>
        void SetProgress(DiscoverProgress progress, int step, int ofstep);
        void ShowNumActuatorsHighMessage();
        /// <summary>
        /// Receives the actuators that failed and the maximum count, for the message.
        /// </summary>
        void ShowHardwareFullMessage(IEnumerable<Actuator> failed, int max);
        void ShowHardwareAssignFailed();
        void ShowUploadFailed();
        /// <summary>
        /// Takes the owning wizard and the IPIO name and returns whether the user chose to
        /// continue.
        /// </summary>
        bool Ask2ContinueWithoutIPIO(IWizardView owner, string IPIOName);

        event System.EventHandler OpenHardwareViewClicked;
    }
}
