using System.Linq;

using Format.Parameters;

namespace Format.Converters
{
    /// <summary>
    /// Providers value conversion
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>
        /// Converts value to specified type
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="type">the type to convert to</param>
        /// <returns>the converted value</returns>
        string ConvertTo(string value, FormatParameterType type);

        /// <summary>
        /// Converts value from a specified type
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="type">the type to convert from</param>
        /// <returns>the converted value</returns>
        string ConvertFrom(string value, FormatParameterType type);
    }
}
