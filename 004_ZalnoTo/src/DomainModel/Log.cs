/*
 * Holds an ordered list of log lines and indexes them by track ID, and links each tracked line to
 * the functions and groups of a BuCo model. Every line that enters the log goes through Track,
 * which sets the line's owner and fills three lookup tables. The Lines setter rebuilds those
 * tables from scratch, while Append and Prepend add copies of lines to the existing tables. The
 * GetAssociated queries read the tables to return the lines tied to a function or a group.
 * Property changes are announced through INotifyPropertyChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Format;

namespace ZalnoTo.DomainModel
{
    public class Log : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at int.MinValue until a value is assigned through LogID.
        /// </summary>
        private int logID = int.MinValue;
        private ObservableCollection<LogLine> lines;

        public ObservableCollection<LogLine> Lines
        {
            get
            {
                return lines;
            }
            // Replaces all three lookup tables before tracking, so earlier tracking is discarded.
            // The assigned lines are tracked as given, not copied, so their Log is set to this
            // instance.
            set
            {
                TrackIDs = new Dictionary<uint, List<LogLine>>();
                FunctionTrackIDs = new Dictionary<Function, List<uint>>();
                GroupTrackIDs = new Dictionary<Group, List<uint>>();

                lines = value;
                foreach (LogLine l in lines)
                {
                    Track(l);
                }
                Changed("Lines");
                // Notifications are raised for Lines and TrackIDs only, not for the function or
                // group tables.
                Changed("TrackIDs");
            }
        }

        public Dictionary<uint, List<LogLine>> TrackIDs 
        { 
            get; private set;
        }

        public Dictionary<Function, List<uint>> FunctionTrackIDs
        {
            get; private set;
        }

        public Dictionary<Group, List<uint>> GroupTrackIDs
        {
            get; private set;
        }

        public BuCo BuCo { get; private set; }

        public int LogID
        {
            get 
            {
                return logID;
            }
            set
            {
                logID = value;
                Changed("LogID");
            }
        }

        /// <summary>
        /// Reads the first element rather than searching for the earliest time, so it relies on the
        /// order of Lines. On an empty log it returns DateTime.MinValue.
        /// </summary>
        public DateTime From
        {
            get
            {
                LogLine fromLog = Lines.FirstOrDefault();
                if (fromLog != null)
                    return fromLog.Time;
                return DateTime.MinValue;
            }
        }

        public DateTime To
        {
            get
            {
                LogLine toLog = Lines.LastOrDefault();
                if (toLog != null)
                    return toLog.Time;
                return DateTime.MinValue;
            }
        }

        public uint FromTimestamp
        {
            get
            {
                LogLine fromLog = Lines.FirstOrDefault();
                if (fromLog != null)
                    return fromLog.TimeStamp;
                return 0;
            }
        }

        /// <summary>
        /// Reads the last element. On an empty log it returns 0.
        /// </summary>
        public uint ToTimestamp
        {
            get
            {
                LogLine toLog = Lines.LastOrDefault();
                if (toLog != null)
                    return toLog.TimeStamp;
                return 0;
            }
        }

        public Log(BuCo buCo)
        {
            this.BuCo = buCo;
            Lines = new ObservableCollection<LogLine>();
        }

        /// <summary>
        /// Lines is still null here, so Append assigns an empty collection through the setter. That
        /// step creates the lookup tables that Track needs; without it Track would hit null
        /// dictionaries.
        /// </summary>
        public Log(IEnumerable<LogLine> log, BuCo buCo)
        {
            this.BuCo = buCo;

            Append(log);
        }

        /// <summary>
        /// Both bounds are inclusive. The filter runs lazily, each time the result is enumerated.
        /// </summary>
        public IEnumerable<LogLine> GetLogsBetween(DateTime from, DateTime to)
        {
            return Lines.Where(l => l.Time >= from && l.Time <= to);
        }

        public void Append(Log log)
        {
            if (log == null)
                return;

            Append(log.Lines);
        }

        /// <summary>
        /// Each incoming line is rebuilt from its raw Line text, and its ClientMessageGenerator is
        /// carried over. The source lines keep their own Log owner, and only the copies belong to
        /// this log.
        /// </summary>
        public void Append(IEnumerable<LogLine> log)
        {
            if (Lines == null)
                Lines = new ObservableCollection<LogLine>();

            ObservableCollection<LogLine> lines = Lines;
            foreach (LogLine l in log)
            {
                LogLine ln = new LogLine(l.Line);
                ln.ClientMessageGenerator = l.ClientMessageGenerator;
                Track(ln);
                lines.Add(ln);

            }
        }

        /// <summary>
        /// Each line is inserted at index 0, so the input order is reversed. For example, A,B,C
        /// prepended to X gives C,B,A,X.
        /// </summary>
        public void Prepend(IEnumerable<LogLine> log)
        {
            if (Lines == null)
                Lines = new ObservableCollection<LogLine>();

            ObservableCollection<LogLine> lines = Lines;
            foreach (LogLine l in log)
            {
                LogLine ln = new LogLine(l.Line);
                ln.ClientMessageGenerator = l.ClientMessageGenerator;
                Track(ln);
                lines.Insert(0, ln);
            }
        }

        /// <summary>
        /// Scans Lines in log order and yields each line whose track ID appears in the function's
        /// list. Lines with track ID 0 are never tracked, so they are skipped. Because it is an
        /// iterator, changing Lines while the result is being enumerated would break the
        /// enumeration.
        /// </summary>
        public IEnumerable<LogLine> GetAssociated(Function func)
        {
            if (FunctionTrackIDs.Keys.Contains(func))
            {
                List<uint> trackIDs = FunctionTrackIDs[func];
                if (trackIDs != null && trackIDs.Count > 0)
                {
                    foreach (LogLine logLine in Lines)
                    {
                        uint line_track_id = logLine.TrackID;
                        if (line_track_id != 0 && trackIDs.Contains(line_track_id))
                        {
                            yield return logLine;
                        }
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Results come grouped by track ID in the order those IDs were recorded, not in log order.
        /// The TrackIDs lookup cannot miss, because Track adds an ID to TrackIDs before it adds the
        /// same ID to any group.
        /// </summary>
        public IEnumerable<LogLine> GetAssociated(Group group)
        {
            if (GroupTrackIDs.Keys.Contains(group))
            {
                List<uint> trackIDs = GroupTrackIDs[group];
                if (trackIDs != null && trackIDs.Count > 0)
                    foreach (uint trackID in trackIDs)
                    {
                        foreach (LogLine logLine in TrackIDs[trackID])
                        {
                            yield return logLine;
                        }
                    }
            }

            yield break;
        }

        /// <summary>
        /// Returns null when there is no BuCo or the line's command parameters cannot be parsed. An
        /// actuator or group that is not found is passed to BuCo.GetFunction as null.
        /// </summary>
        public Function GetDirectlyAssociatedFunction(LogLine line)
        {
            if (BuCo == null)
                return null;

            string commandName;
            int commandID;
            CommandStateType commandState;
            int priority;
            string group_id, actuator_id;

            if (line.GetCommandParameters(out commandName, out commandID, out commandState, out priority, out group_id, out actuator_id))
            {
                return BuCo.GetFunction(BuCo.Actuators.FirstOrDefault(a => a.ID == actuator_id),
                                        BuCo.Groups.FirstOrDefault(g => g.ID == group_id), priority,
                                        commandName, commandID, commandState);
            }
            return null;
        }

        /// <summary>
        /// Collects the group named by "group_id" with its child groups, then every group of the
        /// actuator named by "act_id". Distinct drops a group that is reached both ways. Without a
        /// BuCo the result is an empty list.
        /// </summary>
        public IEnumerable<Group> GetDirectlyAssoiatedGroups(LogLine line)
        {
            List<Group> groups = new List<Group>();

            if (BuCo == null)
                return groups;

            if (line.Parameters.Keys.Contains("group_id"))
            {
                string group_id = line.Parameters["group_id"];
                Group group = BuCo.Groups.FirstOrDefault(g => g.ID == group_id);
                if (group != null)
                {
                    groups.Add(group);
                    groups.AddRange(group.ChildGroups);
                }
            }


            if(line.Parameters.Keys.Contains("act_id"))
            {
                string act_id = line.Parameters["act_id"];
                Actuator actuator = BuCo.Actuators.FirstOrDefault(a => a.ID == act_id);
                if (actuator != null)
                    groups.AddRange(actuator.Groups);

            }

            return groups.Distinct();
        }

        /// <summary>
        /// Only lines with a positive track ID are indexed. A track ID is added at most once per
        /// function or group, while TrackIDs keeps every line that shares the ID, in the order it
        /// was tracked.
        /// </summary>
        private void Track(LogLine line)
        {
            line.Log = this;
            if( line.TrackID > 0 )
            {
                List<LogLine> list = null;
                if (!TrackIDs.TryGetValue(line.TrackID, out list))
                {
                    list = new List<LogLine>();
                    TrackIDs.Add(line.TrackID, list);
                }

                list.Add(line);

                Function func = GetDirectlyAssociatedFunction(line);
                if (func != null)
                {
                    List<uint> fTIDS = null;
                    if (!FunctionTrackIDs.TryGetValue(func, out fTIDS))
                    {
                        fTIDS = new List<uint>();
                        FunctionTrackIDs.Add(func, fTIDS);
                    }

                    if(!fTIDS.Contains(line.TrackID))
                        fTIDS.Add(line.TrackID);
                }

                foreach(Group g in GetDirectlyAssoiatedGroups(line))
                {
                    List<uint> gTIDS = null;
                    if (!GroupTrackIDs.TryGetValue(g, out gTIDS))
                    {
                        gTIDS = new List<uint>();
                        GroupTrackIDs.Add(g, gTIDS);
                    }

                    if (!gTIDS.Contains(line.TrackID))
                        gTIDS.Add(line.TrackID);
                }
            }
        }


        #region INotifyPropertyChanged implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void Changed(string property)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
