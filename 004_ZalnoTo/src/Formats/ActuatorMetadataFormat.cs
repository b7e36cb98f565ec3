/*
 * Maps actuator metadata between an XML element named "actuator" and Actuator objects, declaring
 * which fields are read and written and which are optional or have defaults. Parsing does not
 * create actuators. In normal mode it swaps the incoming object for the actuator that the parent
 * BuCo already holds under the parsed ID, so that actuator must exist before parsing. In copy mode
 * it keeps the object it was given and overwrites the parsed ID with that object's own ID.
 */
using System;
using System.Collections.Generic;
using Format;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// Format for actuator metadata
	/// </summary>
	public class ActuatorMetadataFormat : Format<Actuator>
	{
		/// <summary>
		/// Selects between the two Parsing branches; it is false unless the bool constructor sets
		/// it.
		/// </summary>
		private bool copy;
		
		public ActuatorMetadataFormat() : base(new XmlTokenizer("actuator"))
		{
			Parameters.Add(new Parameter<Actuator>("ID", FormatParameterType.String));
			Parameters.Add(new Parameter<Actuator>("FacadeRow", FormatParameterType.Numeric));
			Parameters.Add(new Parameter<Actuator>("FacadeColumn", FormatParameterType.Numeric));
			Parameters.Add(new Parameter<Actuator>("FacadeName", FormatParameterType.String) { Required = false });
			// The two-name overload binds the external name LinkedOpenings to the
			// LinkedOpeningsString member. It is optional, and an empty string is its default.
			Parameters.Add(new Parameter<Actuator>("LinkedOpenings", "LinkedOpeningsString", FormatParameterType.String) { Required = false, Default = "" });
			Parameters.Add(new Parameter<Actuator>("Floor", FormatParameterType.String) { Default = "" });
			Parameters.Add(new Parameter<Actuator>("Direction", FormatParameterType.Numeric) { IsReadOnly = true, Required = false });
			Parameters.Add(new Parameter<Actuator>("X", FormatParameterType.Decimal) { Required = false });
			Parameters.Add(new Parameter<Actuator>("Y", FormatParameterType.Decimal) { Required = false });
			Parameters.Add(new Parameter<Actuator>("Angle", FormatParameterType.Decimal) { Required = false });
			Parameters.Add(new Parameter<Actuator>("Width", FormatParameterType.Decimal) { Required = false });
			Parameters.Add(new Parameter<Actuator>("Height", FormatParameterType.Decimal) { Required = false });
			Parameters.Add(new Parameter<Actuator>("OnFloorPlan", FormatParameterType.Boolean) { Required = false, Default = "false" });
			Parameters.Add(new Parameter<Actuator>("EndProduct", FormatParameterType.Numeric) { Required = false });
			Parameters.Add(new Parameter<Actuator>("Room", FormatParameterType.String) { Required = false });
			Parameters.Add(new Parameter<Actuator>("IsReleased", FormatParameterType.Boolean) { Default = "0", Required = false });
			Parameters.Add(new Parameter<Actuator>("IsInside", FormatParameterType.Boolean) { Required = false, Default = "false" });
			Parameters.Add(new Parameter<Actuator>("FloorPlan", FormatParameterType.String) { Required = false });
		}
		
		/// <summary>
		/// Runs the parameterless constructor first, so both constructors declare the same
		/// parameter list.
		/// </summary>
		public ActuatorMetadataFormat(bool copy) : this()
		{
			this.copy = copy;
		}
		
		/// <summary>
		/// Callback function for parsing
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="obj"></param>
		/// <param name="parent"></param>
		public override void Parsing(Dictionary<string, string> parameters, ref Actuator obj, object parent)
		{
			// The parent is expected to be the BuCo that owns the actuators. With any other parent
			// the cast yields null, and only the copy branch avoids using it.
			BuCo buco = parent as BuCo;
			
            if (!copy)
            {
                // ID is a required parameter, so it is expected in the dictionary. A missing key
                // would make the indexer throw.
                string id = parameters["ID"];
                // Replaces whatever object was passed in with the BuCo's own actuator for that ID.
                obj = buco.Actuators[id];
            }
            else
            {
                // The copy keeps its own identity: the ID read from the data is discarded in
                // favour of obj.ID.
                parameters["ID"] = obj.ID;
            }
		}
	}
}
