/*
 * Reads group metadata from group XML elements and resolves each one to a group already held by
 * its BuCo parent. The ID is the only required field, and the facade and function fields are
 * optional. After parsing, facade and security groups that have no parent are attached to the
 * building group.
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
    public class GroupMetadataFormat : Format<Group>
    {
        public GroupMetadataFormat()
            : base(new XmlTokenizer("group"))
        {
            // Common to all groups
            Parameters.Add(new Parameter<Group>("ID", FormatParameterType.String));

            // Facade specific
            Parameters.Add(new Parameter<Group>("Direction", FormatParameterType.Integer) { Required = false, Default = "0" });
            Parameters.Add(new Parameter<Group>("ParentID", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Group>("FacadeID", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<Group>("FacadeLayoutString", FormatParameterType.String) { Required = false });
            Parameters.Add(new Parameter<Group>("FacadeLayoutNamesString", FormatParameterType.String) { Required = false });
            Parameters.Add(new Parameter<Group>("ControlledGroupIDs", FormatParameterType.String) { Required = false });

            // Function and facade specific
            Parameters.Add(new Parameter<Group>("X", FormatParameterType.Float) { Required = false });
            Parameters.Add(new Parameter<Group>("Y", FormatParameterType.Float) { Required = false });
            Parameters.Add(new Parameter<Group>("Width", FormatParameterType.Float) { Required = false });
            Parameters.Add(new Parameter<Group>("Height", FormatParameterType.Float) { Required = false });
        }

        /// <summary>
        /// obj is replaced only when parent is a BuCo, and FirstOrDefault leaves obj null if no
        /// group in bc.Groups has this ID. Any other parent leaves obj as it was passed.
        /// </summary>
        public override void Parsing(Dictionary<string, string> parameters, ref Group obj, object parent)
        {
            var bc = parent as BuCo;
            if (bc != null)
            {
                // The ID is read unconditionally here, so a record without it throws
                // KeyNotFoundException.
                var ID = parameters["ID"];
                obj = bc.Groups.FirstOrDefault((a) => { return a.ID == ID; });
            }
        }

        public override void Parsed(ref Group obj)
        {
            // Use building as parent for facade and security groups with no parents
            if (obj.Parent == null)
            {
                // Groups of any other type keep a null parent.
                if (obj.Type == GroupType.Facade || obj.Type == GroupType.Security)
                {
                    // This reads obj.BuCo, so the group must already be linked to its BuCo by this
                    // point.
                    obj.Parent = obj.BuCo.BuildingGroup;
                }
            }
        }
    }
}
