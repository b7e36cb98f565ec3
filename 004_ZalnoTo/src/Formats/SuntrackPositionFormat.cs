/*
 * Maps a SuntrackPosition to an XML element named suntrackpositions that carries an ID, a Name and
 * six Int32 limits. Entries without an ID use their Name as the ID.
 */
using System;
using System.Collections.Generic;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  /// <summary>
  /// Suntrack Positions
  /// </summary>
  public class SuntrackPositionFormat : Format<SuntrackPosition>
  {
    #region constructors
    public SuntrackPositionFormat() : base(new XmlTokenizer("suntrackpositions"))
    {
      Parameters.Add(new Parameter<SuntrackPosition>("ID", FormatParameterType.String));
      Parameters.Add(new Parameter<SuntrackPosition>("Name", FormatParameterType.String));

      Parameters.Add(new Parameter<SuntrackPosition>("MaximumPosition", FormatParameterType.Int32));
      Parameters.Add(new Parameter<SuntrackPosition>("MaximumAngle", FormatParameterType.Int32));
      Parameters.Add(new Parameter<SuntrackPosition>("MinimumPositionMove", FormatParameterType.Int32));
      Parameters.Add(new Parameter<SuntrackPosition>("MinimumAngleMove", FormatParameterType.Int32));
      Parameters.Add(new Parameter<SuntrackPosition>("UnsupportedPosition", FormatParameterType.Int32));
      Parameters.Add(new Parameter<SuntrackPosition>("UnsupportedAngle", FormatParameterType.Int32));
    }
    #endregion

    #region methods
    public override void Parsing(Dictionary<string, string> parameters, ref SuntrackPosition obj)
    {
      // If the ID key is missing, Name's text is copied in, e.g. {Name = "A"} becomes {ID = "A",
      // Name = "A"}. If Name is missing too, the Dictionary indexer throws KeyNotFoundException.
      // An ID that is present, even an empty one, is kept.
      if (!parameters.ContainsKey("ID"))
      {
        parameters["ID"] = parameters["Name"];
      }
      // Runs after the ID is filled, so base.Parsing always receives a dictionary that holds an
      // ID.
      base.Parsing(parameters, ref obj);
    }
    #endregion
  }
}
