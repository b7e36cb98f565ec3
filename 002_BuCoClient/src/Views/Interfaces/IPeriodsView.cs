/*
 * Contract for managing time periods. The view is shown modeless with an optional preselected
 * period, or as an add dialog that returns the new TimePeriod. PeriodDelete is a callback that
 * returns a bool, and AskDeletePeriod receives the functions affected by a deletion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using BuCoClient.EventHandlers;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.ViewModel;

namespace BuCoClient.Views.Interfaces {
    public interface IPeriodsView : IView {

        ICollection<TimePeriod> TimePeriods { get; set; }
        TimePeriod TimePeriod { get; set; }

        void Show(IView owner);
        void Show(IView owner, TimePeriod selectedPeriod);
        TimePeriod ShowDialogAdd(IView owner);

        /// <summary>
        /// Delete logic is injected as a Func, and its bool result reports the outcome to the view.
        /// </summary>
        Func<TimePeriod, bool> PeriodDelete { get; set; }
        bool AskDeletePeriod(IEnumerable<Function> affectedFunctions);
        event EventHandler Closed;
    }
}
