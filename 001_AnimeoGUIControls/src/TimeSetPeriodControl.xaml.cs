/*
 * A WPF user control that edits the period settings of a FunctionParameter. Parameter and
 * TimePeriods are dependency properties, and when either one changes the control picks
 * SelectedPeriod again by matching the parameter's PeriodName to a period ID, or else takes the
 * first period. SelectedPeriod and the two hour indexes write straight into the parameter and
 * raise PropertyChanged, so bindings under LayoutRoot, whose DataContext is the control itself,
 * stay current. Radio button handlers write the mode flags back to the parameter, and combo box
 * events are passed on to the owner as ManagePeriodsSelected and AddPeriodSelected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
	/// <summary>
	/// A control that lets the user select a period 
	/// </summary>
	public partial class TimeSetPeriodControl: UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Plain backing field, not a dependency property; it keeps its value even while Parameter
		/// is null, in which case nothing is copied into PeriodName.
		/// </summary>
		TimePeriod selectedPeriod = null;
		public ICollection<TimePeriod> TimePeriods
		{
			get { return (ICollection<TimePeriod>)GetValue(TimePeriodsProperty); }
			set { SetValue(TimePeriodsProperty, value); }
		}

		public static readonly DependencyProperty TimePeriodsProperty =
		DependencyProperty.Register("TimePeriods", typeof(ICollection<TimePeriod>), typeof(TimeSetPeriodControl),
		new UIPropertyMetadata(null, TimePeriods_Changed));


		public FunctionParameter Parameter
		{
			get { return (FunctionParameter)GetValue(ParameterProperty); }
			set { SetValue(ParameterProperty, value); }
		}

		public static readonly DependencyProperty ParameterProperty =
		DependencyProperty.Register("Parameter", typeof(FunctionParameter), typeof(TimeSetPeriodControl),
		new UIPropertyMetadata(null, Parameter_Changed));

		public TimePeriod SelectedPeriod
		{
			get { return selectedPeriod; }
			// Assigning null clears the selection but leaves param.PeriodName as it was, because
			// the copy is skipped.
			set
			{
				selectedPeriod = value;
				FunctionParameter param = Parameter;
				if (param != null && selectedPeriod != null)
				{
					param.PeriodName = selectedPeriod.ID;
				}
				Changed("SelectedPeriod");
			}
		}


		public int PeriodStartHourIndex
		{
			// Returns 0 while there is no parameter, so bound controls show the first hour index.
			get
			{
				FunctionParameter param = Parameter;
				if (param == null) return 0;

				return param.PeriodStartHour;
			}
			// With no parameter the write is dropped and no change notification is raised.
			set
			{
				FunctionParameter param = Parameter;
				if (param == null) return;

				param.PeriodStartHour = value;
				Changed("PeriodStartHourIndex");
			}
		}

		public int PeriodStopHourIndex
		{
			get
			{
				FunctionParameter param = Parameter;
				if (param == null) return 0;

				return param.PeriodStopHour;
			}
			set
			{
				FunctionParameter param = Parameter;
				if (param == null) return;

				param.PeriodStopHour = value;
				Changed("PeriodStopHourIndex");
			}
		}

		/// <summary>
		/// Raised when the user clicks on the "Manage periods" text
		/// </summary>
		public event EventHandler ManagePeriodsSelected;

		/// <summary>
		/// Raised on mouse down on the "New period" text
		/// </summary>
		public event EventHandler<Utilities.GenericEventArgs<TimePeriod>> AddPeriodSelected;

		public TimeSetPeriodControl()
		{
			this.InitializeComponent();
			// Setting the DataContext lets the XAML bindings find the properties of this control.
			LayoutRoot.DataContext = this;
		}

		/// <summary>
		/// Either dependency property may be set first, so this callback and Parameter_Changed run
		/// the same lookup. If PeriodName is "x" and the period IDs are "a" and "b", FirstOrDefault
		/// returns null and the selection is cleared while PeriodName stays "x".
		/// </summary>
		private static void TimePeriods_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			TimeSetPeriodControl control = (TimeSetPeriodControl)sender;

			FunctionParameter param = control.Parameter;
			if (param != null && control.TimePeriods != null)
			{
				if (!string.IsNullOrEmpty(param.PeriodName))
				{
					control.SelectedPeriod = control.TimePeriods.FirstOrDefault(p => p.ID == param.PeriodName);
				}
				else
				{
					control.SelectedPeriod = control.TimePeriods.FirstOrDefault();
				}
			}
		}

		private static void Parameter_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			TimeSetPeriodControl control = (TimeSetPeriodControl)sender;

			FunctionParameter param = control.Parameter;
			// Notifications are raised before the null check, so the hour bindings also refresh,
			// to 0, when Parameter is cleared.
			control.Changed("PeriodStartHourIndex");
			control.Changed("PeriodStopHourIndex");
			if (param == null) return;

			// Whole day comes first, then twilight, and specific time is shown when neither flag
			// is set.
			if (param.PeriodWholeDay) control.WholeDayRadio.IsChecked = true;
			else if (param.PeriodTwilight) control.TwilightRadio.IsChecked = true;
			else control.SpecificTimeRadio.IsChecked = true;

			// A parameter with neither dawn nor dusk set is shown with Dawn selected.
			if (param.PeriodDawn) control.DawnRadio.IsChecked = true;
			else if (param.PeriodDusk) control.DuskRadio.IsChecked = true;
			else control.DawnRadio.IsChecked = true;

			if (control.TimePeriods != null)
			{
				if (!string.IsNullOrEmpty(param.PeriodName))
				{
					control.SelectedPeriod = control.TimePeriods.FirstOrDefault(p => p.ID == param.PeriodName);
				}
				else
				{
					control.SelectedPeriod = control.TimePeriods.FirstOrDefault();
				}
			}
		}

		/// <summary>
		/// Subscribers get args holding null and may put a new TimePeriod in args.Object. The
		/// control then selects that period, which writes its ID into PeriodName, but it does not
		/// add the period to TimePeriods.
		/// </summary>
		private void PeriodsComboBox_AddPeriodSelected(object sender, EventArgs e)
		{
			if (AddPeriodSelected != null)
			{
				Utilities.GenericEventArgs<TimePeriod> args = new Utilities.GenericEventArgs<TimePeriod>(null);
				AddPeriodSelected(this, args);

				if (args.Object != null)
				{
					SelectedPeriod = args.Object;
				}
			}
		}

		private void PeriodsComboBox_ManagePeriodsSelected(object sender, EventArgs e)
		{
			if (ManagePeriodsSelected != null) ManagePeriodsSelected(this, e);
		}

		/// <summary>
		/// These three handlers keep PeriodWholeDay and PeriodTwilight from both being true; both
		/// false means specific time.
		/// </summary>
		private void WholeDayRadio_Checked(object sender, RoutedEventArgs e)
		{
			FunctionParameter param = Parameter;
			if (param == null) return;

			param.PeriodWholeDay = true;
			param.PeriodTwilight = false;
		}

		private void SpecificTimeRadio_Checked(object sender, RoutedEventArgs e)
		{
			FunctionParameter param = Parameter;
			if (param == null) return;

			param.PeriodWholeDay = false;
			param.PeriodTwilight = false;
		}

		private void TwilightRadio_Checked(object sender, RoutedEventArgs e)
		{
			FunctionParameter param = Parameter;
			if (param == null) return;

			param.PeriodWholeDay = false;
			param.PeriodTwilight = true;
		}

		/// <summary>
		/// Dawn and dusk are likewise kept from both being true.
		/// </summary>
		private void DawnRadio_Checked(object sender, RoutedEventArgs e)
		{
			FunctionParameter param = Parameter;
			if (param == null) return;

			param.PeriodDusk = false;
			param.PeriodDawn = true;
		}

		private void DuskRadio_Checked(object sender, RoutedEventArgs e)
		{
			FunctionParameter param = Parameter;
			if (param == null) return;

			param.PeriodDawn = false;
			param.PeriodDusk = true;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the named property; nothing happens when there are no
		/// subscribers.
		/// </summary>
		private void Changed(string property)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
	}
}
