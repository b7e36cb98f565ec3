/*
 * Opens the time-period window and controls deleting periods that functions still use. Deleting
 * checks every function parameter for the period's ID. In-use periods are removed only after the
 * user confirms, and the affected functions are then opened for editing. Closing the view disposes
 * the presenter and clears View, so any later Show or ShowDialogAdd throws
 * ObjectDisposedException.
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
    public class PeriodsPresenter : PresenterBase<IPeriodsView>
    {
        public PeriodsPresenter(IPeriodsView view)
            : base(view)
        {
            View.PeriodDelete = View_PeriodDelete;
            View.Closed += new EventHandler(View_Closed);
        }

        public void Show(IView owner)
        {
            Show(owner, null);
        }

        /// <summary>
        /// View is null only after Dispose, which is why a null view is reported as disposed.
        /// </summary>
        public void Show(IView owner, TimePeriod selectedPeriod)
        {
            if (View != null)
            {
                View.Show(owner, selectedPeriod);
            }
            else
            {
                throw new ObjectDisposedException("");
            }
        }

        public TimePeriod ShowDialogAdd(IView owner)
        {
            if (View != null)
            {
                return View.ShowDialogAdd(owner);
            }
            else
            {
                throw new ObjectDisposedException("");
            }
        }

        /// <summary>
        /// The query is not materialised, so Count, the prompt and the edit dialog each re-run it
        /// against the current function list. If the user declines, nothing is removed and false is
        /// returned.
        /// </summary>
        private bool View_PeriodDelete(TimePeriod period)
        {
            bool result = false;

            IEnumerable<Function> matchingFunctions = 
                Configuration.BuCo.Functions.Where(f => f.Parameters.Any(p => p.PeriodName == period.ID));

            if (matchingFunctions.Count() == 0)
                result = Configuration.BuCo.TimePeriods.Remove(period);
            else
            {
                if (View.AskDeletePeriod(matchingFunctions))
                {
                    result = Configuration.BuCo.TimePeriods.Remove(period);

                    FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
                    p.ShowEditFunctionsDialog(App.MainPresenter.View, matchingFunctions);
                }
            }
  
            return result;
        }

        /// <summary>
        /// Detaches itself before disposing, so the handler cannot run again for this view.
        /// </summary>
        private void View_Closed(object sender, EventArgs e)
        {
            if (View != null)
                View.Closed -= new EventHandler(View_Closed);

            Dispose();
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.TimePeriods = Configuration.BuCo.TimePeriods;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            View = null;
        }
    }
}
