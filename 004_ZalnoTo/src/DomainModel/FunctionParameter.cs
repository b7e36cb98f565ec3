/*
 * Keeps one configurable parameter as a packed, semicolon-separated `Value` string, plus typed
 * properties that are parsed out of that string according to `Type`. Assigning `Value` runs the
 * matching Load routine, which copies fields into properties such as `PeriodName`, `Angle` or
 * `Sensors`. Reading `Value` rebuilds the string from those properties, so edits made through them
 * show up in the serialized form. Validation goes through `IsValueValid`, which `HasValidValue`
 * and the `IDataErrorInfo` indexer call. Each setter raises `PropertyChanged` for itself and for
 * the derived names that depend on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Serialized as a `parameter` element: `ID`, group, value, min, max, type, lessthan,
    /// greaterthan and tolerance are attributes. Properties marked `XmlIgnore` are rebuilt from
    /// `Value` once `Type` is known.
    /// </summary>
    [XmlRoot("parameter")]
	public class FunctionParameter : INotifyPropertyChanged, IDataErrorInfo
	{
        private string id;
        private Function function;
        private string group;
        /// <summary>
        /// Raw string from the last assignment to `Value`. For structured types the `Value` getter
        /// returns a string rebuilt from the typed properties, not this field.
        /// </summary>
        private string value;
        /// <summary>
        /// Meaning depends on `Type`: string length for `Text`, numeric range for measured values,
        /// enabled-sensor count for sensor lists, and seconds for `TimeSpan`.
        /// </summary>
        private int min, max;
        private FunctionParameterType type;
        
        #region properties for period parameters
        private bool periodEnabled;
        private bool actionEnabled;
        /// <summary>
        /// Filtered view of the owning function's command timers. It is rebuilt each time
        /// `Function` is assigned.
        /// </summary>
        private BindableQueryCollection<FunctionCommandTimer> timers;
        /// <summary>
        /// One entry per "id|flag" pair of the value string. `FillSensors` refills this same
        /// instance, so bound views keep their reference.
        /// </summary>
        private ObservableCollection<SensorParameter> sensors;
        #endregion


        #region methods
        /// <summary>
        /// Checks a candidate string against the rules for the given type and returns false on the
        /// first failed rule. The structured types delegate to static parsers, which fill only
        /// throwaway locals, so this instance's state is not changed. The dependent-parameter check
        /// uses this instance's own current `Value` and its sibling parameters, not `val`.
        /// </summary>
        public bool IsValueValid(string val, int min, int max, FunctionParameterType type)
        {
            if (val == null)
                return false;

            switch (type)
            {
                case FunctionParameterType.Text:
                    // `min` and `max` bound the character count. Example: min 1, max 20 accepts
                    // "Kitchen" (7 characters) and rejects "".
                    if (val.Length < min || val.Length > max)
                        return false;
                break;

                // These types carry no user-editable content, so any non-null string is accepted.
                case FunctionParameterType.ReadonlyText:
                case FunctionParameterType.Timers:
                case FunctionParameterType.LocalTimers:
                case FunctionParameterType.Hidden:
                break;

                case FunctionParameterType.Angle:
                case FunctionParameterType.Direction:
                case FunctionParameterType.WindSpeed:                    
                case FunctionParameterType.LightLevel:
                case FunctionParameterType.Temperature:
                // The LessThan/GreaterThan relation with a sibling parameter is checked first. A
                // failure there rejects the value even if it is inside min/max.
                string ErrorMsg;
                if (!CheckDependentParameters(out ErrorMsg))
                    return false;

                double dVal;
                if (!double.TryParse(val, out dVal))
                    return false;
                // `min` and `max` are compared as doubles, so 12.5 passes for min 0, max 50.
                if (dVal < min || dVal > max)
                    return false;

                break;

                // Span limits are fixed at 0–360 degrees, and `Min`/`Max` are ignored here.
                case FunctionParameterType.DirectionSpan:
                if (!double.TryParse(val, out dVal))
                    return false;
                if (dVal < 0 || dVal > 360)
                    return false;
                break;

                case FunctionParameterType.Position:
                return ValidatePosition(val);

                case FunctionParameterType.SuntrackPosition:
                return ValidateSuntrackPosition(val);

                case FunctionParameterType.WindSpeedSensors:
                case FunctionParameterType.WindDirectionSensors:
                case FunctionParameterType.RainSensors:
                case FunctionParameterType.SwitchSensors:
                case FunctionParameterType.SunSensors:
                case FunctionParameterType.TemperatureSensors:
                case FunctionParameterType.Sensors:
                // Passing a null list makes `FillSensors` create a new one, so the parsed sensors
                // stay local and `Sensors` is not touched.
                ObservableCollection<SensorParameter> sensor_list = null;
                FillSensors(val, ref sensor_list);
                int count = sensor_list.Where((t) => t.Enabled).Count();                    
                // A negative bound turns that side off. Example: min 1, max -1 means at least one
                // sensor must be enabled, with no upper limit.
                if (count < min && min >= 0) return false;
                if (count > max && max >= 0) return false;
                break;

                case FunctionParameterType.TimeSpan:
                int seconds;
                // "5;m" becomes 300 seconds and is then compared with min/max in seconds. A
                // non-numeric count makes `int.Parse` throw `FormatException`, which is reported
                // as invalid.
                try { seconds = GetSecondsFromTimeSpanString(val); }
                catch (FormatException) { return false; }
                if (seconds < min || seconds > max)
                    return false;
                break;

                case FunctionParameterType.TimePeriod:
                return ValidateTimePeriod(val);

                // Any type that has no case above counts as invalid.
                default:
                return false;
            }

            return true;
        }

        /// <summary>
        /// `LessThan` and `GreaterThan` hold the IDs of sibling parameters in the same function.
        /// Only the first relation that resolves to a numeric sibling is evaluated, and its result
        /// is returned at once. Example: own value 10 with `LessThan` sibling at 20 returns true.
        /// If the own value, the sibling ID or the sibling's value does not resolve to a number,
        /// the method returns true with a null message.
        /// </summary>
        private bool CheckDependentParameters(out string ErrorMsg)
        {
            double myVal;

            if (double.TryParse(this.Value, out myVal))
            {
                double depVal;

                if (!string.IsNullOrEmpty(this.LessThan))
                {
                    FunctionParameter depParam = this.Function.GetParameter(this.LessThan);
                    if (depParam != null)
                    {
                        if (double.TryParse(depParam.Value, out depVal))
                        {
                            // The message is prepared before the comparison, so it is also set
                            // when the check passes. Callers read it only after a false result.
                            ErrorMsg = string.Format(Properties.Resources.strParameterLessThan, this.DisplayName, depParam.DisplayName);
                            return myVal < depVal;
                        }    
                    }
                }
                if (!string.IsNullOrEmpty(this.GreaterThan))
                {                    
                    FunctionParameter depParam = this.Function.GetParameter(this.GreaterThan);
                    if (depParam != null)
                    {
                        if (double.TryParse(depParam.Value, out depVal))
                        {
                            ErrorMsg = string.Format(Properties.Resources.strParameterHigherThan, this.DisplayName, depParam.DisplayName);
                            return myVal > depVal;
                        }
                    }
                }
            }
            // Nothing comparable was found, so the dependency is treated as satisfied.
            ErrorMsg = null;

            return true;
        }

        /// <summary>
        /// Parses "id|flag;id|flag" pairs. Example: "S1|1;S2|0" gives S1 enabled and S2 disabled.
        /// </summary>
        private static void FillSensors(string val, ref ObservableCollection<SensorParameter> sensor_list)
        {            
            // An existing list is cleared and refilled instead of replaced, so anything bound to
            // that collection sees the new entries.
            if (sensor_list == null)
                sensor_list = new ObservableCollection<SensorParameter>();
            else
                sensor_list.Clear();
                        
            foreach (string s in val.Split(';'))
            {
                string[] supparts = s.Split('|');
                // Pieces without exactly one '|' are skipped, including the empty piece from an
                // empty string. Only "1" means enabled, and any other flag text means disabled.
                if (supparts.Count() == 2)
                {
                    SensorParameter s1 = new SensorParameter { ID = supparts[0], Enabled = supparts[1] == "1" ? true : false };
                    sensor_list.Add(s1);
                }
            }
        }
        #endregion
		//------------------------------------------------------------
		// Properties
		//------------------------------------------------------------
		#region fields andn properties
		[XmlAttribute("id")]
		public string ID
		{
			get { return id; }
			set
			{
				id = value;
				Changed("ID");				
			}
		}

		public string DisplayName
		{
			// Looks up a localized label keyed by the parameter ID. It returns null if the
			// resources have no such key.
			get { return Properties.Resources.ResourceManager.GetString(ID); }
		}

		[XmlIgnore]
		public Function Function
		{
			get { return function; }
			// Filters the function's command timers by this parameter's ID. The lambda captures
			// the ID at assignment time, so `ID` must be set before `Function` for the filter to
			// match.
			set {
                function = value;
                if (function != null)
                {
                    string id = this.ID;

                    timers = new BindableQueryCollection<FunctionCommandTimer>(function.CommandTimers, (ct) => ct.TimerID == id );
                }
                else
                    timers = null;

				Changed("Function");
                Changed("Timers");
			}
		}

		[XmlAttribute("group")]
		public string Group
		{
			get { return group; }
			set {
				group = value;
				Changed("Group");
			}
		}

		/// <summary>
		/// Single serialized form of the parameter. The getter encodes the typed properties and the
		/// setter decodes into them, so the two must use the same field layout.
		/// </summary>
		[XmlAttribute("value")]
		public string Value
		{
			get
			{
                #region value getter
                // Encodings by type: sensor lists "id|1;id|0"; Position
                // "generic;name;angle;position", e.g. "1;Half;45;50"; SuntrackPosition adds
                // suntrack generic, name, six limits, use flag, window height and sun depth;
                // TimePeriod "name;H:M;H:M;flag", where flag is 1 for whole day, 0 for fixed
                // times, or 2 followed by dawn(1)/dusk(2) and two offsets. Offsets have ';'
                // swapped for ':' so they stay within one field. Minutes are not zero-padded, e.g.
                // "Night;22:0;6:30;0". Timers use "name;periodEnabled;actionEnabled".
                if (this.IsSensorList)
                    return GetSensorsValueString();
                else if (Type == FunctionParameterType.Position)
                    return (IsPositionGeneric ? "1" : "0") + ";" + PositionName + ";" + Angle + ";" + Position;
                else if (Type == FunctionParameterType.SuntrackPosition)
                    return (IsPositionGeneric ? "1" : "0") + ";" + PositionName + ";" + Angle + ";" + Position + ";" + 
                    (IsSuntrackGeneric ? "1" : "0") + ";" + SuntrackName + ";" +
                    MaximumAngle + ";" + MaximumPosition + ";" + UnsupportedPosition + ";" + UnsupportedAngle + ";" + MinimumPositionMove + ";" + MinimumAngleMove + ";" +
                    (UseSuntrack ? "1" : "0") + ";" + WindowHeight + ";" + SunEnterDepth;
                else if (Type == FunctionParameterType.TimePeriod)
                    return PeriodName + ";" +
                        PeriodStartHour + ":" + PeriodStartMinute + ";" +
                        PeriodStopHour + ":" + PeriodStopMinute + ";" +                        
                        (PeriodWholeDay ? "1" : (PeriodTwilight ? "2;" + (PeriodDawn ? "1" : "2") + ";" + PeriodTwilightOnOffsetStr.Replace(';', ':') + ";" + PeriodTwilightOffOffsetStr.Replace(';', ':') : "0"));
                else if (Type == FunctionParameterType.Timers || Type == FunctionParameterType.LocalTimers)
                    return PeriodName + ";" + (PeriodEnabled ? "1" : "0") + ";" + (ActionEnabled ? "1" : "0");
                else if (Type == FunctionParameterType.Direction)
                {
                    // A direction stored as a compass name, e.g. "East", is returned as degrees
                    // ("90"), so consumers always get a number.
                    double val;
                    if (!double.TryParse(value, out val))
                        return DirectionNameToValue(value).ToString(); 
                }
				return value;
                #endregion
			}
			// The raw string is stored first, and the Load routines then read it or their
			// parameter. A parse failure leaves the typed properties at their previous values,
			// while the raw field still holds the new string.
			set {				
				this.value = value;
                if (IsSensorList)
                    LoadSensors();
                else if (Type == FunctionParameterType.TimePeriod)
                    LoadTimePeriod(value);
                else if (Type == FunctionParameterType.Position)
                    LoadPosition(value);
                else if (Type == FunctionParameterType.SuntrackPosition)
                    LoadSuntrackPosition(value);
                else if (Type == FunctionParameterType.Timers || Type == FunctionParameterType.LocalTimers)
                    LoadTimerProperties();
                else if (Type == FunctionParameterType.Direction)
                    Changed("DirectionName");

				Changed("Value");
                Changed("HasValidValue");
			}
		}

        [XmlIgnore]
        public string DirectionName
        {
            // Converts the stored degree value to a compass name. A null or empty value counts as
            // 0, which is "North". Values above 360 are reduced by whole turns, so 380 becomes 20.
            get
            {
                string val = value;
                double dval = 0;

                if (string.IsNullOrEmpty(val)) val = "0";

                if (double.TryParse(val, out dval))
                {

                    while (dval > 360) dval -= 360;

                    // North wraps across 0, so it is tested as two ranges (at least 349, or below
                    // 11). Example: 200 falls in 192–213 and gives "South South-west".
                    if (dval >= 349 || dval < 11)
                        return "North";
                    else if (dval >= 12 && dval < 33)
                        return "North North-east";
                    else if (dval >= 34 && dval < 56)
                        return "North-east";
                    else if (dval >= 57 && dval < 78)
                        return "East North-east";
                    else if (dval >= 79 && dval < 101)
                        return "East";
                    else if (dval >= 102 && dval < 123)
                        return "East South-east";
                    else if (dval >= 124 && dval < 146)
                        return "South-east";
                    else if (dval >= 147 && dval < 168)
                        return "South South-east";
                    else if (dval >= 168 && dval < 191)
                        return "South";
                    else if (dval >= 192 && dval < 213)
                        return "South South-west";
                    else if (dval >= 214 && dval < 236)
                        return "South-west";
                    else if (dval >= 237 && dval < 258)
                        return "West South-west";
                    else if (dval >= 259 && dval < 281)
                        return "West";
                    else if (dval >= 282 && dval < 303)
                        return "West North-west";
                    else if (dval >= 304 && dval < 326)
                        return "North-west";
                    else
                        return "North North-west";
                }
                // A non-numeric stored value, such as a name already written in, is returned
                // unchanged.
                return value;
            }
            // Goes through `Value`, which also raises the `DirectionName` notification for
            // `Direction` parameters.
            set
            {
                Value = (DirectionNameToValue(value)).ToString();
            }
        }

        [XmlAttribute("min")]
		public int Min
		{
			get { return min; }
			set {
				min = value;
				Changed("Min");
			}
		}

		[XmlAttribute("max")]
		public int Max
		{
			get { return max; }
			set {
				max = value;
				Changed("Max");
			}
		}

		[XmlAttribute("type")]
        public string TypeString
		{
            get { return this.Type.ToString(); }
            set 
            {
                // `Enum.Parse` is case-sensitive and throws for names that are not members of
                // `FunctionParameterType`.
                this.Type = (FunctionParameterType)Enum.Parse(typeof(FunctionParameterType), value);
                Changed("TypeString");
            }
		}

        [XmlIgnore]
        public FunctionParameterType Type
        {
            get { return type; }
            // Re-assigning the stored raw value runs the setter's parsing again under the new
            // type. This is why a value assigned before the type still fills the typed properties.
            set {
                type = value;
                Value = this.value;
                Changed("Type");
            }
        }

        [XmlIgnore]
        public bool HasValidValue
        {
            // Validates the rebuilt `Value`, not the raw field, so edits made through typed
            // properties are checked too.
            get
            {
                return IsValueValid(Value, Min, Max, Type);                
            }
        }

        /// <summary>
        /// ID of a sibling parameter whose numeric value this one must stay below; `GreaterThan` is
        /// the same with the opposite relation. Both are read by `CheckDependentParameters`.
        /// </summary>
        [XmlAttribute("lessthan")]
        public string LessThan { get; set; }

        [XmlAttribute("greaterthan")]
        public string GreaterThan { get; set; }

        #region period parameter properties
        public bool PeriodEnabled
        {
            get { return periodEnabled; }
            set { 
                periodEnabled = value;
                Changed("PeriodEnabled");
            }
        }

        public bool ActionEnabled
        {
            get { return actionEnabled; }
            set
            {
                actionEnabled = value;
                Changed("ActionEnabled");
            }
        }

        /// <summary>
        /// Null until `Function` has been assigned a non-null function.
        /// </summary>
        public IEnumerable<FunctionCommandTimer> Timers
        {
            get { return timers; }
        }
        #endregion

        #region sensor list
        [XmlIgnore]
        public ObservableCollection<SensorParameter> Sensors
        {
            get { return sensors; }
            set
            {
                sensors = value;
                Changed("Sensors");
            }
        }

        [XmlIgnore]
        public bool IsSensorList
        {
            get
            {
                // Any type that `SensorListType` maps to something other than `None` is handled as
                // a sensor list.
                return (SensorListType != SensorType.None);
            }
        }

        [XmlIgnore]
        public SensorType SensorListType
        {
            get
            {
                switch (Type)
                {
                    case FunctionParameterType.WindSpeedSensors: return SensorType.WindSpeed;
                    case FunctionParameterType.WindDirectionSensors: return SensorType.WindDir;
                    case FunctionParameterType.SunSensors: return SensorType.Sun;
                    case FunctionParameterType.TemperatureSensors: return SensorType.Temp;
                    case FunctionParameterType.SwitchSensors: return SensorType.Switch;
                    case FunctionParameterType.RainSensors: return SensorType.Rain;
                    case FunctionParameterType.Sensors: return SensorType.Any;
                    default: return SensorType.None;
                }
            }
        }
        #endregion

        #region time period properties
        /// <summary>
        /// Backing state for `TimePeriod` parameters, filled by `LoadTimePeriod` and
        /// `LoadTwilight`. `periodName` is also used by `Timers` parameters.
        /// </summary>
        string periodName;
        bool periodWholeDay;
        bool periodTwilight;
        int periodStartHour;
        int periodStartMinute;
        int periodStopHour;
        int periodStopMinute;
        /// <summary>
        /// Dawn is the default twilight event, and `GetValue` uses it to choose the "DAWN" or
        /// "DUSK" prefix.
        /// </summary>
        bool periodDawn = true;
        bool periodDusk;
        /// <summary>
        /// Offsets are kept in the "count;unit" form that `GetSecondsFromTimeSpanString` reads;
        /// "0;m" is zero minutes.
        /// </summary>
        string periodTwilightOnOffsetStr = "0;m";
        string periodTwilightOffOffsetStr = "0;m";

        [XmlIgnore]
        public string PeriodName
        {
            get { return periodName; }
            set
            {
                periodName = value;
                Changed("PeriodName");
                Changed("Period");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public TimePeriod Period
        {
            get
            {
                // Resolves the period by name in the building's period list and falls back to the
                // entry with ID "Everyday". It needs `Function` and its `BuCo` to be set, because
                // both are dereferenced.
                TimePeriod myPeriod = Function.BuCo.TimePeriods.FirstOrDefault((tp) => tp.ID == this.PeriodName);
                if (myPeriod == null)
                    return Function.BuCo.TimePeriods.FirstOrDefault((tp) => tp.ID == "Everyday");
                return myPeriod;
            }
            set
            {
                // A null assignment is ignored, so the current name stays.
                if (value != null)
                    this.PeriodName = value.ID;
            }
        }

        [XmlIgnore]
        public bool PeriodWholeDay
        {
            get { return periodWholeDay; }
            set 
            { 
                periodWholeDay = value;
                Changed("PeriodWholeDay");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public bool PeriodTwilight
        {
            get { return periodTwilight; }
            set
            {
                if (value != periodTwilight)
                {
                    periodTwilight = value;
                    Changed("PeriodTwilight");
                    Changed("Value");
                    Changed("HasValidValue");
                }
            }
        }

        [XmlIgnore]
        public int PeriodStartHour
        {
            get { return periodStartHour; }
            set
            {
                // An hour of 24 or more is stored as 23:59. Example: 24 becomes 23 with the minute
                // forced to 59. Lower values, including negatives, are stored as given.
                if (value < 24)
                    periodStartHour = value;
                else
                {
                    periodStartHour = 23;
                    PeriodStartMinute = 59;
                }
                Changed("PeriodStartHour");
                Changed("PeriodStart");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int PeriodStartMinute
        {
            get { return periodStartMinute; }
            set
            {
                periodStartMinute = value;
                Changed("PeriodStartMinute");
                Changed("PeriodStart");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int PeriodStopHour
        {
            get { return periodStopHour; }
            set
            {
                if (value < 24)
                    periodStopHour = value;
                else
                {
                    periodStopHour = 23;
                    PeriodStopMinute = 59;
                }
                Changed("PeriodStopHour");
                Changed("PeriodStop");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int PeriodStopMinute
        {
            get { return periodStopMinute; }
            set
            {
                periodStopMinute = value;
                Changed("PeriodStopMinute");
                Changed("PeriodStop");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public DateTime PeriodStart
        {
            // Only the time of day matters, so year 1 is used. An hour or minute outside the clock
            // range, e.g. minute 60, makes the `DateTime` constructor throw.
            get { return new DateTime(1, 1, 1, periodStartHour, periodStartMinute, 0); }
        }

        [XmlIgnore]
        public DateTime PeriodStop
        {
            get { return new DateTime(1, 1, 1, periodStopHour, periodStopMinute, 0); }
        }

        [XmlIgnore]
        public bool PeriodDawn
        {
            get { return periodDawn; }
            set
            {
                if (periodDawn != value)
                {
                    periodDawn = value;
                    Changed("PeriodDawn");
                }
            }
        }

        [XmlIgnore]
        public bool PeriodDusk
        {
            get { return periodDusk; }
            set
            {
                if (periodDusk != value)
                {
                    periodDusk = value;
                    Changed("PeriodDusk");
                }
            }
        }

        [XmlIgnore]
        public int PeriodTwilightOnOffset
        {
            // Converts the offset string to whole minutes by integer division. "15;m" gives 900
            // seconds and 15 minutes, and "-90;s" gives -1.
            get { return GetSecondsFromTimeSpanString(this.PeriodTwilightOnOffsetStr)/60; }
        }

        [XmlIgnore]
        public string PeriodTwilightOnOffsetStr
        {
            get { return this.periodTwilightOnOffsetStr; }
            set
            {
                this.periodTwilightOnOffsetStr = value;
                Changed("PeriodTwilightOnOffsetStr");
                Changed("PeriodTwilightOnOffset");
                Changed("Value");
            }
        }

        [XmlIgnore]
        public int PeriodTwilightOffOffset
        {
            get { return GetSecondsFromTimeSpanString(this.PeriodTwilightOffOffsetStr) / 60; }
        }

        [XmlIgnore]
        public string PeriodTwilightOffOffsetStr
        {
            get { return this.periodTwilightOffOffsetStr; }
            set
            {
                this.periodTwilightOffOffsetStr = value;
                Changed("PeriodTwilightOffOffsetStr");
                Changed("PeriodTwilightOffOffset");
                Changed("Value");
            }
        }
        #endregion

        #region position properties
        /// <summary>
        /// Backing state for `Position` and `SuntrackPosition` parameters. When a generic entry is
        /// selected, the getters may return that entry's values instead of these fields.
        /// </summary>
        string positionName;
        string suntrackName;
        int position, angle;
        int maximumPosition;
        int maximumAngle;
        int unsupportedPosition;
        int unsupportedAngle;
        int minimumPositionMove;
        int minimumAngleMove;
        int windowHeight;
        int sunEnterDepth;

        [XmlIgnore]
        public string PositionName
        {
            get { return positionName; }
            set
            {
                positionName = value;
                Changed("PositionName");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public string SuntrackName
        {
            get { return suntrackName; }
            set
            {
                suntrackName = value;
                Changed("SuntrackName");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int Position
        {
            get 
            {
                // With a generic position that resolves by name, the shared entry's number is
                // returned. If the name does not resolve, the local field is used instead.
                if (IsPositionGeneric)
                {
                    GenericPosition p = GenericPosition;
                    if (p != null)
                        return p.Position;
                }
                return position;
            }
            set
            {
                position = value;
                Changed("Position");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int Angle
        {
            get
            {
                if (IsPositionGeneric)
                {
                    GenericPosition p = GenericPosition;
                    if (p != null)
                        return p.Angle;
                }
                return angle;
            }
            set
            {
                // The setter always writes the local field. While a generic position resolves, the
                // getter keeps returning the shared value.
                angle = value;
                Changed("Angle");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int MaximumPosition
        {
            get
            {
                // The six suntrack limits use the same rule as `Position`, based on
                // `IsSuntrackGeneric` and `GenericSuntrackPosition`. `WindowHeight` and
                // `SunEnterDepth` are always local.
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.MaximumPosition;
                }
                return maximumPosition;
            }
            set
            {
                maximumPosition = value;
                Changed("MaximumPosition");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int MaximumAngle
        {
            get
            {
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.MaximumAngle;
                }
                return maximumAngle;
            }
            set
            {
                maximumAngle = value;
                Changed("MaximumAngle");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int UnsupportedPosition
        {
            get
            {
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.UnsupportedPosition;
                }
                return unsupportedPosition;
            }
            set
            {
                unsupportedPosition = value;
                Changed("UnsupportedPosition");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int UnsupportedAngle
        {
            get
            {
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.UnsupportedAngle;
                }
                return unsupportedAngle;
            }
            set
            {
                unsupportedAngle = value;
                Changed("UnsupportedAngle");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int MinimumPositionMove
        {
            get
            {
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.MinimumPositionMove;
                }
                return minimumPositionMove;
            }
            set
            {
                minimumPositionMove = value;
                Changed("MinimumPositionMove");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int MinimumAngleMove
        {
            get
            {
                if (IsSuntrackGeneric)
                {
                    SuntrackPosition p = GenericSuntrackPosition;
                    if (p != null)
                        return p.MinimumAngleMove;
                }
                return minimumAngleMove;
            }
            set
            {
                minimumAngleMove = value;
                Changed("MinimumAngleMove");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int WindowHeight
        {
            get { return windowHeight; }
            set
            {
                windowHeight = value;
                Changed("WindowHeight");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public int SunEnterDepth
        {
            get { return sunEnterDepth; }
            set
            {
                sunEnterDepth = value;
                Changed("SunEnterDepth");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        bool isPositionGeneric;

        [XmlIgnore]
        public bool IsPositionGeneric
        {
            get { return isPositionGeneric; }
            set
            {
                // Switching mode changes which source `Position` and `Angle` read, so their
                // notifications are raised too.
                isPositionGeneric = value;
                Changed("IsPositionGeneric");
                Changed("Position");
                Changed("Angle");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public GenericPosition GenericPosition
        {
            get 
            {
                // Returns null when there is no owning function or building to search.
                if (this.Function == null || this.Function.BuCo == null)
                    return null;
                return this.Function.BuCo.Positions.FirstOrDefault((p) => p.ID == PositionName);
            }
        }

        bool isSuntrackGeneric;

        [XmlIgnore]
        public bool IsSuntrackGeneric
        {
            get { return isSuntrackGeneric; }
            set
            {
                // Notifies every limit whose getter changes source with this flag.
                isSuntrackGeneric = value;
                Changed("IsSuntrackGeneric");
                Changed("MaximumPosition");
                Changed("MaximumAngle"); 
                Changed("UnsupportedPosition");
                Changed("UnsupportedAngle");
                Changed("MinimumPositionMove");
                Changed("MinimumAngleMove");
                Changed("Value");
                Changed("HasValidValue");
            }
        }

        [XmlIgnore]
        public SuntrackPosition GenericSuntrackPosition
        {
            get
            {
                if (this.Function == null || this.Function.BuCo == null)
                    return null;
                // Looks up the suntrack entry by `SuntrackName` and returns null without a
                // function or building.
                return this.Function.BuCo.SuntrackPositions.FirstOrDefault((p) => p.ID == SuntrackName);
            }
        }

        bool useSuntrack;

        [XmlIgnore]
        public bool UseSuntrack
        {
            get { return useSuntrack; }
            set 
            {
                useSuntrack = value;
                Changed("UseSuntrack");
                Changed("Value");
                Changed("HasValidValue");
            }
        }
        #endregion

        #region direction properties

        public double Direction
        {
            get
            {
                // Parses the raw field directly. It throws for null or non-numeric text, which
                // `GetValue` catches.
                return double.Parse(value);
            }
        }

        [XmlIgnore]
        public double CDirection
        {
            get
            {
                // Complement of the direction in degrees. Example: 90 gives 270.
                return 360.0 - Direction;
            }
        }
        #endregion

        #region direction span properties
        double tolerance;
        [XmlAttribute("tolerance")]
        public double Tolerance 
        {
            get { return tolerance; }
            set
            {
                tolerance = value;
                Changed("Tolerance");
                Changed("CTolerance");
            }
        }

        [XmlIgnore]
        public double CTolerance
        {
            get
            {
                // Example: a tolerance of 30 gives 150.
                return 180 - Tolerance;
            }
        }
        #endregion
        #endregion               

        #region methods
        /// <summary>
        /// Returns one named component of the parameter as text, or null when the name does not
        /// apply to this type. Example: a `TimeSpan` of "2;m" with name "Seconds" returns "120".
        /// </summary>
        public string GetValue(string valueName)
        {
            try
            {
                if (valueName == "nonexistingvalue")
                    return null;

                // An empty name selects the whole encoded `Value`.
                if (valueName == "")
                    return Value;

                // `Hidden` parameters appear in every group, so they answer all component names.
                if (Type == FunctionParameterType.Position || Type == FunctionParameterType.Hidden)
                {
                    if (valueName == "Position")
                        return Position.ToString();
                    if (valueName == "Angle")
                        return Angle.ToString();
                }

                if (Type == FunctionParameterType.SuntrackPosition || Type == FunctionParameterType.Hidden)
                {
                    if (valueName == "Position")
                        return Position.ToString();
                    if (valueName == "Angle")
                        return Angle.ToString();
                    if (valueName == "Suntrack")
                        return UseSuntrack.ToString();
                }

                if (Type == FunctionParameterType.TimeSpan || Type == FunctionParameterType.Hidden)
                {
                    if (valueName == "Seconds")
                        return GetSecondsFromTimeSpanString(Value).ToString();
                }

                if (Type == FunctionParameterType.TimePeriod || Type == FunctionParameterType.Hidden)
                {
                    if (valueName == "Period")
                        return PeriodName;

                    if (valueName == "Start")
                    {
                        if (PeriodWholeDay)
                            return "00:00";
                        // Twilight starts are written as event plus signed minutes. Example: dawn
                        // with an on-offset of -15 gives "DAWNminus15".
                        if (PeriodTwilight)
                            return string.Format("{0}{1}{2:#######}", PeriodDawn ? "DAWN" : "DUSK", PeriodTwilightOnOffset < 0 ? "minus" : "plus", Math.Abs(PeriodTwilightOnOffset));
                        // Fixed times are zero-padded to "HH:MM", e.g. 7 and 5 give "07:05".
                        return PeriodStartHour.ToString().PadLeft(2, '0') + ":" + PeriodStartMinute.ToString().PadLeft(2, '0');
                    }

                    if (valueName == "Stop")
                    {
                        if (PeriodWholeDay)
                            return "23:59";
                        if (PeriodTwilight)
                            return string.Format("{0}{1}{2:#######}", PeriodDawn ? "DAWN" : "DUSK", PeriodTwilightOffOffset < 0 ? "minus" : "plus", Math.Abs(PeriodTwilightOffOffset));
                        return PeriodStopHour.ToString().PadLeft(2, '0') + ":" + PeriodStopMinute.ToString().PadLeft(2, '0');
                    }
                }

                if (Type == FunctionParameterType.Timers || Type == FunctionParameterType.LocalTimers || Type == FunctionParameterType.Hidden)
                {
                    if (valueName == "Period")
                        return PeriodName;
                }

                if (Type == FunctionParameterType.DirectionSpan)
                {
                    // Span component names are matched without regard to case, unlike the other
                    // branches.
                    if (valueName.Equals("Direction", StringComparison.InvariantCultureIgnoreCase))
                        return Direction.ToString();
                    if (valueName.Equals("Tolerance", StringComparison.InvariantCultureIgnoreCase))
                        return Tolerance.ToString();
                    if (valueName.Equals("CTolerance", StringComparison.InvariantCultureIgnoreCase))
                        return CTolerance.ToString();
                    if (valueName.Equals("CDirection", StringComparison.InvariantCultureIgnoreCase))
                        return CDirection.ToString();
                }
            }
            catch { }

            // Reached for unknown names and for any exception swallowed above, such as a
            // non-numeric direction.
            return null;
        }

        /// <summary>
        /// Returns the IDs of all listed sensors, enabled or not. Parameters that are not sensor
        /// lists return an empty sequence.
        /// </summary>
        public IEnumerable<string> GetAssociatedSensorIDs()
        {
            if (IsSensorList)
                return Sensors.Select((s) => s.ID);
            return new string[0];
        }

        /// <summary>
        /// Lets callers force bound views to ask for the validation result again when something
        /// outside this object, such as a LessThan/GreaterThan sibling, has changed.
        /// </summary>
        public void RecheckValueValid()
        {
            Changed("HasValidValue");
        }

        /// <summary>
        /// Parses "count;unit" into seconds, where unit is s, m, h or d in any case. Example: "2;h"
        /// gives 7200. A bare count or an unknown unit is taken as seconds. A non-numeric count
        /// throws `FormatException`.
        /// </summary>
        private static int GetSecondsFromTimeSpanString(string timespan)
        {
            string[] parts = timespan.Split(';');

            if (parts.Length <= 0)
                return 0;

            int seconds = int.Parse(parts[0]);

            if (parts.Length == 1)
                return seconds;


            switch (parts[1].ToLower())
            {
                case "s": return seconds;
                case "m": return seconds * 60;
                case "h": return seconds * 60 * 60;
                case "d": return seconds * 60 * 60 * 24;

                default: return seconds;
            }
        }

        /// <summary>
        /// Seeds locals with the current values, so a failed parse changes nothing. On success it
        /// applies them through the setters, which raise notifications, and then reads the twilight
        /// fields.
        /// </summary>
        private bool LoadTimePeriod(string val)
        {
            string pname = PeriodName;
            int start_h = PeriodStartHour, start_m = PeriodStartMinute;
            int stop_h = PeriodStopHour, stop_m = PeriodStopMinute;
            bool wholeD = PeriodWholeDay;

            if (LoadTimePeriod(val, ref pname, ref start_h, ref start_m, ref stop_h, ref stop_m, ref wholeD))
            {
                PeriodName = pname;
                PeriodStartHour = start_h;
                PeriodStartMinute = start_m;

                PeriodStopHour = stop_h;
                PeriodStopMinute = stop_m;
                PeriodWholeDay = wholeD;
                // Runs only after a successful parse, so field 3 is known to exist.
                LoadTwilight(val);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Parses into throwaway locals only, so validation does not touch the instance.
        /// </summary>
        private static bool ValidateTimePeriod(string val)
        {
            string pname = null;
            int start_h = 0, start_m = 0;
            int stop_h = 0, stop_m = 0;
            bool wholeD = false;

            if (LoadTimePeriod(val, ref pname, ref start_h, ref start_m, ref stop_h, ref stop_m, ref wholeD))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Needs at least four fields: name, start "H:M", stop "H:M" and mode. A time without ':'
        /// or with non-numeric parts throws inside the try and gives false. Hours and minutes are
        /// not range-checked here.
        /// </summary>
        private static bool LoadTimePeriod(string val, ref string periodName, ref int periodStartHour, ref int periodStartMinute, ref int periodStopHour, ref int periodStopMinute, ref bool periodWholeDay)
        {
            try
            {
                string[] split = val.Split(';');
                string[] start, stop;

                if (split.Length < 4) return false;

                periodName = split[0];
                // Reset before parsing, so a failure partway through leaves whole-day off in the
                // ref variables.
                periodWholeDay = false;

                start = split[1].Split(':');
                stop = split[2].Split(':');

                periodStartHour = int.Parse(start[0]);
                periodStartMinute = int.Parse(start[1]);

                periodStopHour = int.Parse(stop[0]);
                periodStopMinute = int.Parse(stop[1]);

                // Only mode "1" means whole day. Modes "0" and "2" both keep the explicit start
                // and stop times.
                periodWholeDay = split[3] == "1";

                return true;
            }
            catch { }            

            return false;
        }

        /// <summary>
        /// Mode "2" switches twilight on. The event and offsets are read only when a seventh field
        /// is present, as in "Eve;0:0;0:0;2;2;-15:m;30:m".
        /// </summary>
        private void LoadTwilight(string val)
        {
            string[] split = val.Split(';');

            this.PeriodTwilight = split[3] == "2";

            if (split.Length > 6)
            {
                // The OR test makes event 0 count as both dawn and dusk. Event 1 gives dawn only,
                // and event 2 gives dusk only.
                this.PeriodDawn = (int.Parse(split[4]) | 1) == 1;
                this.PeriodDusk = (int.Parse(split[4]) | 2) == 2;
                // Offsets are stored as "count:unit" inside the packed value and turned back into
                // "count;unit".
                this.PeriodTwilightOnOffsetStr = split[5].Replace(':', ';');
                this.PeriodTwilightOffOffsetStr = split[6].Replace(':', ';');
            }            
        }

        /// <summary>
        /// Makes sure a collection exists, then refills it in place from the raw value.
        /// </summary>
        private void LoadSensors()
        {
            if (Sensors == null)
                Sensors = new ObservableCollection<SensorParameter>();
            // A null value is parsed as an empty string, which produces an empty list.
            FillSensors(value ?? "", ref sensors);            
            Changed("Sensors");
        }

        /// <summary>
        /// Parses into locals only, without touching the instance.
        /// </summary>
        private static bool ValidatePosition(string val)
        {
            bool posGeneric = false;
            string posName = null;
            int angle = 0, pos = 0;

            if (LoadPosition(val, ref posGeneric, ref posName, ref angle, ref pos))
                return true;
            else return false;
        }

        /// <summary>
        /// Seeds with the current values and applies them only on success. The generic flag and
        /// name are set before the numbers.
        /// </summary>
        private bool LoadPosition(string val)
        {
            bool posGeneric = IsPositionGeneric;
            string posName = PositionName;
            int angle = Angle, pos = Position;

            if (LoadPosition(val, ref posGeneric, ref posName, ref angle, ref pos))
            {
                IsPositionGeneric = posGeneric;
                PositionName = posName;

                Angle = angle;
                Position = pos;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the first four fields only, so a longer suntrack string also passes. Non-numeric
        /// angle or position text throws inside the try and gives false.
        /// </summary>
        private static bool LoadPosition(string val, ref bool isPositionGeneric, ref string positionName, ref int angle, ref int position)
        {
            try
            {
                if (val == null) return false;

                string[] split = val.Split(';');
                if (split.Length < 4)
                    return false;

                isPositionGeneric = split[0] == "1";
                positionName = split[1];

                angle = int.Parse(split[2]);
                position = int.Parse(split[3]);

                return true;
            }
            catch{}
            return false;
        }

        /// <summary>
        /// Seeds with the current getter values, which may come from generic entries. Because the
        /// ref locals absorb any partial writes from a failed parse, nothing is applied unless all
        /// fifteen fields parse.
        /// </summary>
        private bool LoadSuntrackPosition(string val)
        {
            bool posGeneric = IsPositionGeneric;
            string posName = PositionName;
            int angle = Angle, pos = Position;

            bool stGeneric = IsSuntrackGeneric;
            string stName = SuntrackName;
            int maxAngle = MaximumAngle;
            int maxPos = MaximumPosition;
            int ausPos = UnsupportedPosition;
            int ausAngle = UnsupportedAngle;
            int minPosMove = MinimumPositionMove;
            int minAngleMove = MinimumAngleMove;
            bool useST = UseSuntrack; 
            int windowH = WindowHeight;
            int sunEnter = SunEnterDepth;
            

            // Applies position fields first, then suntrack fields. Each setter raises its own
            // notifications.
            if (LoadSuntrackPosition(val, ref posGeneric, ref posName, ref angle, ref pos, ref stGeneric, ref stName, ref maxAngle, ref maxPos, ref ausPos, ref ausAngle,
                ref minPosMove, ref minAngleMove, ref useST, ref windowH, ref sunEnter))
            {
                IsPositionGeneric = posGeneric;
                PositionName = posName;
                Angle = angle;
                Position = pos;

                IsSuntrackGeneric = stGeneric;
                SuntrackName = stName;
                MaximumAngle = maxAngle;
                MaximumPosition = maxPos;
                UnsupportedPosition = ausPos;
                UnsupportedAngle = ausAngle;
                MinimumPositionMove = minPosMove;
                MinimumAngleMove = minAngleMove;
                UseSuntrack = useST;
                WindowHeight = windowH;
                SunEnterDepth = sunEnter;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Parses into locals only. The initial values are overwritten on success and ignored on
        /// failure.
        /// </summary>
        private static bool ValidateSuntrackPosition(string val)
        {
            bool posGeneric = false;
            string posName = null;
            int angle = 0, pos = 0;

            bool stGeneric = false;
            string stName = null;
            int maxAngle= 0, maxPos = 0;
            int ausPos = 0, ausAngle = 0;
            int minPosMove = 1, minAngleMove = 1;
            bool useST = false; 
            int windowH = 0;
            int sunEnter = 0;

            if (LoadSuntrackPosition(val, ref posGeneric, ref posName, ref angle, ref pos, ref stGeneric, ref stName, ref maxAngle, ref maxPos, ref ausPos, ref ausAngle,
                ref minPosMove, ref minAngleMove, ref useST, ref windowH, ref sunEnter))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Needs all fifteen fields and checks the count at three points (4, 13, 15). It can write
        /// some ref variables and still return false, so callers must discard their locals when it
        /// fails.
        /// </summary>
        private static bool LoadSuntrackPosition(string val, ref bool isPositionGeneric, ref string positionName, ref int angle, ref int position,
            ref bool isSuntrackGeneric, ref string suntrackName, ref int maximumAngle, ref int maximumPosition, ref int unsupportedPosition, ref int unsupportedAngle,
            ref int minimumPositionMove, ref int minimumAngleMove, ref bool useSuntrack, ref int windowHeight, ref int sunEnterDepth)
        {
            try
            {
                if (val == null) return false;

                string[] split = val.Split(';');
                if (split.Length < 4)
                    return false;

                isPositionGeneric = split[0] == "1";
                positionName = split[1];

                angle = int.Parse(split[2]);
                position = int.Parse(split[3]);

                // Fields 4–12 are the suntrack generic flag, name, six integer limits and the use
                // flag.
                if (split.Length < 13)
                    return false;

                isSuntrackGeneric = split[4] == "1";
                suntrackName = split[5];

                maximumAngle = int.Parse(split[6]);
                maximumPosition = int.Parse(split[7]);
                unsupportedPosition = int.Parse(split[8]);
                unsupportedAngle = int.Parse(split[9]);
                minimumPositionMove = int.Parse(split[10]);
                minimumAngleMove = int.Parse(split[11]);

                useSuntrack = split[12] == "1";

                // Fields 13 and 14 are window height and sun depth. Without them the whole string
                // is rejected.
                if (split.Length < 15)
                    return false;

                windowHeight = int.Parse(split[13]);
                sunEnterDepth = int.Parse(split[14]);

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Reads "name;periodEnabled;actionEnabled". A shorter string or a null raw value leaves
        /// the properties unchanged.
        /// </summary>
        private void LoadTimerProperties()
        {
            if (this.value == null) return;

            string[] split = value.Split(';');

            if (split.Length < 3) return;

            this.PeriodName = split[0];
            // Any flag text other than "0" counts as enabled.
            this.PeriodEnabled = split[1] == "0" ? false : true;
            this.ActionEnabled = split[2] == "0" ? false : true;
        }

        /// <summary>
        /// Reverse of `FillSensors`. Example: S1 enabled and S2 disabled give "S1|1;S2|0", and an
        /// empty or null list gives "".
        /// </summary>
        private string GetSensorsValueString()
        {
            if (sensors == null)
                return "";

            string res = "";
            foreach (var s in sensors)
                res += s.ID + "|" + (s.Enabled ? "1" : "0") + ";";
            
            // Drops the separator that the loop appends after the last entry.
            if (res.EndsWith(";"))
                res = res.Remove(res.Length - 1, 1);
            return res;
        }

        /// <summary>
        /// Maps a compass name to degrees without regard to case. Null, empty or unknown names give
        /// 0.
        /// </summary>
        int DirectionNameToValue(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;

            switch (name.ToLower())
            {
                case "north": return 0;
                case "north north-east": return 22;
                case "north-east": return 45;
                case "east north-east": return 67;

                case "east": return 90;
                case "east south-east": return 102;
                case "south-east": return 135;
                case "south south-east": return 157;

                case "south": return 180;
                case "south south-west": return 202;
                case "south-west": return 225;
                case "west south-west": return 247;

                case "west": return 270;
                case "west north-west": return 292;
                case "north-west": return 315;
                case "north north-west": return 337;

                default: return 0;
            }
        }

        /// <summary>
        /// Selects the unit converter used to show min/max in validation messages. Types without a
        /// converter get null, and their raw numbers are shown instead.
        /// </summary>
        UnitsConverter UnitConverter
        {
            get
            {
                switch (Type)
                {
                    case FunctionParameterType.LightLevel:
                        return UnitsConverter.LightConverter;

                    case FunctionParameterType.Temperature:
                        return UnitsConverter.TempConverter;

                    case FunctionParameterType.WindSpeed:
                        return UnitsConverter.SpeedConverter;

                    default:                    
                        return null;
                }
            }
        }

        #endregion
        //------------------------------------------------------------
        // Other
        //------------------------------------------------------------
        #region overrides
        public override string ToString()
		{
            // Uses the rebuilt `Value`, so structured types show their encoded form.
            return "Parameter: " + ID + " (" + Type + ") group: " + Group +
                " min: " + Min + " max: " + Max + " value: " + Value;
		}

        #region notify changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are plain strings, so renaming a property also means updating every
        /// `Changed` call that names it.
        /// </summary>
        private void Changed(string property)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
        #region IDataErrorInfo

        /// <summary>
        /// There is no object-level error. Validation is reported per column through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Called by data binding for each bound property name. It returns a message only when the
        /// value is invalid, and null otherwise.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string validate = null;
                if (columnName == "Value" && !HasValidValue)
                {                    
                    string dependcyError;
                    // A failed sibling relation takes precedence over the range message.
                    if (!CheckDependentParameters(out dependcyError))
                        validate = dependcyError;
                    else
                    {
                        UnitsConverter converter = UnitConverter;

                        if (converter != null)
                        {
                            // Min and max are shown in the user's display units for measured
                            // values, using the current culture.
                            string sMin = (string)converter.Convert(Min, typeof(string), null, CultureInfo.CurrentCulture);
                            string sMax = (string)converter.Convert(Max, typeof(string), null, CultureInfo.CurrentCulture);
                            validate = string.Format(Properties.Resources.strValueMustBeBetween, sMin, sMax);
                        }
                        else
                            validate = string.Format(Properties.Resources.strValueMustBeBetween, Min, Max);
                    }
                }

                // Sensor-list errors are reported on the `Sensors` column as a min/max count
                // message.
                if (columnName == "Sensors" && !HasValidValue)
                    validate = string.Format(Properties.Resources.strMsgMinMaxSensors, Min, Max);

                return validate;
            }
        }

        #endregion
        #endregion        
    }
}
