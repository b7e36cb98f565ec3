/*
 * Holds a named, versioned library of functions that maps to and from XML through XmlSerializer,
 * and exposes the security and comfort subsets of its function collection. Serialize writes the
 * whole object to an in-memory string, while the two Load overloads rebuild a library from a file
 * path or from an open stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Utilities;

namespace ZalnoTo.DomainModel
{
    [XmlRoot("functionlibrary", IsNullable = false)]
    public class FunctionLibrary
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlArrayItem("function", typeof(Function))]
        [XmlArray("functions")]
        public FlatTree<Function> Functions { get; set; }

        [XmlIgnore]
        public IEnumerable<Function> SecurityFunctions
        {
            get
            {
                // The filter is lazy, so each enumeration rescans Functions and picks up functions
                // added after the property was read.
                return Functions.Where(f => f.Type == FunctionType.Security);
            }
        }

        [XmlIgnore]
        public IEnumerable<Function> ComfortFunctions
        {
            get
            {
                return Functions.Where(f => f.Type == FunctionType.Comfort);
            }
        }

        [XmlIgnore]
        public Dictionary<string, List<Function>> FunctionLists
        {
            get
            {
                // A new dictionary is built on every access, and ToList copies each subset, so
                // later edits to Functions do not show up in a dictionary already fetched.
                return new Dictionary<string, List<Function>>() {
                    { "Security Functions", SecurityFunctions.ToList() },
                    { "Comfort Functions", ComfortFunctions.ToList() }
                };
            }
        }

        public FunctionLibrary()
        {
            // Starting with an empty collection lets the filter properties run on a newly
            // constructed library without a null check.
            Functions = new FlatTree<Function>();
        }

        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FunctionLibrary));
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, this);
            // Writing leaves the position at the end of the stream, so without this rewind
            // ReadToEnd would return an empty string.
            stream.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        public static FunctionLibrary Load(string fname)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FunctionLibrary));
                TextReader textReader = File.OpenText(fname);
                FunctionLibrary lib = (FunctionLibrary)serializer.Deserialize(textReader);
                textReader.Close();
                return lib;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static FunctionLibrary Load(Stream file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FunctionLibrary));
            FunctionLibrary lib = (FunctionLibrary)serializer.Deserialize(file);
            // The caller's stream is closed here, so the caller cannot read it again after
            // loading.
            file.Close();
            return lib;
        }
    }
}
