using System;
using System.Collections.Generic;
using System.Linq;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  /// <summary>
  /// Maps a sensor's ID and detection flag; parsing either resolves an existing sensor or fills a
  /// copy.
  /// </summary>
  public class SensorMetadataFormat : Format<Sensor>
  {
    #region variables
    private bool copy;
    #endregion

    #region constructors
    /// <summary>
    /// For metadata, parses into a new copy rather than a reference in the sensors
    /// </summary>
    public SensorMetadataFormat(bool copy) : this()
    {
      // Decides in Parsing whether the result is the given object or a sensor looked up by ID.
      this.copy = copy;
    }

    /// <summary>
    /// For id, just formats
    /// </summary>
    public SensorMetadataFormat() : base(new XmlTokenizer("sensor"))
    {
      Parameters.Add(new Parameter<Sensor>("ID", FormatParameterType.String));
      Parameters.Add(new Parameter<Sensor>("IsDetected", FormatParameterType.Bool)
        { Required = false, Default = "0" });
    }
    #endregion

    #region methods
    /// <summary>
    /// Format.Parse writes the parameter values onto obj after this step. With copy, the parsed ID
    /// is overwritten so obj keeps its own.
    /// </summary>
    public override void Parsing(Dictionary<string, string> parameters, ref Sensor obj)
    {
      if (copy)
        parameters["ID"] = obj.ID;
      else
      {
        string id = parameters["ID"];
        // Replaces obj with the first sensor of the same controller with that ID, or null if none
        // matches.
        obj = obj.BuCo.Sensors.FirstOrDefault(a => a.ID == id);
      }
    }
    #endregion
  }
}
