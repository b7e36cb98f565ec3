/*
 * Contract for a dialog that edits the settings of several functions on one BuCo. Each manage or
 * add event passes its value by ref, so a handler can return a new time period, generic position
 * or SuntrackPosition.
 */
using System.Collections.Generic;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    /// <summary>
    /// Because the value is passed by ref, whatever a handler assigns is what the view sees after
    /// raising the event. With several handlers, each one sees the value left by the previous
    /// handler.
    /// </summary>
    public delegate void FunctionSettingsTimePeriodAction(IFunctionSettingsView view, ref TimePeriod newTimePeriod);
    public delegate void FunctionSettingsPositionAction(IFunctionSettingsView view, ref GenericPosition newPosition);
    public delegate void FunctionSettingsSuntrackAction(IFunctionSettingsView view, ref SuntrackPosition newPosition);
    public delegate void FunctionSettingsAction(IFunctionSettingsView view);

    public interface IFunctionSettingsView : IView {
        /// <summary>
        /// Takes a collection, so one dialog can apply settings to many functions.
        /// </summary>
        IEnumerable<Function> Functions { get; set; }
        BuCo BuCo { get; set; }
        string Title { get; set; }

        /// <summary>
        /// Shows modally and returns a bool result.
        /// </summary>
        bool ShowDialog(IView owner);
        event FunctionSettingsTimePeriodAction ManageTimePeriodsSelected;
        event FunctionSettingsTimePeriodAction AddTimePeriodSelected;
        event FunctionSettingsPositionAction ManagePositionsSelected;
        event FunctionSettingsPositionAction AddPositionSelected;
        event FunctionSettingsSuntrackAction ManageSuntrackPositionsSelected;
        event FunctionSettingsSuntrackAction AddSuntrackPositionSelected;
    }
}
