/*
 * A tool window for editing a collection of time periods. It makes itself the data context, so the
 * XAML binds straight to its properties. Several of those properties convert between the selected
 * period's enum or one-based values and zero-based control indexes, and each setter raises change
 * notifications through Changed. Adding and renaming both use a name-prompt loop that rejects
 * empty or duplicate names. Deleting is handed to the PeriodDelete callback supplied by the
 * caller. Validation runs on closing and when the combo moves away from a period, and requires a
 * weekday for weekly periods and a month for yearly ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Views
{
	/// <summary>
	/// Interaction logic for PeriodsView.xaml
	/// </summary>
	public partial class PeriodsView : ToolWindowBase, IPeriodsView
	{
		public PeriodsView()
		{
			InitializeComponent();
			this.RootElement.DataContext = this;
		}

		#region Properties
		public ICollection<TimePeriod> TimePeriods
		{
			get { return this.timePeriods; }
			set { this.timePeriods = value; Changed("TimePeriods"); }
		}
		private ICollection<TimePeriod> timePeriods;

		public TimePeriod TimePeriod
		{
			get { return this.timePeriod; }
			// Every index property is derived from the selected period, so all of them are
			// re-notified here. SetYearlyType keeps the radio buttons in step with the new period,
			// and it does nothing when the value is null.
			set { this.timePeriod = value; this.SetYearlyType(this.timePeriod != null ? this.timePeriod.YearlyType : TimePeriodYearlyType.EveryDay); Changed("TimePeriod"); Changed("TypeIndex"); Changed("YearlyWeekDayNumIndex"); Changed("YearlyWeekDayIndex"); Changed("YearlyDayIndex"); }
		}
		private TimePeriod timePeriod;

		// Index of selected recurrence type tab 0-2 (Daily, Weekly, Yearly)
		public int TypeIndex
		{
			// The cast relies on the TimePeriodType values lining up with the tab order 0 to 2.
			get { return this.TimePeriod == null ? 0 : (int)this.TimePeriod.Type; }
			set { if (this.TimePeriod == null) return; this.TimePeriod.Type = (TimePeriodType)value; Changed("TypeIndex"); }
		}

		public int YearlyWeekDayNumIndex
		{
			// DayOfWeekNum is stored one-based, and 0 is treated as unset and shown as index 0.
			// For example, a stored 3 shows as index 2, and choosing index 2 stores 3.
			get { return this.TimePeriod == null || this.TimePeriod.DayOfWeekNum == 0 ? 0 : this.TimePeriod.DayOfWeekNum - 1; }
			set { if (this.TimePeriod == null) return; this.TimePeriod.DayOfWeekNum = value + 1; Changed("YearlyWeekDayNumIndex"); }
		}
		
		// Selected weekday from the yearly weekdays dropdown
		public DayOfWeek YearlyWeekDayIndex
		{
			get { return this.TimePeriod == null ? DayOfWeek.Sunday : this.TimePeriod.DayOfWeek; }
			set {if ( this.TimePeriod == null ) return; this.TimePeriod.DayOfWeek = value; Changed("YearlyWeekDayIndex"); }
		}

		// Index of selected specific date in the yearly specific dates dropdown
		public int YearlyDayIndex
		{
			// This uses the same one-based mapping as YearlyWeekDayNumIndex. A SpecificDate of 15
			// appears as index 14.
			get { return this.TimePeriod == null || this.TimePeriod.SpecificDate == 0 ? 0 : this.TimePeriod.SpecificDate - 1; }
			set { if (this.TimePeriod == null) return; this.TimePeriod.SpecificDate = value + 1; Changed("YearlyDayIndex"); }
		}
		#endregion

		#region Event handlers
		private void SpecificWeekdayRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.SetYearlyType(TimePeriodYearlyType.SpecificDay);
		}

		private void EveryDayRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.SetYearlyType(TimePeriodYearlyType.EveryDay);
		}

		private void SpecificDateRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.SetYearlyType(TimePeriodYearlyType.SpecificDate);
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			this.ShowAddDialog(this);
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.TimePeriod == null)
				return;
			// The selection moves only when a callback exists and returns true. It then goes to
			// the first entry of TimePeriods, or to null if the collection is empty.
			if (PeriodDelete !=null && PeriodDelete(this.TimePeriod))
				this.TimePeriod = this.TimePeriods.FirstOrDefault();
		}

		private void RenameButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.TimePeriod == null)
				return;
			var newName = this.TimePeriod.Name;
			// Passing newPer as false excludes the period being renamed from the duplicate check,
			// so it can keep its own name or change only its case.
			if (this.NameParameterDialog(this, Properties.Resources.strRenameTimeperiodTitle, Properties.Resources.strRenameTimeperiod, ref newName, false))
				this.TimePeriod.Name = newName;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing is cancelled while the current period is invalid. The validation message has
			// already been shown at that point.
			if (this.ValidatePeriod(this.TimePeriod))
			{
				e.Cancel = false;
				App.Current.MainWindow.Activate();
			}
			else
				e.Cancel = true;
			base.OnClosing(e);
		}

		#endregion

		private void SetYearlyType(TimePeriodYearlyType type)
		{
			if (this.TimePeriod == null)
				return;
			this.TimePeriod.YearlyType = type;

			// The radios are set explicitly so the UI follows changes that start in the model.
			// Their Checked handlers call back here and write the same type again.
			switch (type)
			{
			case TimePeriodYearlyType.EveryDay:
				this.EveryDayRadio.IsChecked = true;
				this.SpecificWeekdayRadio.IsChecked = false;
				this.SpecificDateRadio.IsChecked = false;
				break;
			case TimePeriodYearlyType.SpecificDay:
				this.EveryDayRadio.IsChecked = false;
				this.SpecificWeekdayRadio.IsChecked = true;
				this.SpecificDateRadio.IsChecked = false;
				break;
			case TimePeriodYearlyType.SpecificDate:
				this.EveryDayRadio.IsChecked = false;
				this.SpecificWeekdayRadio.IsChecked = false;
				this.SpecificDateRadio.IsChecked = true;
				break;
			}
		}

		private bool ShowAddDialog(Window owner)
		{
			var name = this.GeneratePeriodName(Properties.Resources.strDefaultTimeperiodName);
			if (this.NameParameterDialog(owner, Properties.Resources.strNewTimeperiodTitle, Properties.Resources.strEnterNewTimePeriodName, ref name, true))
			{
				TimePeriod newTimePeriod = new TimePeriod(name);
				this.TimePeriods.Add(newTimePeriod);
				ICollection<TimePeriod> tps = this.TimePeriods;
				// Replacing the collection with null and then with the same reference gives bound
				// controls two distinct values, so they rebuild from the updated list.
				this.TimePeriods = null;
				this.TimePeriods = tps;

				this.TimePeriod = newTimePeriod;				
				
				return true;
			}
			else
				return false;		
		}

		private bool ValidatePeriod(TimePeriod period)
		{
			if (period != null)
			{
				// An empty Weekdays or Months string means nothing is selected for that recurrence
				// type.
				if (period.Type == TimePeriodType.Weekly && string.IsNullOrEmpty(period.Weekdays))
				{
					System.Windows.MessageBox.Show(this, Properties.Resources.strSelectMin1Weekday, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return false;
				}
				if (period.Type == TimePeriodType.Yearly && string.IsNullOrEmpty(period.Months))
				{
					System.Windows.MessageBox.Show(this, Properties.Resources.strSelectMin1Month, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return false;
				}
			}
			return true;
		}
		private string GeneratePeriodName(string baseName)
		{
			// Numbered suffixes are tried from 1 upward until a name is free. If both base and
			// base_1 exist, base_2 is returned.
			if (this.TimePeriods.Any(tp => tp.Name == baseName))
			{
				string newName;
				int i = 1;
				do
				{
					newName = string.Format("{0}_{1}", baseName, i++);
				} while (this.TimePeriods.Any(tp => tp.Name == newName));
				return newName;
			}

			return baseName;
		}
		private bool NameParameterDialog(Window owner, string title, string text,  ref string name, bool newPer)
		{
			string newName = name;

			// The prompt reopens after each rejected name. Cancelling returns false and leaves the
			// ref name unchanged.
			while (InputDialog.QueryInput(owner, title, text, ref newName, 0))
			{
				if (String.IsNullOrEmpty(newName))
				{
					MessageBox.Show(owner, Properties.Resources.strNameCannotBeEmpty, title);
				}

				else if (this.TimePeriods.Any(p => p.Name.Equals(newName, StringComparison.CurrentCultureIgnoreCase) && (newPer || p != this.TimePeriod)))
					MessageBox.Show(owner, Properties.Resources.strNameAlreadyExist, title);
				else
				{
					name = newName;
					return true;
				}
			}
			return false;
		}

		public void Show(IView owner)
		{
			this.Show(owner, null);
		}
		public void Show(IView owner, TimePeriod selectedPeriod)
		{
			this.Owner = (Window) owner;
			this.Show();
			// A null selectedPeriod leaves the current selection in place.
			if (selectedPeriod != null)
				TimePeriod = selectedPeriod;
		}

		public TimePeriod ShowDialogAdd(IView owner)
		{
			this.Owner = (Window) owner;
			// The name prompt comes first. If it is cancelled, the window never opens and null is
			// returned; otherwise the result is whatever period is selected when the modal window
			// closes.
			if (this.ShowAddDialog(this.Owner))
			{
				this.ShowDialog();
				return TimePeriod;
			}
			return null;
		}

		public Func<TimePeriod, bool> PeriodDelete { get; set; }

		public bool AskDeletePeriod(IEnumerable<Function> affectedFunctions)
		{
			string funcList = ""; // List of Function (Full)Names affected by this Timeperiod
			foreach (var func in affectedFunctions)
			{
				// Each affected function adds one line of the form group->full name to the
				// confirmation text.
				funcList += string.Format("{0}->{1}\n", func.OwnerGroup.Name, func.FullName);
			}
			return MessageBox.Show(
				string.Format(Properties.Resources.strConfirmDeletePeriod, funcList),
				Properties.Resources.strConfirmDeleteTitle,
				MessageBoxButton.YesNo,
				MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Clearing the callback drops this window's reference to the caller's delete logic.
			this.PeriodDelete = null;
		}

		// Check if last selected period is fine when switching selected Period.
		private void PeriodSelectCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The period being left is validated here. If it fails, the selection is forced back
			// to it after its message has been shown.
			var tp = e.RemovedItems.OfType<TimePeriod>().FirstOrDefault();
			if (tp != null && !this.ValidatePeriod(tp))
				TimePeriod = tp;
		}

		event EventHandler IPeriodsView.Closed
		{
			// The interface event is forwarded to the window's own Closed event, so subscribers
			// through IPeriodsView are attached to the real window.
			add { base.Closed += value; }
			remove { base.Closed -= value; }
		}
	}
}
