using System;
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A named period of the calendar that functions run in: every day, some weekdays, some months
    /// of the year (every day, the n-th weekday or a date of the month), or dates.
    /// </summary>
    public class TimePeriod : INotifyPropertyChanged
    {
        private string id;
        public string ID
        {
            get { return id; }
            set { id = value; Changed("ID"); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; Changed("Name"); }
        }

        private TimePeriodType type;
        public TimePeriodType Type
        {
            get { return type; }
            set { type = value; Changed("Type"); Changed("TypeString"); }
        }

        public string TypeString
        {
            get { return Type.ToString(); }
            set { Type = (TimePeriodType)Enum.Parse(typeof(TimePeriodType), value); }
        }

        private TimePeriodYearlyType yearlyType;
        public TimePeriodYearlyType YearlyType
        {
            get { return yearlyType; }
            set { yearlyType = value; Changed("YearlyType"); Changed("YearlyTypeString"); }
        }

        public string YearlyTypeString
        {
            get { return YearlyType.ToString(); }
            set { YearlyType = (TimePeriodYearlyType)Enum.Parse(typeof(TimePeriodYearlyType), value); }
        }

        private DayOfWeek dayOfWeek;
        /// <summary>
        /// The weekday of a yearly period on a specific weekday.
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            get { return dayOfWeek; }
            set { dayOfWeek = value; Changed("DayOfWeek"); Changed("DayOfWeekString"); }
        }

        public string DayOfWeekString
        {
            get { return DayOfWeek.ToString(); }
            set { DayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), value); }
        }

        private int dayOfWeekNum;
        /// <summary>
        /// Which occurrence of DayOfWeek in the month (1 is the first).
        /// </summary>
        public int DayOfWeekNum
        {
            get { return dayOfWeekNum; }
            set { dayOfWeekNum = value; Changed("DayOfWeekNum"); }
        }

        private int specificDate;
        /// <summary>
        /// The day of the month of a yearly period on a specific date.
        /// </summary>
        public int SpecificDate
        {
            get { return specificDate; }
            set { specificDate = value; Changed("SpecificDate"); }
        }

        private string months;
        /// <summary>
        /// The names of the selected months (TimePeriodMonths), e.g. "March;April".
        /// </summary>
        public string Months
        {
            get { return months; }
            set { months = value; Changed("Months"); }
        }

        private string weekdays;
        /// <summary>
        /// The names of the selected weekdays (DayOfWeek), e.g. "Monday;Tuesday".
        /// </summary>
        public string Weekdays
        {
            get { return weekdays; }
            set { weekdays = value; Changed("Weekdays"); }
        }

        public TimePeriod()
        {
        }

        /// <summary>
        /// The name is the ID too.
        /// </summary>
        public TimePeriod(string name)
        {
            this.id = name;
            this.name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
