/*
 * Parses directory-listing entries given as hex-escaped name=value text into FileInfo objects.
 * Each entry carries either a dir key or a file key. Parsing sets the entry's Type from whichever
 * one is present and registers a matching Name parameter the first time that key is seen.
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
    /// <summary>
    /// Describes the format of the directory listing from the CMS.
    /// </summary>
    public class FileInfoFormat : Format<FileInfo>
    {
        public FileInfoFormat()
            : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            // All four fixed fields are optional: error and size default to 0, version to -1, and
            // mtime to time 0.
            Parameters.Add(new Parameter<FileInfo>("error", "Error", FormatParameterType.Integer) { Default = "0", Required = false });
            Parameters.Add(new Parameter<FileInfo>("size", "Size", FormatParameterType.Integer) { Default = "0", Required = false });
            Parameters.Add(new Parameter<FileInfo>("version", "Version", FormatParameterType.Integer) { Default = "-1", Required = false });
            Parameters.Add(new Parameter<FileInfo>("mtime", "ModifiedTimestamp", FormatParameterType.Time) { Default = "0", Required = false });
        }


        /// <summary>
        /// The parameter list is shared across calls. The first entry seen adds "dir" or "file" to
        /// it. The Type is set for every entry.
        /// </summary>
        public override void Parsing(Dictionary<string, string> parameters, ref FileInfo obj)
        {
            if (parameters.ContainsKey("dir"))
            {
                // The Any check stops a second dir parameter from being added to the shared list
                // when many directory entries are parsed.
                if (!Parameters.Any((p) => { return p.Name == "dir"; }))
                {
                    Parameters.Add(new Parameter<FileInfo>("dir", "Name", FormatParameterType.String) { Default = null, Required = false });
                }
                obj.Type = FileInfo.FileInfoType.Directory;
            }
            else
            {
                // Any entry without a dir key counts as a file, even if it has no file key either.
                if (!Parameters.Any((p) => { return p.Name == "file"; }))
                {
                    Parameters.Add(new Parameter<FileInfo>("file", "Name", FormatParameterType.String) { Default = null, Required = false });
                }
                obj.Type = FileInfo.FileInfoType.File;
            }
        }
    }
}
