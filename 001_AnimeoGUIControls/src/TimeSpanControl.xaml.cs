/*
 * Keeps a time span in two synced forms: a text TimeString of the form "count;unit", with unit s,
 * m, h or d, and separate count and unit properties that the inner controls bind to. A change to
 * TimeString is parsed and pushed into Value, ValueType and ValueTypeInt. A change to the count or
 * the unit rebuilds the string, so either side can be bound from outside. Text that cannot be
 * parsed is replaced with "0;s". Max, compared in seconds, decides which larger units the unit
 * picker offers.
 */
using AnimeoGUIControls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for TimeSpanControl.xaml
    /// </summary>
    public partial class TimeSpanControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Text form, for example "90;m" for 90 minutes; its change callback parses it and raises
        /// PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty TimeStringProperty
          = DependencyProperty.Register("TimeString", typeof(string), typeof(TimeSpanControl),
            new UIPropertyMetadata(null, TimeString_PropertyChanged));
        
        public string TimeString
        {
	        get { return (string)(GetValue(TimeStringProperty)); }
	        set { SetValue(TimeStringProperty, value); }
        }
        
        /// <summary>
        /// Shares the Value callback, so a change to either the unit or the count rebuilds
        /// TimeString.
        /// </summary>
        public static readonly DependencyProperty ValueTypeProperty
          = DependencyProperty.Register("ValueType", typeof(TimeSpanType), typeof(TimeSpanControl),
            new UIPropertyMetadata(TimeSpanType.Seconds, Value_PropertyChanged));
        
        public TimeSpanType ValueType
        {
	        get { return (TimeSpanType)(GetValue(ValueTypeProperty)); }
	        set { SetValue(ValueTypeProperty, value); }
        }
        
        public static readonly DependencyProperty ValueProperty
          = DependencyProperty.Register("Value", typeof(int), typeof(TimeSpanControl),
            new UIPropertyMetadata(0, Value_PropertyChanged));
        
        public int Value
        {
	        get { return (int)(GetValue(ValueProperty)); }
	        set { SetValue(ValueProperty, value); }
        }
        
        /// <summary>
        /// Unit as a plain index, 0 for "s" through 3 for "d" as GetTypeIndexFromString assigns
        /// them; its callback rebuilds TimeString from this index rather than from ValueType.
        /// </summary>
        public static readonly DependencyProperty ValueTypeIntProperty
          = DependencyProperty.Register("ValueTypeInt", typeof(int), typeof(TimeSpanControl),
            new UIPropertyMetadata(0, ValueTypeInt_PropertyChanged));
        
        public int ValueTypeInt
        {
	        get { return (int)(GetValue(ValueTypeIntProperty)); }
	        set { SetValue(ValueTypeIntProperty, value); }
        }
        
        /// <summary>
        /// Compared against the SecondsPer constants; Min shares the same callback, but the
        /// callback reads only Max.
        /// </summary>
        public static readonly DependencyProperty MaxProperty
          = DependencyProperty.Register("Max", typeof(int?), typeof(TimeSpanControl),
            new UIPropertyMetadata(0, (sender, e) => ((TimeSpanControl)sender).MinMax_Changed()));
        
        public int? Max
        {
	        get { return (int?)(GetValue(MaxProperty)); }
	        set { SetValue(MaxProperty, value); }
        }
        
        public static readonly DependencyProperty MinProperty
          = DependencyProperty.Register("Min", typeof(int?), typeof(TimeSpanControl),
            new UIPropertyMetadata(0, (sender, e) => ((TimeSpanControl)sender).MinMax_Changed()));
        
        public int? Min
        {
	        get { return (int?)(GetValue(MinProperty)); }
	        set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Not a dependency property: it reads and writes the seconds option's visibility directly,
        /// so it cannot be a binding target and needs InitializeComponent to have run.
        /// </summary>
        public bool HideSeconds
        {
            get { return TypeCtrl_Seconds.Visibility == Visibility.Collapsed; }
            set { TypeCtrl_Seconds.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 60, 3600 and 86400 seconds, the thresholds MinMax_Changed uses.
        /// </summary>
        public const int SecondsPerMinute = 60;
        public const int SecondsPerHour = SecondsPerMinute * 60;
        public const int SecondsPerDay = SecondsPerHour * 24;

        public TimeSpanControl()
        {
	        InitializeComponent();
	        // Points the inner controls' bindings at this control's own properties instead of an
	        // inherited DataContext.
	        ValueCtrl.DataContext = this;
            TypeCtrl.DataContext = this;
        }

        ~TimeSpanControl()
        {
        }

        private static void TimeString_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanControl)sender).TimeString_Changed();
        }

        private void TimeString_Changed()
        {
            // Assigning the default re-enters this method, which parses "0;s"; this call then goes
            // on to parse the same string.
            if (TimeString == null)
            {
                TimeString = "0;s";
            }

            try
            {
                string[] parts = TimeString.Split(';');

                // Inputs such as "5" or "1;2;3" fail here and fall through to the reset.
                if (parts.Count() != 2)
                {
                    throw new Exception();
                }

                // A non-numeric or out-of-range count makes int.Parse throw, which also lands in
                // the reset.
                int value = int.Parse(parts[0]);
                int type_int = GetTypeIndexFromString(parts[1]);

                if (type_int < 0)
                {
                    throw new Exception();
                }

                TimeSpanType type = (TimeSpanType)type_int;

                // Each write is guarded, and the callbacks it fires write TimeString back only
                // when their rebuilt string differs, so the round trip stops once both sides
                // agree.
                if (value != Value)
                {
                    Value = value;
                }

                if (type != ValueType)
                {
                    ValueType = type;
                }

                if (type_int != ValueTypeInt)
                {
                    ValueTypeInt = type_int;
                }
            }
            catch
            {
                // The reset re-enters parsing with a valid string.
                TimeString = "0;s";
            }

            // Raised both after a successful parse and after a reset.
            Changed("TimeString");
        }

        private static void Value_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanControl)sender).Value_Changed();
        }

        private void Value_Changed()
        {
            string full_time = Value.ToString() + ";" + GetStringFromType(ValueType);

            if (full_time != TimeString)
            {
                TimeString = full_time;
            }
        }

        private static void ValueTypeInt_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanControl)sender).ValueTypeInt_Changed();
        }

        private void ValueTypeInt_Changed()
        {
            string full_time = Value.ToString() + ";" + GetStringFromType((TimeSpanType)ValueTypeInt);

            if (full_time != TimeString)
            {
                TimeString = full_time;
            }
        }

        private void MinMax_Changed()
        {
            if (Max != null)
            {
                // With Max 3600, days are hidden while hours and minutes stay visible; a null Max
                // leaves visibility unchanged.
                TypeCtrl_Days.Visibility    = (Max.Value >= SecondsPerDay)    ? Visibility.Visible : Visibility.Collapsed;
                TypeCtrl_Hours.Visibility   = (Max.Value >= SecondsPerHour)   ? Visibility.Visible : Visibility.Collapsed;
                TypeCtrl_Minutes.Visibility = (Max.Value >= SecondsPerMinute) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private int GetTypeIndexFromString(string type)
        {
            // Matching is case-insensitive, so "H" gives the same index as "h"; any other text
            // returns -1, which the parser rejects.
            switch (type.ToLower())
            {
                case "s":
                    return 0;
                case "m":
                    return 1;
                case "h":
                    return 2;
                case "d":
                    return 3;
                default:
                    return -1;
            }
        }

        private string GetStringFromType(TimeSpanType type)
        {
            switch (type)
            {
                case TimeSpanType.Seconds:
                    return "s";
                case TimeSpanType.Minutes:
                    return "m";
                case TimeSpanType.Hours:
                    return "h";
                case TimeSpanType.Days:
                    return "d";
                default:
                    // An empty unit yields a string such as "5;", which the parser rejects and
                    // resets to "0;s".
                    return "";
            }
        }

        private void Changed(string property)
        {
            // Without subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
