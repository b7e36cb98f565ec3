using System;
using System.Collections.Generic;

namespace Format.Parameters
{
    /// <summary>
    /// A format parameter that is used for parsing objects according to some structure
    /// </summary>
    /// <typeparam name="T">the type of parameter to be parsed</typeparam>
    public interface IFormatParameter<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// The name of the parameter
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The actual type of the parameter's value
        /// </summary>
        FormatParameterType Type { get; set; }

        /// <summary>
        /// Marks the parameter as complex - such a parameter may wrap around other parameters and therefore consume the remaining format
        /// </summary>
        bool IsComplex { get; set; }

        /// <summary>
        /// Marks the parameter as required
        /// </summary>
        bool Required { get; set; }

        /// <summary>
        /// Marks the parameter as read only - i.e. the generator should ignore this parameter
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// The default value for the parameter
        /// </summary>
        string Default { get; set; }

        /// <summary>
        /// Parses the parameter according to it's type and sets the appropriate fields in the object
        /// </summary>
        /// <param name="obj">the object to modify according to data</param>
        /// <param name="data">the parameter's value</param>
        void Parse(ref T obj, string data);

        /// <summary>
        /// Generates the parameters value based on its type and the source object
        /// </summary>
        /// <param name="obj">the source object to reference for the parameter's value</param>
        /// <returns>the parameter's value</returns>
        string Generate(T obj);

        /// <summary>
        /// Clones the parameter, using only the fields used to parse and generate the parameter
        /// </summary>
        /// <param name="src">the source object to reference for cloning - values are only used if the parameter would actually parse the value</param>
        /// <param name="dst">the object to clone the data into</param>
        void Clone(T src, ref T dst);
    }
}
