/*
 * Maps a TimePeriod to and from an XML element named timeperiod. The name, type and weekday fields
 * are registered without Required = false; months, weekdays and a specific date are marked
 * Required = false. Before the base parsing runs, a missing ID is filled in from Name.
 */
using System;
using System.Collections.Generic;
using Format;
using Format.Tokenizers;
using ZalnoTo.DomainModel;
using Format.Parameters;
using Format.Converters;

namespace ZalnoTo.Formats
{
    public class TimePeriodFormat : Format<TimePeriod>
    {
        public TimePeriodFormat() : base(new XmlTokenizer("timeperiod"))
        {
            Parameters.Add(new Parameter<TimePeriod>("ID", FormatParameterType.String));
            Parameters.Add(new Parameter<TimePeriod>("Name", FormatParameterType.String));
            Parameters.Add(new Parameter<TimePeriod>("TypeString", FormatParameterType.String));
            Parameters.Add(new Parameter<TimePeriod>("YearlyTypeString", FormatParameterType.String));
            Parameters.Add(new Parameter<TimePeriod>("DayOfWeekString", FormatParameterType.String));
            Parameters.Add(new Parameter<TimePeriod>("DayOfWeekNum", FormatParameterType.Number));            
            Parameters.Add(new Parameter<TimePeriod>("Months", FormatParameterType.String) { Required = false });
            Parameters.Add(new Parameter<TimePeriod>("Weekdays", FormatParameterType.String) { Required = false });
            Parameters.Add(new Parameter<TimePeriod>("SpecificDate", FormatParameterType.Number) { Required = false });
        }

        public override void Parsing(Dictionary<string, string> parameters, ref TimePeriod obj)
        {
            // Example: an element with Name set to Weekend and no ID is parsed with ID Weekend. If
            // both are missing, the Name lookup throws KeyNotFoundException.
            if (!parameters.ContainsKey("ID"))
            {
                parameters["ID"] = parameters["Name"];
            }
            // The default parsing runs after the ID is filled in, so it sees the completed
            // parameters.
            base.Parsing(parameters, ref obj);
        }
        

    }
}
