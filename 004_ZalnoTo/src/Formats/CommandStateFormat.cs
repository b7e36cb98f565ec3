/*
 * Reads command states from hex-escaped name=value text and, when a monitor is attached, merges
 * each record into the state the monitor already holds. Parsing builds an ID from track_id and
 * actuator_id and asks the monitor for the matching state, so the base parse then writes fields
 * into that instance. Parsed stamps the time and hands the object back to the monitor. Without a
 * monitor there is no lookup and no registration, and only the base behaviour runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using Utilities;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    /// <summary>
    /// Describes the format of a command constructed from a name-value string.
    /// Command states are mapped against other parameter values so that
    /// complex objects can be correctly detected.
    /// </summary>
    public class CommandStateFormat : Format<CommandState>
    {
        /// <summary>
        /// Function monitor used to detect existing command states.
        /// </summary>
        public IBuCoStateMonitor Monitor { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandStateFormat () : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            Parameters.Add(new Parameter<CommandState>("track_id", "TrackID", FormatParameterType.Integer));
            Parameters.Add(new Parameter<CommandState>("actuator_id", "ActuatorID", FormatParameterType.String));
            Parameters.Add(new Parameter<CommandState>("line", "LineNo", FormatParameterType.Integer));
            Parameters.Add(new Parameter<CommandState>("cmd_type", "Type", FormatParameterType.Integer));
            Parameters.Add(new Parameter<CommandState>("group", "GroupID", FormatParameterType.String));
            Parameters.Add(new Parameter<CommandState>("owner", "FuncOwner", FormatParameterType.String));
            Parameters.Add(new Parameter<CommandState>("priority", "Priority", FormatParameterType.Integer));
            Parameters.Add(new Parameter<CommandState>("position", "Position", FormatParameterType.Integer));
            // The three position and angle fields are optional, and each is declared with default
            // -1 for records that leave them out.
            Parameters.Add(new Parameter<CommandState>("current_position", "CurrentPosition", FormatParameterType.Integer) { Default = "-1", Required = false });
            Parameters.Add(new Parameter<CommandState>("angle", "Angle", FormatParameterType.Integer) { Default = "-1", Required = false });
            Parameters.Add(new Parameter<CommandState>("current_angle", "CurrentAngle", FormatParameterType.Integer) { Default = "-1", Required = false });
            Parameters.Add(new Parameter<CommandState>("active", "IsActive", FormatParameterType.Boolean));
            // func_active is the only optional boolean and is declared with default 0.
            Parameters.Add(new Parameter<CommandState>("func_active", "IsFunctionActive", FormatParameterType.Boolean) { Default = "0", Required = false });
            Parameters.Add(new Parameter<CommandState>("on_time", "OnTime", FormatParameterType.Integer));
            Parameters.Add(new Parameter<CommandState>("off_time", "OffTime", FormatParameterType.Integer));
        }

        public override void Parsing(Dictionary<string, string> parameters, ref CommandState obj)
        {
            if (Monitor != null)
            {
                // track_id and actuator_id are read straight from the dictionary before
                // base.Parsing runs. A record lacking either key throws KeyNotFoundException, and
                // a non-integer track_id makes Int32.Parse throw FormatException.
                int track_id = Int32.Parse(parameters["track_id"]);
                string actuator_id = parameters["actuator_id"];
                // The lookup replaces obj before base.Parsing, so the parsed values land on the
                // monitor's instance for this ID rather than on the object the caller passed in.
                obj = Monitor.GetCommandState(CommandState.MakeCommandStateID(track_id,actuator_id));
            }
            base.Parsing(parameters, ref obj);
        }

        public override void Parsed(ref CommandState obj)
        {
            // DateTime.Now is local time and is set only after all fields have been parsed.
            obj.Time = DateTime.Now;
            if (Monitor != null)
            {
                Monitor.AddCommandState(obj);
            }
            base.Parsed(ref obj);
        }
    }
}
