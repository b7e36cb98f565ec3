/*
 * Edits the parameters of a set of functions in a modal dialog whose bindings write straight into
 * the Function objects. ShowDialog snapshots each function first. Unless the OK handler sets
 * DialogResult, it rolls the switch, parameter values and command timers back from that snapshot.
 * The OK handler asks about each enabled function whose parameters are invalid and switches it off
 * once the user confirms. The six Parameters_ handlers pass requests from the parameter editor on
 * to the presenter's events and hand any replaced time period or position back through the event
 * args.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using Utilities;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Modal dialog editing the parameters of one or several functions.
    /// </summary>
    public partial class FunctionSettingsView : WindowBase, IFunctionSettingsView
    {
        public event FunctionSettingsTimePeriodAction ManageTimePeriodsSelected;
        public event FunctionSettingsTimePeriodAction AddTimePeriodSelected;
        public event FunctionSettingsPositionAction ManagePositionsSelected;
        public event FunctionSettingsPositionAction AddPositionSelected;
        public event FunctionSettingsSuntrackAction ManageSuntrackPositionsSelected;
        public event FunctionSettingsSuntrackAction AddSuntrackPositionSelected;

        public FunctionSettingsView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        private IEnumerable<Function> functions;
        public IEnumerable<Function> Functions
        {
            get { return functions; }
            set { functions = value; Changed("Functions"); }
        }

        private BuCo buCo;
        public BuCo BuCo
        {
            get { return buCo; }
            set { buCo = value; Changed("BuCo"); }
        }

        public bool ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            // The bindings write straight into the functions, so Cancel puts back each one's
            // switch, parameter values and timers from a copy taken before.
            var saved = Functions.Select(f => new { Function = f, Enabled = f.UncheckedEnabled, Copy = f.Clone() }).ToList();
            // Only the OK handler sets DialogResult to true. Closing any other way yields false or
            // null and falls through to the rollback below.
            if (ShowDialog() == true)
                return true;
            foreach (var s in saved)
            {
                s.Function.Enabled = s.Enabled;
                foreach (var parameter in s.Function.Parameters)
                    parameter.Value = s.Copy.GetParameter(parameter.ID).Value;
                // Clearing before re-adding leaves exactly the copy's timers and drops any the
                // user added in the dialog.
                s.Function.CommandTimers.Clear();
                foreach (var timer in s.Copy.CommandTimers)
                    s.Function.CommandTimers.Add(timer);
            }
            return false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A function left with invalid parameters is switched off; one that cannot be disabled
            // is then removed by the presenter. Cancel keeps the dialog open.
            foreach (var func in Functions.Where(f => f.UncheckedEnabled && !f.HasValidParameterValues).ToList())
            {
                // The warning text depends on CanDisable: a function that can be disabled is told
                // it will be switched off, and any other is told it will be deleted.
                var text = func.CanDisable ? Properties.Resources.strParameterErrorDisablesFunction : Properties.Resources.strParameterErrorDeletesFunction;
                if (MessageBox.Show(this, func.FullName + "\n" + text, Properties.Resources.strFunctionValidationErrorTitle,
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                    return;
                func.Enabled = false;
            }
            // This is reached only when every failing function was confirmed, so ShowDialog
            // returns true and no rollback runs.
            DialogResult = true;
        }

        private void Parameters_AddPeriodSelected(object sender, GenericEventArgs<TimePeriod> e)
        {
            if (AddTimePeriodSelected != null)
            {
                var period = e.Object;
                // Handlers receive the period by ref and may replace it. The result is written
                // back so the parameter editor gets the new or chosen period. With no handler,
                // e.Object is left as it was.
                AddTimePeriodSelected(this, ref period);
                e.Object = period;
            }
        }

        private void Parameters_ManagePeriodsSelected(object sender, GenericEventArgs<TimePeriod> e)
        {
            if (ManageTimePeriodsSelected != null)
            {
                var period = e.Object;
                // This is the same round trip as adding: whatever period the handler leaves in the
                // ref variable replaces e.Object.
                ManageTimePeriodsSelected(this, ref period);
                e.Object = period;
            }
        }

        private void Parameters_AddPositionsSelected(object sender, PositionEventArgs e)
        {
            if (AddPositionSelected != null)
            {
                var position = e.Position;
                // The position follows the same ref round trip back into the event args.
                AddPositionSelected(this, ref position);
                e.Position = position;
            }
        }

        private void Parameters_ManagePositionsSelected(object sender, PositionEventArgs e)
        {
            if (ManagePositionsSelected != null)
            {
                var position = e.Position;
                ManagePositionsSelected(this, ref position);
                e.Position = position;
            }
        }

        private void Parameters_AddSuntrackPositionsSelected(object sender, SuntrackPositionEventArgs e)
        {
            if (AddSuntrackPositionSelected != null)
            {
                var position = e.Position;
                // Sun-tracking positions use their own event args type but the same ref hand-back.
                AddSuntrackPositionSelected(this, ref position);
                e.Position = position;
            }
        }

        private void Parameters_ManageSuntrackPositionsSelected(object sender, SuntrackPositionEventArgs e)
        {
            if (ManageSuntrackPositionsSelected != null)
            {
                var position = e.Position;
                ManageSuntrackPositionsSelected(this, ref position);
                e.Position = position;
            }
        }
    }
}
