using System;
using System.Collections.Generic;
using System.Linq;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    public class HardwareMetadataFormat : Format<Hardware>
    {
        public HardwareMetadataFormat()
            : base(new XmlTokenizer("hardware"))
        {
            // If a hardware description is referenced, it most likely
            // already exists
            Parameters.Add(new Parameter<Hardware>("ID",
                FormatParameterType.String));

            Parameters.Add(new Parameter<Hardware>("Use",
                FormatParameterType.Boolean));
        }

        /// <summary>
        /// This override never calls base.Parsing, so ID and Use are not assigned here.
        /// </summary>
        public override void Parsing(Dictionary<string, string> parameters, ref Hardware obj)
        {
            // If a description is referenced, check if it references a
            // existing description
            string ID = parameters["ID"];
            // Matching by ID reuses a hardware entry that is already on the BuCo; obj must already
            // be bound to a BuCo, and a missing ID key throws.
            var h = obj.BuCo.Hardware.FirstOrDefault((a) => { return a.ID == ID; });
            if (h != null)
                obj = h;
        }
    }
}
