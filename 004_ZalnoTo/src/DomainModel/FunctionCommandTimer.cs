/*
 * Describes one scheduled entry of a Function, stored as a commandtimer XML element, with start
 * and stop as fractional hours (7.5 is 07:30) clamped to 0–23.99. When timing or identity changes,
 * CheckCollide compares this timer with the Function's other timers that share its TimerID. It
 * keeps a list of those whose spans overlap, and both sides of each compared pair update their
 * lists. Nothing is compared while Function is null. A Reset local action makes the timer
 * one-shot, tying stop to start. Times are also exposed as hour and minute parts and as HHMM
 * integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    [XmlRoot("commandtimer")]
    public class FunctionCommandTimer: INotifyPropertyChanged
    {
        private Function function;
        private string timerID;
        private double startTime;
        private bool isGenericPosition;
        private string positionName;
        private int position;
        private int angle;
        [XmlAttribute("localaction")]
        private FunctionTimerLocalAction localAction;
        /// <summary>
        /// The default stop is the latest time the setters allow.
        /// </summary>
        private double stopTime = 23.99;
        /// <summary>
        /// Holds partner timers by reference and changes only through the two CheckCollide methods.
        /// </summary>
        private List<FunctionCommandTimer> collidedCommandTimers = new List<FunctionCommandTimer>();

        [XmlIgnore()]
        public Function Function
        {
            get { return function; }
            set 
            { 
                function = value;
                Changed("Function");
                Changed("ActionEnabled");
                CheckCollide();
            }
        }

        [XmlAttribute("timerid")]
        public string TimerID
        {
            get { return timerID; }
            set 
            { 
                // Partners are copied before the ID changes because CheckCollide below drops them
                // from this list. Each former partner then re-checks, so it removes this timer,
                // which no longer shares its ID.
                List<FunctionCommandTimer> formerPartners = collidedCommandTimers.ToList();
                timerID = value; 
                Changed("TimerID");
                Changed("ActionEnabled");
                CheckCollide();
                foreach (FunctionCommandTimer commandTimer in formerPartners) commandTimer.CheckCollide();
            }
        }

        [XmlAttribute("starttime")]
        public double StartTime
        {
            get { return startTime; }
            set 
            {
                // Negative values become 0, and 24 or more becomes 23.99, as does NaN, which fails
                // both tests. For example, 25 is stored as 23.99.
                if (value < 0) startTime = 0;
                else if (value < 24.0) startTime = value;
                else startTime = 23.99;
                // In one-shot mode the stop field follows the start, so the span collapses to a
                // single moment.
                if (IsOneshot)
                {
                    stopTime = startTime;
                    Changed("StopTime");
                    Changed("StopHour");
                    Changed("StopMinute");
                }
                Changed("StartTime");
                Changed("StartHour");
                Changed("StartMinute");
                CheckCollide();
            }
        }

        public bool ActionEnabled
        {
            get
            {
                // Enabled unless the function has a parameter with this timer's ID whose
                // ActionEnabled is false. With no function or no matching parameter, the timer
                // counts as enabled.
                FunctionParameter p = (Function == null ? null: Function.Parameters.FirstOrDefault(p1 => p1.ID == TimerID));
                return (p == null || p.ActionEnabled);
            }
        }

        [XmlAttribute("stoptime")]
        public double StopTime
        {
            // For one-shot timers the start is reported, whatever the stored stop value.
            get { return (IsOneshot ? StartTime : stopTime); }
            set 
            {
                if (value < 0) stopTime = 0;
                else if (value < 24.0) stopTime = value;
                else stopTime = 23.99;
                if (IsOneshot)
                {
                    startTime = stopTime;
                    Changed("StartTime");
                    Changed("StartHour");
                    Changed("StartMinute");
                }
                Changed("StopTime");
                Changed("StopHour");
                Changed("StopMinute");
                CheckCollide();
            }
        }

        [XmlIgnore()]
        public bool IsOneshot
        {
            get { return (LocalAction == FunctionTimerLocalAction.Reset); }
        }

        [XmlAttribute("isgenericposition")]
        public bool IsGenericPosition
        {
            get { return isGenericPosition; }
            set
            {
                isGenericPosition = value;
                Changed("IsGenericPosition");
                Changed("IsSpecificPosition");
            }
        }

        [XmlIgnore()]
        public bool IsSpecificPosition
        {
            get { return !isGenericPosition; }
            set
            {
                isGenericPosition = !value;
                Changed("IsGenericPosition");
                Changed("IsSpecificPosition");
            }
        }

        [XmlAttribute("positionname")]
        public string PositionName
        {
            get { return positionName; }
            set
            {
                positionName = value;
                Changed("PositionName");
            }
        }

        [XmlAttribute("position")]
        public int Position
        {
            get { return position; }
            set 
            { 
                position = value; 
                Changed("Position");
            }
        }

        [XmlAttribute("angle")]
        public int Angle
        {
            get { return angle; }
            set
            {
                angle = value;
                Changed("Angle");
            }
        }

        public bool SecurityPosition
        {
            get 
            {
                // Secure only when both angle and position equal Actuator.PositionSecure.
                if (Angle == Actuator.PositionSecure && Position == Actuator.PositionSecure)
                    return true;
                else
                    return false;
            }
        }

        public FunctionTimerLocalAction LocalAction
        {
            get { return localAction; }
            set 
            { 
                localAction = value;
                Changed("LocalAction");
                Changed("IsOneshot");
                // StopTime is raised because its getter depends on IsOneshot; the stored stop
                // field is not synchronised here.
                Changed("StopTime");
                CheckCollide();
            }
        }

        [XmlIgnore()]
        public bool IsCollided
        {
            get { return (collidedCommandTimers.Count > 0); }
        }

        [XmlIgnore()]
        public int BuCoStartTime
        {
            // HHMM integers: 7.5 gives 730 and 23.99 gives 2359.
            get { return DoubleToBuCoTime(StartTime); }
        }

        [XmlIgnore()]
        public int BuCoStopTime
        {
            get { return DoubleToBuCoTime(StopTime); }
        }

        [XmlIgnore()]
        public int StartHour
        {
            get { return GetHour(StartTime); }
            // Keeps the current minutes, so with StartTime 7.5, setting 8 gives 8.5. The value
            // passes through the StartTime setter, so clamping, one-shot sync and collision checks
            // all apply.
            set { StartTime = value + (GetMinute(StartTime) / 60.0); }
        }

        [XmlIgnore()]
        public int StartMinute
        {
            get { return GetMinute(StartTime); }
            set { StartTime = GetHour(StartTime) + (value / 60.0); }
        }

        [XmlIgnore()]
        public int StopHour
        {
            get { return GetHour(StopTime); }
            set { StopTime = value + (GetMinute(StopTime) / 60.0); }
        }

        [XmlIgnore()]
        public int StopMinute
        {
            get { return GetMinute(StopTime); }
            set { StopTime = GetHour(StopTime) + (value / 60.0); }
        }

        public void CheckCollide()
        {
            if (Function == null) return;
            // The earlier count lets IsCollided be raised only when the list moves between empty
            // and non-empty.
            int count = collidedCommandTimers.Count;
            IEnumerable<FunctionCommandTimer> cts = Function.CommandTimers.Where(ct => ct.TimerID == TimerID);
            foreach (FunctionCommandTimer commandTimer in cts)
            {
                if (commandTimer != this)
                {
                    // The partner's own CheckCollide updates the partner's list and returns the
                    // overlap result, which this timer then mirrors in its own list.
                    if (commandTimer.CheckCollide(this))
                    {
                        if (!collidedCommandTimers.Contains(commandTimer))
                        {
                            collidedCommandTimers.Add(commandTimer);
                        }
                    }
                    else
                    {
                        if (collidedCommandTimers.Contains(commandTimer))
                        {
                            collidedCommandTimers.Remove(commandTimer);
                        }
                    }
                }
            }
            // Removes partners no longer in the same-ID set, for example ones given another
            // TimerID. ToList avoids changing the list while it is being enumerated.
            foreach (FunctionCommandTimer commandTimer in collidedCommandTimers.Except(cts).ToList())
            {
                collidedCommandTimers.Remove(commandTimer);
            }
            if (count == 0 && collidedCommandTimers.Count > 0)
            {
                Changed("IsCollided");
            }
            else if(count > 0 && collidedCommandTimers.Count == 0)
            {
                Changed("IsCollided");
            }
        }

        private bool CheckCollide(FunctionCommandTimer ct)
        {
            if (ct == this) return false;
            if (DoesTimeSpansCollide(StartTime, StopTime, ct.StartTime, ct.StopTime))
            {
                if (!collidedCommandTimers.Contains(ct))
                {
                    collidedCommandTimers.Add(ct);
                    // Raised only on the first entry and when the list empties, the same
                    // transitions the public CheckCollide watches.
                    if(collidedCommandTimers.Count == 1) Changed("IsCollided");
                }
                return true;
            }
            else
            {
                if (collidedCommandTimers.Contains(ct))
                {
                    collidedCommandTimers.Remove(ct);
                    if (collidedCommandTimers.Count <= 0) Changed("IsCollided");
                }
                return false;
            }
        }

        private bool DoesTimeSpansCollide(double start1, double stop1, double start2, double stop2)
        {
            // A span whose start exceeds its stop wraps past midnight: 22 to 2 covers 22–24 and
            // 0–2. Two plain spans overlap when each starts before the other stops, so 8–10 and
            // 10–12 do not collide.
            if (start1 <= stop1)
            {
                if (start2 <= stop2)
                {
                    if (stop1 <= start2) return false;
                    if (start1 >= stop2) return false;
                    return true;
                }
                else //start2 > stop2
                {
                    // A plain span collides with a wrapping one if it starts before the wrap's
                    // early part ends or stops after its late part begins. For example, 1–3
                    // against 22–2 collides because 1 < 2.
                    if (start1 < stop2) return true;
                    if (stop1 > start2) return true;
                    return false;

                }
            }
            else//start1 > stop1
            {
                if (start2 <= stop2)
                {
                    if (stop2 > start1) return true;
                    if (start2 < stop1) return true;
                    return false;
                }
                else
                {
                    // Both spans wrap, so both contain midnight. With stored times in 0–23.99 the
                    // starts are below 24, so this case reports a collision.
                    if (stop1 > 0 && stop2 > 0) return true;
                    if (start1 < 24 && start2 < 24) return true;
                    return false;
                }
            }
        }

        private int GetHour(double time)
        {
            return (int)Math.Truncate(time);
        }

        private int GetMinute(double time)
        {
            // The hour's fraction times 60, rounded: 23.99 gives 59.4, so 59. A fraction that
            // rounds to 60 stays 60 and is not carried into the hour.
            return (int)Math.Round((time - GetHour(time)) * 60);
        }

        private int DoubleToBuCoTime(double time)
        {
            return (GetHour(time) * 100 + GetMinute(time));
        }

        public override string ToString()
        {
            return "CommandTimer: Timer: " + TimerID +
                " Position: " + PositionName + " " + Position + " Angle: " + Angle;
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
		private void Changed(String property)
		{
			PropertyChangedEventHandler ch = PropertyChanged;
			if(ch != null) ch(this, new PropertyChangedEventArgs(property));
		}
        #endregion
    }
}
