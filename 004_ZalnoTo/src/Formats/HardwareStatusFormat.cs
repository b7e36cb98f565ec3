/*
 * Describes the name/value fields of a hardware status record and ties each parsed record to the
 * hardware it belongs to. The constructor registers the fields, with the error code mapped between
 * Int32 and HardwareStatus.Error through BuCoConverters. Parsing then chooses the HardwareStatus
 * instance the record is parsed into.
 */
#region using

using System.Collections.Generic;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;
using Format;
using Format.Converters;
using Format.Tokenizers;
using Format.Parameters;
using System;
using System.Linq;
using Utilities;

#endregion

namespace ZalnoTo.Formats
{
    public class HardwareStatusFormat : Format<HardwareStatus>
    {
        public HardwareStatusFormat() : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            // Registered in both directions so the error field can be read as an enum and written
            // back as a number.
            GenericTypeConverter BuCoErrorConverter = new GenericTypeConverter();
            BuCoErrorConverter.Converters.Add(new KeyValuePair<Type, Type>(typeof(Int32), typeof(HardwareStatus.Error)), BuCoConverters.IntToHardwareErrorType);
            BuCoErrorConverter.Converters.Add(new KeyValuePair<Type, Type>(typeof(HardwareStatus.Error), typeof(Int32)), BuCoConverters.HardwareErrorTypeToInt);

            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Name, name: "hardware_id", propertyName: "HardwareID"));
            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Boolean, name: "port_initiated", propertyName: "PortInitiated") { Default = "0", Required = false });
            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Boolean, name: "hw_initiated", propertyName: "HardwareInitiated") { Default = "0", Required = false });
            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Word, name: "busy_time", propertyName: "BusyTime") { Default = "0", Required = false });
            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Word, name: "expected_busy_time", propertyName: "ExpectedBusyTime") { Default = "0", Required = false });
            Parameters.Add(new Parameter<HardwareStatus>(type: FormatParameterType.Integer, name: "error", propertyName: "Status", converter: BuCoErrorConverter) { Default = "0", Required = false });
        }

        /// <summary>
        /// parent must be a BuCo, or bf is null and bf.Hardware throws. parameters must contain
        /// "hardware_id", or the dictionary lookup throws. If the matching hardware already has a
        /// status, that instance is reused, so repeated records update one object. Otherwise a new
        /// status is created and attached to the hardware when one with that ID exists.
        /// </summary>
        public override void Parsing(Dictionary<string, string> parameters, ref HardwareStatus obj, object parent)
        {
            var bf = parent as BuCo;
            var hwid = parameters["hardware_id"];
            var hw = bf.Hardware.FirstOrDefault(h => h.ID == hwid);
            if (hw != null && hw.Status != null)
            {
                obj = hw.Status;
                return;
            }else{
                obj=new HardwareStatus(bf);
                if (hw != null)
                    hw.Status = obj;
            }
        }
    }
}
