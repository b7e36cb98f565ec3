/*
 * Edits generic and sun-tracking positions and decides what happens when one is deleted. A
 * position referenced by a function is removed only after the user confirms, and the affected
 * functions are then opened in the function editor. Closing the view disposes the presenter, which
 * detaches the Closed handler and clears View.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using Unity;

namespace BuCoClient.Presenters
{
    public class PositionGenericCreatePresenter : PresenterBase<IPositionGenericCreateView>
    {
        public PositionGenericCreatePresenter(IPositionGenericCreateView view)
            : base(view)
        {
            View.LocationClicked = View_LocationClicked;
            View.PositionDelete = View_PositionDelete;
            View.SunTrackPositionDelete = View_SunTrackPositionDelete;
            View.Closed += new EventHandler(View_Closed);
        }

        /// <summary>
        /// A null selection leaves whatever position the view already holds.
        /// </summary>
        public void Show(IView owner, GenericPosition selected)
        {
            if (selected != null)
                View.Position = selected;

            View.Show(owner);
        }

        public bool? ShowDialog(IView owner, GenericPosition selected)
        {
            if (selected != null)
                View.Position = selected;

            return View.ShowDialog(owner);
        }

        public SuntrackPosition ShowSuntrackDialog(IView owner, SuntrackPosition selected)
        {
            if (selected != null)
                View.SuntrackPosition = selected;

            return View.ShowSuntrackDialog(owner);
        }

        public GenericPosition ShowAddDialog(IView owner)
        {
            return View.ShowAddDialog(owner);
        }

        public SuntrackPosition ShowAddSuntrackDialog(IView owner)
        {
            return View.ShowAddSuntrackDialog(owner);
        }

        private void View_Closed(object sender, EventArgs e)
        {
            Dispose();
        }
        /// <summary>
        /// Opens the main general-settings window rather than editing anything here.
        /// </summary>
        private void View_LocationClicked()
        {
            App.MainPresenter.ShowGeneralSettings(1);
        }
        /// <summary>
        /// A generic position counts as in use if a function parameter names it directly or any of
        /// that parameter's timers names it. The list is materialised, so the prompt and the edit
        /// dialog see the same functions. Returns the collection's Remove result, or false if the
        /// user declines.
        /// </summary>
        private bool View_PositionDelete(GenericPosition position)
        {
            bool result = false;

            IEnumerable<Function> matchingFunctions =
                Configuration.BuCo.Functions.Where(
                    f => f.Parameters.Any(p => (p.IsPositionGeneric && p.PositionName == position.ID) || p.Timers.Any(t => t.IsGenericPosition && t.PositionName == position.ID))).ToList();

            if (matchingFunctions.Count() == 0)
                result = Configuration.BuCo.Positions.Remove(position);
            else
            {
                if (View.AskDeletePosition(matchingFunctions))
                {
                    result = Configuration.BuCo.Positions.Remove(position);

                    FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
                    p.ShowEditFunctionsDialog(App.MainPresenter.View, matchingFunctions);
                }
            }
  
            return result;
        }

        /// <summary>
        /// Matches only parameters marked as generic sun tracking that name this position's ID. It
        /// reuses the same confirmation prompt as ordinary positions.
        /// </summary>
        private bool View_SunTrackPositionDelete(SuntrackPosition position)
        {
            bool result = false;

            IEnumerable<Function> matchingFunctions =
                Configuration.BuCo.Functions.Where(
                    f => f.Parameters.Any(p => (p.IsSuntrackGeneric && p.SuntrackName == position.ID))).ToList();

            if (matchingFunctions.Count() == 0)
                result = Configuration.BuCo.SuntrackPositions.Remove(position);
            else
            {
                if (View.AskDeletePosition(matchingFunctions))
                {
                    result = Configuration.BuCo.SuntrackPositions.Remove(position);

                    FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
                    p.ShowEditFunctionsDialog(App.MainPresenter.View, matchingFunctions);
                }
            }

            return result;
        }

        /// <summary>
        /// Rebinds both position lists to the new configuration's collections.
        /// </summary>
        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            
            View.Positions = conf.BuCo.Positions;
            View.SuntrackPositions = conf.BuCo.SuntrackPositions;
        }

        /// <summary>
        /// The Closed handler is removed while View is still set; after base disposal View is
        /// cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (View != null)
            {
                View.Closed -= new EventHandler(View_Closed);
            }

            base.Dispose(disposing);

            View = null;
        }
    }
}
