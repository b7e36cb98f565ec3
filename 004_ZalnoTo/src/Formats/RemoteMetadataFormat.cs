/*
 * Maps a Remote to and from an XML element named remote, covering its ID, floor, placement and
 * floor-plan fields. The Parsing override chooses which object the parsed data belongs to.
 * Normally it is the Remote already in the owning BuCo with the same ID. In copy mode it is the
 * given object, and that object's ID replaces the parsed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;
using Utilities;

namespace ZalnoTo.Formats
{
    public class RemoteMetadataFormat : Format<Remote>
    {
        /// <summary>
        /// False unless it is set through the constructor that takes it. Only Parsing reads it.
        /// </summary>
        private bool copy;
        
        /// <summary>
        /// Chains to the parameterless constructor first, so the parameter list is built before the
        /// mode is stored.
        /// </summary>
        public RemoteMetadataFormat(bool copy)
            : this()
        {
            this.copy = copy;
        }

        public RemoteMetadataFormat()
            : base(new XmlTokenizer("remote"))
        {
            Parameters.Add(new Parameter<Remote>("ID", FormatParameterType.String));
            Parameters.Add(new Parameter<Remote>("Floor", FormatParameterType.String) { Default = "" });
            Parameters.Add(new Parameter<Remote>("Purpose", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Remote>("Owner", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Remote>("Room", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Remote>("X", FormatParameterType.Double) { Required = false });
            Parameters.Add(new Parameter<Remote>("Y", FormatParameterType.Double) { Required = false });
            Parameters.Add(new Parameter<Remote>("Width", FormatParameterType.Double) { Required = false });
            Parameters.Add(new Parameter<Remote>("Height", FormatParameterType.Double) { Required = false });
            Parameters.Add(new Parameter<Remote>("OnFloorPlan", FormatParameterType.Bool) { Required = false, Default = "false" });
            Parameters.Add(new Parameter<Remote>("SwitchID", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Remote>("FloorPlan", FormatParameterType.String) { Required = false });
        }

        public override void Parsing(Dictionary<string, string> parameters, ref Remote obj)
        {
            // Without copy, obj is replaced by the BuCo's existing Remote with a matching ID, or
            // by null when none matches; obj.BuCo must be set. With copy, the parsed ID is
            // overwritten by obj.ID, so the data keeps the target's identity.
            if (!copy)
            {
                // The Dictionary indexer throws KeyNotFoundException when the parsed data has no
                // ID.
                string id = parameters["ID"];
                obj = obj.BuCo.Remotes.FirstOrDefault(a => a.ID == id);
            }
            else
                parameters["ID"] = obj.ID;
        }
    }
}
