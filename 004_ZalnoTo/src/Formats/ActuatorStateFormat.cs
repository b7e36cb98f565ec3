using System;
using System.Linq;
using System.Collections.Generic;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;
using Utilities;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// The actuator state format can encode the actuator response message state body into an actuator state model object.
	/// </summary>
	public class ActuatorStateFormat : Format<ActuatorState>
	{
		/// <summary>
		/// Construct the actuator state format.
		/// </summary>
		public ActuatorStateFormat()
			: base(new NameValueTokenizer(), new HexEscapeValueConverter())
		{
			// remainingtime and commandage arrive as unsigned integers and are turned into
			// TimeSpan values, with the reverse conversion used when generating.
			GenericTypeConverter converter = new GenericTypeConverter();
			converter.Converters.Add(new KeyValuePair<Type, Type>(typeof(uint), typeof(TimeSpan)), BuCoConverters.LongWordToTimeSpan);
			converter.Converters.Add(new KeyValuePair<Type, Type>(typeof(TimeSpan), typeof(uint)), BuCoConverters.TimeSpanToLongWord);
			this.Parameters.Add(new Parameter<ActuatorState>("actuator_id", "ActuatorID", FormatParameterType.String));
			// Every state field is optional and defaults to "0", so a partial update yields zeros
			// for any field it leaves out.
			this.Parameters.Add(new Parameter<ActuatorState>("remainingtime", "TimeLeft", FormatParameterType.UnsignedInteger, converter) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("targetposition", "TargetPosition", FormatParameterType.Integer) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("currentposition", "CurrentPosition", FormatParameterType.Integer) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("targetangle", "TargetAngle", FormatParameterType.Integer) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("currentangle", "CurrentAngle", FormatParameterType.Integer) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("commandage", "CommandAge", FormatParameterType.UnsignedInteger, converter) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("status", "Status", FormatParameterType.Integer) { Required = false, Default = "0" });
			this.Parameters.Add(new Parameter<ActuatorState>("speed", "Speed", FormatParameterType.Integer) { Required = false, Default = "0" });
		}

		/// <summary>
		/// A reference to a bucosynchro
		/// </summary>
		public IBuCoStateMonitor Monitor { get; set; }

		/// <summary>
		/// Act on the data before it is parsed.
		/// </summary>
		/// <param name="parameters">The parameter key-value page.</param>
		/// <param name="obj">Reference to parse the object into.</param>
		public override void Parsing(Dictionary<string, string> parameters, ref ActuatorState obj)
		{
			// Without "actuator_id" no state is produced and the result is null, so callers must
			// handle null.
			if (!parameters.Keys.Contains("actuator_id"))
			{
				obj = null;
				return;
			}
			if (Monitor != null)
			{
				// With a monitor, the parsed values are written into the monitor's object for this
				// actuator, merging live state into what it already holds, rather than into a new
				// object.
				obj = Monitor.GetActuatorState(parameters["actuator_id"]);
			}
			else
			{
				obj = new ActuatorState(parameters["actuator_id"]);
			}
			base.Parsing(parameters, ref obj);
		}

		/// <summary>
		/// Act on the data after it is parsed.
		/// </summary>
		/// <param name="obj">The parsed object.</param>
		public override void Parsed(ref ActuatorState obj)
		{
			// Stamped with local time when parsing ends, so this records when the state was
			// received, not a time sent in the message.
			obj.Time = DateTime.Now;
			base.Parsed(ref obj);
		}
	}
}
