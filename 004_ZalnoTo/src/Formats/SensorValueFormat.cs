/*
 * Describes the fields of a sensor reading and can take the target object from a state monitor
 * before the base class fills it in. A missing value defaults to -65535 and a missing error to 0.
 */
#region using

using ZalnoTo.DomainModel;
using Format;
using Format.Converters;
using Format.Tokenizers;

#endregion

namespace ZalnoTo.Formats
{
    public class SensorValueFormat : Format<SensorStatus>
    {
        public SensorValueFormat() : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            Parameters.Add(new Format.Parameters.Parameter<SensorStatus>(type: Format.Parameters.FormatParameterType.Name, name: "sensor_id", propertyName: "SensorID"));
            Parameters.Add(new Format.Parameters.Parameter<SensorStatus>(type: Format.Parameters.FormatParameterType.Integer, name: "value", propertyName: "Value") { Default = "-65535", Required = false });
            Parameters.Add(new Format.Parameters.Parameter<SensorStatus>(type: Format.Parameters.FormatParameterType.Word, name: "error", propertyName: "Error") { Default = "0", Required = false });
        }

        public IBuCoStateMonitor Monitor{get;set;}
        /// <summary>
        /// With a Monitor set, the object passed in is replaced by the monitor's status for the
        /// sensor ID, which must be present in parameters.
        /// </summary>
        public override void Parsing(System.Collections.Generic.Dictionary<string, string> parameters, ref SensorStatus obj)
        {
            if (Monitor != null)
            {
                obj = Monitor.GetSensorStatus(parameters["sensor_id"]);
            }
            base.Parsing(parameters, ref obj);
        }

        /// <summary>
        /// Stamps the local time at which parsing finished, before the base class's own handling.
        /// </summary>
        public override void Parsed(ref SensorStatus obj)
        {
            obj.Time = System.DateTime.Now;
            base.Parsed(ref obj);
        }
    }
}
