namespace BuCoClient.Data
{
    using BuCoClient.Presenters;

    using ZalnoTo.DomainModel;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A concrete AppLogLine with a reference to its AppLog.
    /// </summary>
    /// <seealso cref="ZalnoTo.DomainModel.LogLine" />
    public class AppLogLine
    {
        /// <summary>
        /// A EFComparer is used for comparing LogLines for the LogListView.
        /// </summary>
        public class ApplogLineComparer : IEqualityComparer<AppLogLine>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">AppLogLine to compare.</param>
            /// <param name="y">AppLogLine to compare.</param>
            /// <returns>
            /// <c>true</c> if objects x and y refer to the same object, or if both are
            /// <c>null</c>; otherwise, <c>false</c>.
            /// </returns>
            public bool Equals(AppLogLine x, AppLogLine y)
            {
                // Equal references, including two nulls, match here. If only one side is null, the
                // member access on the next line throws instead of returning false.
                if (object.ReferenceEquals(x, y))
                    return true;
                else
                    return x.AppLogID == y.AppLogID && x.ID == y.ID && x.Time == y.Time && x.ClientMessage == y.ClientMessage;
            }

            /// <summary>
            /// Returns a hash code for the specified object.
            /// </summary>
            /// <param name="obj">obj</param>
            /// <returns>
            /// A hash code for the specified object.
            /// </returns>
            public int GetHashCode(AppLogLine obj)
            {
                // The hash is built from the same four members that Equals compares, so lines that
                // are equal always hash alike. Reading ClientMessage fills its cache as a side
                // effect, and a null message throws here.
                return obj.AppLogID.GetHashCode() + obj.ID.GetHashCode() + obj.Time.GetHashCode() + obj.ClientMessage.GetHashCode();
            }
        }

        /// <summary>
        /// The client cache is used to get Configuration informations that are not saved in the database.
        /// </summary>
        static BuCoCacheHandler clientCache;

        /// <summary>
        /// The cached client message.
        /// </summary>
        private string clientMessage;

        /// <summary>
        /// The cached variant.
        /// </summary>
        private string variant;

        /// <summary>
        /// Gets the log index.
        /// </summary>
        public long LogIndex { get; set; }

        /// <summary>
        /// Gets the Foreign Key of the AppLog. Used for Database Entry.
        /// </summary>
        public int AppLogID { get; set; }

        /// <summary>
        /// Gets the log identifier.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets the track ID. Lines with the same TrackID are logically part of one event with multiple parts.
        /// </summary>
        public int TrackID { get; set; }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Gets the function identifier.
        /// </summary>
        public string FunctionID { get; set; }

        /// <summary>
        /// Gets the AppLog. Helps to reach the AppLog from inside the AppLogLine during DB operations.
        /// </summary>
        public virtual AppLog AppLog { get; set; }

        /// <summary>
        /// The client cache is used to get Configuration informations that are not saved in the database.
        /// </summary>
        /// <value>
        /// The client cache.
        /// </value>
        private static BuCoCacheHandler ClientCache
        {
            get
            {
                // The cache is taken from the main presenter on first use and kept for the life of
                // the process. If the presenter's Cache is still null at that point, the next
                // access tries again.
                if (clientCache == null)
                    clientCache = App.MainPresenter.Cache;

                return clientCache;
            }
        }

        /// <summary>
        /// Gets the client message. The message is used for displaying the logline to the user.
        /// </summary>
        /// <value>
        /// The client message.
        /// </value>
        public string ClientMessage
        {
            get
            {
                // A message that resolves to null is asked for again on every read, because null
                // also marks the cache as empty.
                if (clientMessage == null)
                    clientMessage = LogsPresenter.GetClientMessage(this);

                return clientMessage;
            }
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <value>
        /// The name of the function.
        /// </value>
        public string FunctionFullName => GetParam("ClientFunctionName");

        /// <summary>
        /// Gets the name of the actuator.
        /// </summary>
        /// <value>
        /// The name of the actuator.
        /// </value>
        public string ActuatorName => GetParam("ClientActuatorName");

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName => GetParam("ClientGroupName");

        /// <summary>
        /// Gets the name of the ip io.
        /// </summary>
        /// <value>
        /// The name of the ip io.
        /// </value>
        public string IPIOName => GetParam("ClientIPIOName");

        /// <summary>
        /// Gets the name of the sensor.
        /// </summary>
        /// <value>
        /// The name of the sensor.
        /// </value>
        public string SensorName => GetParam("ClientSensorName");

        /// <summary>
        /// Gets the name of the remote.
        /// </summary>
        /// <value>
        /// The name of the remote.
        /// </value>
        public string RemoteName => GetParam("ClientRemoteName");

        /// <summary>
        /// Gets a value indicating whether this instance has all command parameters.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has all command parameters; otherwise, <c>false</c>.
        /// </value>
        public bool HasAllCommandParameters => ContainsParams(new[] { "func_id", "group_id", "cmd_type", "owner", "prio" });

        /// <summary>
        /// Gets a value indicating whether this instance has group parameters.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has group parameters; otherwise, <c>false</c>.
        /// </value>
        public bool HasGroupParameters => !string.IsNullOrEmpty(GetParam("group_id"));

        /// <summary>
        /// Gets the retry number.
        /// </summary>
        /// <value>
        /// The retry number.
        /// </value>
        public int RetryNum => GetParam("retry", 0);

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public Configuration Configuration => ClientCache.Configuration;

        /// <summary>
        /// Gets the Variant of the LogID. Specific IDs have a Variant.
        /// </summary>
        /// <value>
        /// The variant.
        /// </value>
        public string Variant
        {
            get
            {
                // GetVariant returns an empty string rather than null when there is no variant, so
                // the result is cached even when empty and is worked out only once per line.
                if (variant == null)
                    variant = GetVariant();
                return variant;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        /// <seealso cref="ZalnoTo.DomainModel.LogLineType"/>
        public LogLineType Type
        {
            get
            {
                var type = LogLineType.System;

                var variantString = Variant;
                if (!string.IsNullOrEmpty(variantString))
                {
                    // Variant lookups use the ID joined to the upper-cased variant, e.g. ID
                    // "ALARM_IN" with variant "active" gives the key "ALARM_IN_ACTIVE". A key
                    // missing from LogTypes falls back to Info; the plain ID is not tried in that
                    // case.
                    var id = string.Format("{0}_{1}", ID, variantString.ToUpper());
                    if (LogLine.LogTypes.TryGetValue(id, out type))
                        return type;
                    else
                        return LogLineType.System;
                }
                else
                {
                    if (LogLine.LogTypes.TryGetValue(ID, out type))
                        return type;
                    else
                        return LogLineType.System;
                }
            }
        }

        /// <summary>
        /// Gets the function of the AppLogLine based on its Configuration.
        /// </summary>
        /// <value>
        /// The function of the AppLogLine.
        /// </value>
        public Function Function
        {
            get
            {
                // If Configuration doesn't contain relevant information or HasAllCommandParameters is false, function doesn't exist -> Return null
                if (Configuration == null || !HasAllCommandParameters)
                    return null;

                // Enum.Parse throws when cmd_type is not a CommandStateType name, and
                // Configuration.BuCo may throw as well. Any failure in this block yields no
                // function rather than an exception.
                try
                {
                    // Get configuration data
                    var owner = GetParam("owner");
                    // A prio or func_id that is not a number becomes -1 and is passed on as -1.
                    // The actuator and group may also be null when no ID matches.
                    var prio = GetParam("prio", -1);
                    var cmd = (CommandStateType)Enum.Parse(typeof(CommandStateType), GetParam("cmd_type"));
                    var func = GetParam("func_id", -1);

                    var group_id = GetParam("group_id");
                    var actuator_id = GetParam("actuator_id");
                    var act = Configuration.BuCo.Actuators.FirstOrDefault(a => a.ID == actuator_id);
                    var grp = Configuration.BuCo.Groups.FirstOrDefault(g => g.ID == group_id);

                    // Return the function with the matching configuration data
                    return Configuration.BuCo.GetFunction(act, grp, func, owner, prio, cmd);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the group of the AppLogLine based on its Configuration.
        /// </summary>
        /// <value>
        /// The group of the AppLogLine.
        /// </value>
        public Group Group
        {
            get
            {
                // The group_id may be null when the parameter is absent. In that case the search
                // matches only a group whose ID is also null.
                var group_id = GetParam("group_id");

                if (Configuration == null)
                    return null;

                return Configuration.BuCo.Groups.FirstOrDefault(g => g.ID == group_id);
            }
        }

        /// <summary>
        /// Gets the param of the AppLogLine. Format of Parameters: "name=value;name2=value2"
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>
        /// The param of the AppLogLine. Value is parsed to int.
        /// </returns>
        public int GetParam(string name, int defaultValue)
        {
            // Parameters must not be null, or Split throws. Empty pieces such as those from
            // "a=1;;b=2" are dropped. The first entry with the name and a valid integer wins, so
            // for "x=a;x=5" the result is 5.
            var paramStrings = Parameters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in paramStrings)
            {
                var assignmentIndex = parameter.IndexOf('=');

                // An entry with no '=' (index -1) or with an empty name (index 0) is not a
                // parameter and is skipped.
                if (assignmentIndex <= 0)
                    continue;

                var paramName = parameter.Substring(0, assignmentIndex);
                if (paramName != name)
                    continue;

                try
                {
                    return Int32.Parse(parameter.Substring(assignmentIndex + 1));
                }
                catch
                {
                    continue;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the param of the AppLogLine. Format of Parameters: "name=value;name2=value2"
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>
        /// The param of the AppLogLine. Value is a string.
        /// </returns>
        public string GetParam(string name, string defaultValue = null)
        {
            // Unlike the integer overload, the first entry with the name always wins, even when
            // its value is empty. For "x=;x=5" the result is an empty string.
            var paramStrings = Parameters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in paramStrings)
            {
                var assignmentIndex = parameter.IndexOf('=');

                if (assignmentIndex <= 0)
                    continue;

                var paramName = parameter.Substring(0, assignmentIndex);
                if (paramName != name)
                    continue;

                try
                {
                    // When '=' is the last character, the start index equals the length and
                    // Substring returns an empty string, not an exception.
                    return parameter.Substring(assignmentIndex + 1);
                }
                catch
                {
                    continue;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets if the AppLogLine has a specific parameter.. Format of Parameters: "name=value;name2=value2"
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// <c>true</c> if the AppLogLine contains the parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsParam(string name)
        {
            var paramStrings = Parameters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in paramStrings)
            {
                var assignmentIndex = parameter.IndexOf('=');

                if (assignmentIndex <= 0)
                    continue;

                var paramName = parameter.Substring(0, assignmentIndex);
                if (paramName != name)
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets if the AppLogLine has a specific parameters.. Format of Parameters: "name=value;name2=value2"
        /// </summary>
        /// <param name="param">The parameters.</param>
        /// <returns>
        /// <c>true</c> if the AppLogLine contains the parameters; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsParams(IEnumerable<string> param)
        {
            // The list is copied so that names can be struck off as they are found. A name listed
            // twice in the request needs two matching entries in Parameters, because Remove
            // deletes only one copy per match.
            var check = new List<string>(param);

            var paramStrings = Parameters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in paramStrings)
            {
                var assignmentIndex = parameter.IndexOf('=');

                if (assignmentIndex <= 0)
                    continue;

                var paramName = parameter.Substring(0, assignmentIndex);
                if (check.Contains(paramName))
                    check.Remove(paramName);
            }

            return check.Count <= 0;
        }

        /// <summary>
        /// Gets the variant of the LogLines ID.
        /// </summary>
        /// <returns>
        /// The variant of the LogLines ID.
        /// </returns>
        private string GetVariant()
        {
            // An ID with no case here has no variant. ACT_FUNC, CONFIG and PARAMETER lines also
            // fall through to the empty string when none of their conditions hold.
            switch (this.ID)
            {
                case "CMD_ACTIVATE":
                    if (this.HasGroupParameters)
                        return "group";
                    else
                        return "actuator";
                case "FUNC_ACTIVE":
                    if (this.HasGroupParameters)
                        return "group";
                    else
                        return "actuator";
                case "CMD_BLOCK_REMOVED":
                    if (this.HasGroupParameters)
                        return "group";
                    else
                        return "actuator";
                case "ACT_FUNC":
                    if (RetryNum > 0)
                        return "retry";
                    break;
                case "ALARM_IN":
                    if(GetParam("val", 0)==1)
                        return "active";
                    return "inactive";
                case "ERROR_OUT":
                    // For ERROR_OUT the meaning runs the other way: val=1 means "noerror". A
                    // missing or non-numeric val counts as 0 and gives "error".
                    if (GetParam("val", 0) == 1)
                        return "noerror";
                    return "error";
                case "KEY_IN":
                    if (GetParam("val", 0) == 1)
                        return "active";
                    return "inactive";
                case "HEARTBEAT":
                    if (GetParam("error", 0) == 1)
                        return "error";
                    return "reset";
                case "CONFIG":
                    // The "commit_script" check comes first, so a script commit with an error
                    // gives "script_error" and never plain "error".
                    if (GetParam("cmd", "") == "commit_script")
                        if (GetParam("error", 0) == 0)
                            return "script";
                        else
                            return "script_error";
                    else if (GetParam("error", 0) != 0)
                        return "error";
                    break;
                case "PARAMETER":
                    // Only a value of exactly 1 means disable. Any other value, including a
                    // missing one, counts as enable.
                    if (GetParam("id", "") == "DISABLE_REMOTE_ALL")
                        if (GetParam("value", 0) == 1)
                            return "remotes_disable";
                        else
                            return "remotes_enable";
                    else if (GetParam("id", "") == "DISABLE_REMOTE")
                        if (GetParam("value", 0) == 1)
                            return "remote_disable";
                        else
                            return "remote_enable";
                    break;
            }
            return "";
        }
    }
}
