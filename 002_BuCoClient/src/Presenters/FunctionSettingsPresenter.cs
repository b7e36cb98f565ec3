/*
 * Runs the modal dialog for editing group functions and handles the dialog's requests to add or
 * manage time periods, positions and sun-track positions. Each request arrives as a view event
 * with a ref argument. The add handlers open a short-lived create presenter inside a using block
 * and write its result back through the ref, while the manage handlers hand the work to the main
 * presenter. Once the dialog is accepted, functions that are switched off and may not be disabled
 * are removed from their groups.
 */
using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters
{
    class FunctionSettingsPresenter : PresenterBase<IFunctionSettingsView>
    {
        public FunctionSettingsPresenter(IFunctionSettingsView view)
            : base(view)
        {
            View.AddTimePeriodSelected += View_AddTimePeriodSelected;
            View.ManageTimePeriodsSelected += View_ManageTimePeriodsSelected;
            View.AddPositionSelected += View_AddPositionSelected;
            View.ManagePositionsSelected += View_ManagePositionsSelected;
            View.AddSuntrackPositionSelected += View_AddSuntrackPositionSelected;
            View.ManageSuntrackPositionsSelected += View_ManageSuntrackPositionsSelected;
        }

        /// <summary>
        /// Unsubscribes the same six handlers that the constructor attached, before the base
        /// dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            View.AddTimePeriodSelected -= View_AddTimePeriodSelected;
            View.ManageTimePeriodsSelected -= View_ManageTimePeriodsSelected;
            View.AddPositionSelected -= View_AddPositionSelected;
            View.ManagePositionsSelected -= View_ManagePositionsSelected;
            View.AddSuntrackPositionSelected -= View_AddSuntrackPositionSelected;
            View.ManageSuntrackPositionsSelected -= View_ManageSuntrackPositionsSelected;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The current sun-track position goes in, and whatever the dialog returns replaces it in
        /// the caller's variable.
        /// </summary>
        void View_ManageSuntrackPositionsSelected(IFunctionSettingsView view, ref SuntrackPosition newPosition)
        {
            using (PositionGenericCreatePresenter pPresenter = new PositionGenericCreatePresenter(new Views.PositionGenericCreateView()))
            {
                newPosition = pPresenter.ShowSuntrackDialog(View, newPosition);
            }
        }

        void View_AddSuntrackPositionSelected(IFunctionSettingsView view, ref SuntrackPosition newPosition)
        {
            using (PositionGenericCreatePresenter pPresenter = new PositionGenericCreatePresenter(new Views.PositionGenericCreateView()))
            {
                newPosition = pPresenter.ShowAddSuntrackDialog(View);
            }
        }

        void View_ManagePositionsSelected(IFunctionSettingsView view, ref GenericPosition newPosition)
        {
            // The ref value is passed on as the position to manage and is not reassigned here.
            App.MainPresenter.ManagePositions(this.View, newPosition, true);
        }

        void View_AddPositionSelected(IFunctionSettingsView view, ref GenericPosition newPosition)
        {
            using (PositionGenericCreatePresenter pPresenter = new PositionGenericCreatePresenter(new Views.PositionGenericCreateView()))
            {
                newPosition = pPresenter.ShowAddDialog(View);
            }
        }

        void View_ManageTimePeriodsSelected(IFunctionSettingsView view, ref TimePeriod newTimePeriod)
        {
            App.MainPresenter.ManagePeriod(this.View, newTimePeriod);
        }

        void View_AddTimePeriodSelected(IFunctionSettingsView view, ref TimePeriod newTimePeriod)
        {
            using (PeriodsPresenter pPresenter = new PeriodsPresenter(new Views.PeriodsView()))
            {
                newTimePeriod = pPresenter.ShowDialogAdd(this.View);
            }
        }

        public void ShowEditFunctionDialog(IMainView owner, Group group, Function function)
        {
            // If either argument is null, the method returns without showing the dialog.
            if (function == null || group == null)
            {
                return;
            }

            // The single function is wrapped in a list because the view and the cleanup both take
            // a sequence.
            var funcList = new List<Function>();
            funcList.Add(function);

            View.BuCo = group.BuCo;
            View.Functions = funcList;
            // Appends the group name to the view's current title; for example, a title of
            // "Functions" and a group named "Hall" give "Functions - Hall".
            View.Title = string.Format("{0} - {1}", View.Title, group.Name);
            // Runs after the modal dialog closes, so it acts on the edits just made, when accepted.
            if (View.ShowDialog(owner))
                DeleteDisabledSecurityFunctions(funcList);
        }

        public void ShowEditFunctionsDialog(IMainView owner, Group group)
        {
            if (group == null)
            {
                return;
            }

            View.BuCo = group.BuCo;
            View.Functions = group.ConfigurableFunctions;
            View.Title = string.Format("{0} - {1}", View.Title, group.Name);
            if (View.ShowDialog(owner))
                DeleteDisabledSecurityFunctions(group.ConfigurableFunctions);
        }

        public void ShowEditFunctionsDialog(IMainView owner, IEnumerable<Function> funcs)
        {
            // funcs must hold at least one function, since First throws on an empty sequence, and
            // the BuCo of the first one is used for all of them.
            View.BuCo = funcs.First().BuCo;
            View.Functions = funcs;
            View.Title = string.Format(Properties.Resources.strFunctionsSettingsTitleWithChanges, View.Title);
            if (View.ShowDialog(owner))
                DeleteDisabledSecurityFunctions(funcs);
        }

        private void DeleteDisabledSecurityFunctions(IEnumerable<Function> funcs)
        {
            // ToList takes a snapshot, so removing from a group's Functions does not change the
            // sequence being walked, in case funcs is backed by that collection.
            foreach (Function func in funcs.ToList())
            {
                // A function is dropped only when it is both switched off and not allowed to be
                // disabled; a function with no owner group is left alone.
                if (!func.UncheckedEnabled && !func.CanDisable)
                {
                    // The function has been disabled (turned off) by the security function
                    var group = func.OwnerGroup;
                    if (group != null)
                    {
                        group.Functions.Remove(func);
                    }
                }
            }
        }
    }
}
