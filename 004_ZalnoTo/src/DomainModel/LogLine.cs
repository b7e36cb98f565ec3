/*
 * Represents one parsed controller log entry and raises property-change notifications for
 * bindings. Setting Line splits text of the form "unixTime ID #trackId:key=value;..." into Time,
 * ID, TrackID and the Parameters dictionary, and reading Line rebuilds that text. Type, Variant
 * and the name properties are all derived from ID and that dictionary. The name properties also
 * resolve IDs against the owning Log and its BuCo when those are set. UpdateClientParameters
 * writes the resolved names back into the dictionary under Client-prefixed keys, and from then on
 * the name getters return those stored values first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Utilities;

namespace ZalnoTo.DomainModel
{
	public class LogLine : INotifyPropertyChanged
	{
		#region properties
		/// <summary>
		/// Maps a log ID to its LogLineType category. InitLogTypes fills it once, and every
		/// instance shares it.
		/// </summary>
		private static Dictionary<string, LogLineType> logTypes;
		public static Dictionary<string, LogLineType> LogTypes
		{
			get
			{
				// The static constructor has already filled the table, so once it is set this call
				// returns at its null check.
				InitLogTypes();
				return logTypes;
			}
		}

		// properties
		private DateTime time;
		public DateTime Time
		{
			get { return time; }
			set
			{
				time = value;
				Changed("Time");
			}
		}

		/// <summary>
		/// Seconds since the Unix epoch in UTC, derived from Time rather than stored. Setting it
		/// therefore raises "Time" from the Time setter and then "TimeStamp".
		/// </summary>
		public uint TimeStamp
		{
			get { return Timestamp.ToUnixTimestamp(Time, useUTC: true); }
			set
			{
				Time = Timestamp.FromUnixTimestamp(value, useUTC: true);
				Changed("TimeStamp");
			}
		}

		// ID of the log e.g. "FUNC_ACTIVE" or "SENSOR_STATUS_CHANGE")
		private String id;
		public String ID
		{
			get { return id; }
			set
			{
				id = value;
				Changed("ID");
			}
		}

		private String variant;
		/// <summary>
		/// GetVariant computes the value on first read and it is then cached, an empty string
		/// included. Later changes to ID or Parameters do not recompute it.
		/// </summary>
		public String Variant { get { if (variant == null) { variant = GetVariant(); } return variant; } }

		private LogLineClientMessageDelegate clientMessageGenerator;
		public LogLineClientMessageDelegate ClientMessageGenerator
		{
			get { return clientMessageGenerator; }
			set
			{
				// Only a different delegate clears the cached ClientMessage, so the next read
				// regenerates it with the new generator. Assigning the same delegate again does
				// nothing.
				if(clientMessageGenerator != value)
				{
					clientMessageGenerator = value;
					Changed("ClientMessageGenerator");

					clientMessage = null;
					Changed("ClientMessage");
				}
			}
		}

		private String clientMessage;
		public String ClientMessage {
			get {
				if(clientMessage == null && ClientMessageGenerator != null)
				{
					// Assigning through the property rather than the field raises "ClientMessage"
					// the first time a message is generated. If the generator returns null, it is
					// called again on every read.
					ClientMessage = ClientMessageGenerator(this);
				}
				return clientMessage;
			}
			set
			{
				if(clientMessage != value)
				{
					clientMessage = value;
					Changed("ClientMessage");
				}
			}
		}

		private uint trackID;
		public uint TrackID
		{
			get { return trackID; }
			set
			{
				trackID = value;
				Changed("TrackID");
			}
		}

		private Log log;
		public Log Log
		{
			get { return log; }
			set
			{
				log = value;
				Changed("Log");
			}
		}

		// log line message parameters, depends on the log/message e.g. FUNCGROUP_ACTIVE group_id=BuCo_ZoneB
		public String ParameterString
		{
			get
			{

				// Returns an empty string when Parameters has been set to null.
				if (Parameters == null) return "";

				string s = "";
				// Each pair is written as "key=value;", so {group_id: G1, prio: 2} gives
				// "group_id=G1;prio=2;" in the dictionary's enumeration order, which the setter
				// reads back.
				foreach (var param in Parameters)
				{
					s += $"{param.Key}={param.Value};";
				}
				return s;
			}
			set
			{
				// Parsing always starts a fresh dictionary. A pair is stored only when the next
				// accepted key or the end of the input arrives, so later text without '=' can
				// still join the pending value.
				parameters = new Dictionary<string, string>();
				string lastKey = null;
				string lastValue = "";

				// Leading whitespace is trimmed, and empty segments between consecutive ';' are
				// dropped by the split.
				var paramString = value.TrimStart();
				foreach (var param in paramString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var index = param.IndexOf('=');
					// A segment without '=' is appended to the pending value with its ';'
					// separator lost. For example, "group_id=G1;part two;x=1" yields
					// group_id="G1part two" and x="1".
					if(index < 0)
					{
						// no '=' found, concatenate string to last value
						lastValue += param;
					}
					else
					{
						// key/value pair
						if (!string.IsNullOrEmpty(lastKey))
							parameters[lastKey] = lastValue;

						// The key is the text before the first '=', so "a=b=c" gives key "a" and
						// value "b=c". It is accepted when AlphaNumeric, with '_' allowed, returns
						// a string as long as the key itself.
						string key = param.Substring(0, index);
						// When the key is rejected, the whole segment, '=' included, joins the
						// pending value. The previous key was stored just above, but it is stored
						// again later with the longer value.
						if (StringExtensions.AlphaNumeric(key, additionalAllowedChars: "_").Length == key.Length)
						{
							// well formed param string
							lastKey = key;
							lastValue = param.Substring(index + 1);
						}
						else
						{
							// not well formed param pair, concatenate
							lastValue += param;
						}
					}
				}
				// Text with no accepted key at all is kept under "msg", so "boot done" gives
				// msg="boot done". An empty input, or one made only of ';', leaves the dictionary
				// empty.
				if(lastKey != null)
				{
					parameters[lastKey] = lastValue; // store last key value pair
				}
				else if(!string.IsNullOrEmpty(lastValue)) { // save last value if no key was set
					parameters["msg"] = lastValue;
				}
				Changed("ParameterString");
				Changed("Parameters");
			}
		}

		private Dictionary<String, String> parameters;  // read from native log.
		public Dictionary<String, String> Parameters
		{
			get { return parameters; }
			set
			{
				// Stores the given dictionary itself, and the cached Variant and ClientMessage are
				// not reset.
				parameters = value;
				Changed("Parameters");
				Changed("ParameterString");
			}
		}

		public Boolean HasAllCommandParameters
		{
			get
			{
				
				// True when all five keys read by GetCommandParameters are present; their values
				// are not checked here.
				return parameters.Keys.ContainsAll(new string[] { "func_id", "group_id", "cmd_type", "owner", "prio" });
			}
		}

		public Boolean HasActuatorParameter
		{
			get
			{
				// Both the key and a non-empty value are required, so "actuator_id=" counts as
				// absent.
				return parameters.Keys.Contains("actuator_id") && !String.IsNullOrEmpty(parameters["actuator_id"]);
			}
		}

		public Boolean HasGrouprParameter
		{
			get
			{
				// Follows the same rule as HasActuatorParameter, so an empty group_id counts as
				// absent. GetVariant uses this check to choose "group".
				return parameters.Keys.Contains("group_id") && !String.IsNullOrEmpty(parameters["group_id"]);
			}
		}

		public int RetryNum
		{
			get
			{
				// A missing or non-numeric "retry" both give 0: "retry=x" gives 0 and "retry=3"
				// gives 3.
				if(parameters.Keys.Contains("retry"))
				{
					int r = 0;
					int.TryParse(parameters["retry"], out r);
					return r;
				}
				else
				{
					return 0;
				}
			}
		}

		#endregion

		#region constructors
		public LogLine()
		{
			// Starts with an empty dictionary so the parameter-based getters can be read before
			// anything is parsed.
			parameters = new Dictionary<string, string>();
		}

		public LogLine(String line)
		{
			// Parsing goes through the Line setter, which also creates the parameter dictionary
			// through ParameterString.
			Line = line;
		}
		#endregion

		static LogLine()
		{
			// Fills the type table before any instance exists, so Type can read logTypes directly.
			InitLogTypes();

		}

		/// <summary>
		/// Freezes the names that can be resolved right now into Client-prefixed parameter keys.
		/// They then travel with the serialized line, and the name getters return them even without
		/// a Log or BuCo. Existing keys are never overwritten, and writes go straight to the
		/// dictionary without change notifications.
		/// </summary>
		public void UpdateClientParameters()
		{
			if (parameters == null) return;

			// "Unknown" is what FunctionNameAndAlias returns when no function is found, so it is
			// not stored.
			if (!parameters.Keys.Contains("ClientFunctionName") && this.FunctionNameAndAlias != null && this.FunctionNameAndAlias != "Unknown")
			{
				parameters["ClientFunctionName"] = this.FunctionNameAndAlias;
			}

			// For the remaining names, null means neither a Client key nor an ID parameter was
			// found, and then nothing is stored.
			if (!parameters.Keys.Contains("ClientGroupName") && this.GroupName != null)
			{
				parameters["ClientGroupName"] = this.GroupName;
			}

			if (!parameters.Keys.Contains("ClientActuatorName") && this.ActuatorName != null)
			{
				parameters["ClientActuatorName"] = this.ActuatorName;
			}

			if (!parameters.Keys.Contains("ClientSensorName") && this.SensorName != null)
			{
				parameters["ClientSensorName"] = this.SensorName;
			}

			if (!parameters.Keys.Contains("ClientRemoteName") && this.RemoteName != null)
			{
				parameters["ClientRemoteName"] = this.RemoteName;
			}

			if (!parameters.Keys.Contains("ClientIPIOName") && this.IPIOName != null)
			{
				parameters["ClientIPIOName"] = this.IPIOName;
			}
		}

		/// <summary>
		/// Returns true only when every required key exists and func_id, prio and cmd_type all
		/// parse; otherwise it returns false. group_id and actuator_id are optional and stay null
		/// when missing.
		/// </summary>
		public Boolean GetCommandParameters(out String owner, out int priority, out CommandStateType type, out int func_id, out String group_id, out String actuator_id)
		{

			// default return values
			owner = null;
			// These are sentinel defaults. On a parse failure, outputs assigned before it keep
			// their parsed values. For example, a non-numeric prio leaves func_id and actuator_id
			// filled while priority stays int.MaxValue.
			priority = int.MaxValue;
			type = CommandStateType.Error;
			func_id = int.MinValue;
			group_id = null;
			actuator_id = null;

			try
			{
				if (HasAllCommandParameters)
				{
					// parse
					func_id = int.Parse(parameters["func_id"]);
					parameters.TryGetValue("actuator_id", out actuator_id);
					priority = int.Parse(parameters["prio"]);
					parameters.TryGetValue("group_id", out group_id);
					// cmd_type must be a CommandStateType member name (case-sensitive) or a
					// numeric value. Anything else makes Enum.Parse throw, the catch swallows it
					// and the method returns false.
					type = (CommandStateType)Enum.Parse(typeof(CommandStateType), parameters["cmd_type"]);
					owner = parameters["owner"];
					return true;
				}
			}
			catch { }

			return false;
		}

		public int GetParam(string key, int defaultValue)
		{
			int value = defaultValue;
			String sVal;
			// A missing key and a non-integer value both yield defaultValue; int.TryParse sets
			// value to 0 on failure, hence the reset. So GetParam("prio", 5) with prio=abc returns
			// 5.
			if (Parameters.TryGetValue(key, out sVal))
			{
				if (!int.TryParse(sVal, out value))
					value = defaultValue;
			}
			return value;
		}

		public string GetParam(string key, string defaultValue)
		{
			string value = defaultValue;
			// TryGetValue sets value to null when the key is missing, so the default is restored
			// here. GetParam(key, null) therefore returns null for absent keys, which the name
			// getters test for.
			if (!Parameters.TryGetValue(key, out value))
				value = defaultValue;
			return value;
		}

		private string GetVariant()
		{
			// For the three command and function IDs, returns "group" when group_id is non-empty
			// and "actuator" otherwise. ACT_FUNC gives "retry" when retry is above 0, and all
			// other cases give an empty string.
			switch (this.ID)
			{
				case "CMD_ACTIVATE":
					if (HasGrouprParameter)
					{
						return "group";
					}
					else
					{
						return "actuator";
					}
				case "FUNC_ACTIVE":
					if (HasGrouprParameter)
					{
						return "group";
					}
					else
					{
						return "actuator";
					}
				case "CMD_BLOCK_REMOVED":
					if (HasGrouprParameter)
					{
						return "group";
					}
					else
					{
						return "actuator";
					}
				case "ACT_FUNC":
					if (RetryNum > 0)
					{
						return "retry";
					}
					else
					{
						return "";
					}
				default:
					return "";
			}
		}

		private static void InitLogTypes()
		{
			// The table is filled lazily and only once. Dictionary.Add throws on a repeated key,
			// so every ID added below must be unique.
			if (LogLine.logTypes != null)
				return;
			LogLine.logTypes = new Dictionary<string, LogLineType>();

			LogLine.logTypes.Add("INIT_IPIO", LogLineType.System);
			LogLine.logTypes.Add("INIT_BUCO", LogLineType.System);
			LogLine.logTypes.Add("NEW_LOG", LogLineType.System);
			LogLine.logTypes.Add("CLIENT_DISCONNECTED", LogLineType.System);
			LogLine.logTypes.Add("CLIENT_CONNECTED", LogLineType.System);
			LogLine.logTypes.Add("KEY_IN_ACTIVE", LogLineType.System);
			LogLine.logTypes.Add("KEY_IN_INACTIVE", LogLineType.System);
			LogLine.logTypes.Add("CRASH", LogLineType.System);
			LogLine.logTypes.Add("CONFIG", LogLineType.System);
			LogLine.logTypes.Add("CONFIG_SCRIPT", LogLineType.System);
			LogLine.logTypes.Add("PARAMETER_REMOTES_DISABLE", LogLineType.System);
			LogLine.logTypes.Add("PARAMETER_REMOTES_ENABLE", LogLineType.System);
			LogLine.logTypes.Add("PARAMETER_REMOTE_DISABLE", LogLineType.System);
			LogLine.logTypes.Add("PARAMETER_REMOTE_ENABLE", LogLineType.System);
			LogLine.logTypes.Add("FW_UPGRADE_START", LogLineType.System);
			LogLine.logTypes.Add("FW_UPGRADE_DONE", LogLineType.System);
			LogLine.logTypes.Add("FW_UPGRADE_PACKAGE", LogLineType.System);
			LogLine.logTypes.Add("IPIO_REBOOT_FIRMWARE_UPGRADE", LogLineType.System);
			LogLine.logTypes.Add("SCHEDULE_REBOOT", LogLineType.System);
			LogLine.logTypes.Add("CONFIG_COMMIT", LogLineType.System);
			LogLine.logTypes.Add("CONFIG_COMMIT_DONE", LogLineType.System);
			LogLine.logTypes.Add("FW_UPGRADE_BLOCKED", LogLineType.System);
			LogLine.logTypes.Add("FW_UPGRADE_ABORTED", LogLineType.System);

			LogLine.logTypes.Add("SENSOR_STATUS_CHANGE", LogLineType.Error);
			LogLine.logTypes.Add("SENSOR_STATUS_CHANGE_TO_OK", LogLineType.ErrorReset);
			LogLine.logTypes.Add("SENSORBOX_READERROR", LogLineType.Error);
			LogLine.logTypes.Add("ERROR_OUT", LogLineType.Error);
			LogLine.logTypes.Add("ACT_FUNC_GROUP_FAIL", LogLineType.Error);
			LogLine.logTypes.Add("ACT_FUNC_FAIL_ABORT", LogLineType.Error);
			LogLine.logTypes.Add("ACT_FUNC_FAIL", LogLineType.Error);
			LogLine.logTypes.Add("ALARM_IN_ACTIVE", LogLineType.Error);
			LogLine.logTypes.Add("ALARM_IN_INACTIVE", LogLineType.ErrorReset);
			LogLine.logTypes.Add("ERROR_OUT_ERROR", LogLineType.Error);
			LogLine.logTypes.Add("ERROR_OUT_NOERROR", LogLineType.ErrorReset);
			LogLine.logTypes.Add("HEARTBEAT_ERROR", LogLineType.Error);
			LogLine.logTypes.Add("HEARTBEAT_RESET", LogLineType.ErrorReset);
			LogLine.logTypes.Add("CONFIG_ERROR", LogLineType.Error);
			LogLine.logTypes.Add("CONFIG_SCRIPT_ERROR", LogLineType.Error);
			LogLine.logTypes.Add("MAJOR_ERROR", LogLineType.Error);

			LogLine.logTypes.Add("FUNCGROUP_ACTIVE", LogLineType.Function);
			LogLine.logTypes.Add("FUNCGROUP_INACTIVE", LogLineType.Function);
			LogLine.logTypes.Add("FUNCGROUP_REMOTE_ACTIVE", LogLineType.Function);
			LogLine.logTypes.Add("CMD_BLOCK_REMOVED_GROUP", LogLineType.Function);
			LogLine.logTypes.Add("CMD_BLOCK_REMOVED_ACTUATOR", LogLineType.Function);
			LogLine.logTypes.Add("FUNC_ACTIVE_GROUP", LogLineType.Function);
			LogLine.logTypes.Add("FUNC_ACTIVE_ACTUATOR", LogLineType.Function);

			LogLine.logTypes.Add("CMD_ACTIVATE_ACTUATOR", LogLineType.Actuator);
			LogLine.logTypes.Add("CMD_ACTIVATE_GROUP", LogLineType.Actuator);
			LogLine.logTypes.Add("CMD_OVERRIDE", LogLineType.Actuator);
			LogLine.logTypes.Add("CMD_EXPIRED", LogLineType.Actuator);
			LogLine.logTypes.Add("ACT_FUNC", LogLineType.Actuator);
			LogLine.logTypes.Add("ACT_FUNC_RETRY", LogLineType.Actuator);
			LogLine.logTypes.Add("ACT_FUNC_GROUP", LogLineType.Actuator);
			LogLine.logTypes.Add("FIRE", LogLineType.Actuator);
			LogLine.logTypes.Add("KEYLOCK", LogLineType.Actuator);
			LogLine.logTypes.Add("ACT_BLOCKED", LogLineType.Actuator);
			LogLine.logTypes.Add("ACT_BLOCKED_GROUP", LogLineType.Actuator);
			LogLine.logTypes.Add("FUNC_REMOTE_ACTIVE", LogLineType.Actuator);

			LogLine.logTypes.Add("LED", LogLineType.Debug);
			LogLine.logTypes.Add("SENSORBOX_INITIATED", LogLineType.Debug);
			LogLine.logTypes.Add("DBFILE", LogLineType.Debug);
			LogLine.logTypes.Add("SERIALIO", LogLineType.Debug);
			LogLine.logTypes.Add("RRDMON", LogLineType.Debug);
			LogLine.logTypes.Add("RRDADD", LogLineType.Debug);
		}

		#region Line scheme parsing (serialize/deserialize to [GMT-UnixTS ID:param=key...]
		public String Line
		{
			get
			{
				// Serializes as "unixTime ID #trackId:params", for example "1500000000 FUNC_ACTIVE
				// #7:group_id=G1;".
				if (TrackID >= 0)
					return $"{TimeStamp} {ID} #{TrackID}:{ParameterString}";
				else
					return $"{TimeStamp} {ID}:{ParameterString}";

			}
			set
			{
				// Only the text before the first ':' is the header, so colons inside parameter
				// values survive. The value must contain a ':', because IndexOf returning -1 makes
				// Substring throw.
				string[] firstblock = value.Substring(0, value.IndexOf(':')).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); // before ':' expect formating like [GMT-UnixTS ID #TrackID]
				uint time;
				// For example, "1500000000 FUNC_ACTIVE #7:group_id=G1" gives TimeStamp 1500000000,
				// ID FUNC_ACTIVE, TrackID 7 and group_id=G1. A missing or non-numeric field falls
				// back to 0, or to "UNKNOWN" for the ID.
				if (firstblock.Count() >= 1 && uint.TryParse(firstblock[0], out time))
				{
					TimeStamp = time;
				}
				else
				{
					TimeStamp = 0; // 0 for debugging
				}
				if (firstblock.Count() >= 2 && !String.IsNullOrEmpty(firstblock[1]))
				{
					ID = firstblock[1];
				}
				else
				{
					ID = "UNKNOWN";
				}
				// The track token must start with '#'. All leading '#' characters are trimmed
				// before parsing, and the time variable is reused as the parse target.
				if (firstblock.Count() >= 3 && firstblock[2].StartsWith("#") && uint.TryParse(firstblock[2].TrimStart(new char[] { '#' }), out time))
				{
					TrackID = time;
				}
				else
				{
					TrackID = 0;
				}
				// Assigned last, so the parameter change notifications follow those of the header
				// fields.
				ParameterString = value.Substring(value.IndexOf(':') + 1);
			}
		}
		#endregion

		#region Server side association
		public LogLineType Type
		{
			get
			{
				// IDs missing from the table, including "UNKNOWN" from an unparsable header, are
				// reported as System. A null ID makes TryGetValue throw.
				LogLineType t = LogLineType.System;
				if (logTypes.TryGetValue(this.ID, out t))
					return t;
				return LogLineType.System;
			}
		}


		public Function Function
		{
			get
			{
				// Without an owning Log there is nothing to resolve against, so null is returned.
				if (log == null) return null;
				return log.GetDirectlyAssociatedFunction(this);
			}
		}

		public IEnumerable<Group> Groups
		{
			get
			{
				if (log == null) return null;
				return log.GetDirectlyAssoiatedGroups(this);
			}
		}

		/// <summary>
		/// Returns the ClientFunctionName parameter if set, the formatted name+alias of the function formatted like BuCo does,
		/// or "Unknown"
		/// </summary>
		public String FunctionNameAndAlias
		{
			get
			{
				// A stored ClientFunctionName wins over the live lookup. Otherwise, Name "Pump"
				// with Alias "P1" gives "Pump P1", and an empty alias gives just "Pump".
				if (parameters.Keys.Contains("ClientFunctionName"))
				{
					return parameters["ClientFunctionName"];
				}

				Function f = this.Function;
				if (f != null)
				{
					return f.Name + (String.IsNullOrEmpty(f.Alias) ? "" : " " + f.Alias);
				}
				return "Unknown";
			}
		}

		/// <summary>
		/// Returns the group_id from function or the group_id parameter
		/// </summary=
		public String GroupName
		{
			get
			{

				// Lookup order is the stored ClientGroupName, then the function's Owner, then a
				// non-empty group_id parameter.
				if (parameters.Keys.Contains("ClientGroupName"))
				{
					return parameters["ClientGroupName"];
				}

				String groupID = null;
				var f = this.Function;

				if (f != null)
				{
					groupID = f.Owner;
				}
				else if (HasGrouprParameter)
				{
					groupID = parameters["group_id"];
				}

				// The ID becomes the group's Name only when the Log has a BuCo containing a
				// matching group. Otherwise the raw ID, or null, is returned.
				if (groupID != null && this.log != null && this.log.BuCo != null)
				{
					Group group = log.BuCo.Groups.FirstOrDefault(g => g.ID == groupID);
					if (group != null)
						return group.Name;
				}
				return groupID;
			}
		}


		/// <summary>
		/// Returns the actuator_id param
		/// </summary=
		public String ActuatorName
		{
			get
			{
				if (parameters.Keys.Contains("ClientActuatorName"))
				{
					return parameters["ClientActuatorName"];
				}

				String act_id = GetParam("actuator_id", null);

				if (act_id != null)
				{
					if (this.log != null)
					{
						// The null-conditional operator lets a Log without a BuCo fall through to
						// the raw actuator_id.
						var actuator = this.log.BuCo?.Actuators.FirstOrDefault((a) => a.ID == act_id);
						if (actuator != null)
							return actuator.Name;
					}

					return act_id;
				}
				return null;
			}
		}


		/// <summary>
		/// Returns the sensor_id of the parameter if there is one
		/// </summary=
		public String SensorName
		{
			get
			{
				if (parameters.Keys.Contains("ClientSensorName"))
				{
					return parameters["ClientSensorName"];
				}

				String sensorID = GetParam("sensor_id", null);

				// Follows the same pattern as GroupName: a stored Client key first, then the ID
				// parameter mapped to a name through BuCo, else the raw ID.
				if (sensorID != null && log != null && log.BuCo != null)
				{
					Sensor sensor = log.BuCo.Sensors.FirstOrDefault(s1 => s1.ID == sensorID);
					if (sensor != null)
						return sensor.Name;
				}
				return sensorID;
			}
		}



		/// <summary>
		/// Returns the remote_id of the parameter if there is one
		/// </summary=
		public String RemoteName
		{
			get
			{
				if (parameters.Keys.Contains("ClientRemoteName"))
				{
					return parameters["ClientRemoteName"];
				}

				String remoteID = GetParam("remote_id", null);
				// The "remote" key is used only when "remote_id" is absent.
				remoteID = remoteID ?? GetParam("remote", null);

				if (remoteID != null && log != null && log.BuCo != null)
				{
					Remote remote = log.BuCo.Remotes.FirstOrDefault(r => r.ID == remoteID);
					if (remote != null)
						return remote.Name;
				}
				return remoteID;
			}
		}



		/// <summary>
		/// Returns the ipio_id of the parameter if there is one
		/// </summary=
		public String IPIOName
		{
			get
			{
				if (parameters.Keys.Contains("ClientIPIOName"))
				{
					return parameters["ClientIPIOName"];
				}

				String ipioID = GetParam("ipio_id", null);

				// When the BuCo has no IPIO with this ID, the raw ipio_id is returned.
				if (ipioID != null && log != null && log.BuCo != null)
				{
					IPIO ipio = log.BuCo.IPIOs.FirstOrDefault(s1 => s1.ID == ipioID);
					if (ipio != null)
						return ipio.Name;
				}
				return ipioID;
			}
		}
		#endregion

		public override string ToString()
		{
			// Returns the same text form that the Line setter accepts.
			return Line;
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		// This method is called by the Set accessor of each property.  
		private void Changed(String property)
		{
			// Copying the event to a local first means a handler removed on another thread between
			// the check and the call cannot cause a null invocation.
			var pc = PropertyChanged;
			if (pc != null)
			{
				pc(this, new PropertyChangedEventArgs(property));
			}
		}
		#endregion
	}
}
