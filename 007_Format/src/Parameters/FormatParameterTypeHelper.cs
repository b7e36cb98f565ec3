/*
 * Maps a FormatParameterType to the CLR type that holds it, and turns a string into a boxed value
 * of that type. Cast returns null rather than throwing when the text does not parse or the type
 * has no case. GetType throws for a type with no case, such as Ignore.
 */
using System;
using System.Globalization;

using Format.Converters;

namespace Format.Parameters
{
    public static class FormatParameterTypeHelper
    {
        public static object Cast(FormatParameterType type, string value)
        {
            switch (type)
            {
                case FormatParameterType.String:
                    return value;
                case FormatParameterType.BinaryString:
                    return value;
                case FormatParameterType.IntegerString:
                    int intString;
                    // An empty string counts as 0 here, unlike Integer, where an empty string
                    // fails to parse and gives null.
                    if (int.TryParse((value == "" ? "0" : value), out intString))
                        return intString;
                    else
                        return null;
                case FormatParameterType.LongWord:
                    uint uintLong;
                    if (uint.TryParse(value, out uintLong))
                        return uintLong;
                    else
                        return null;
                case FormatParameterType.Integer:
                    int intInt;
                    if (int.TryParse(value, out intInt))
                        return intInt;
                    else
                        return null;
                case FormatParameterType.Word:
                    ushort uintWord;
                    if (ushort.TryParse(value, out uintWord))
                        return uintWord;
                    else
                        return null;
                case FormatParameterType.Byte:
                    byte uintByte;
                    if (byte.TryParse(value, out uintByte))
                        return uintByte;
                    else
                        return null;
                // Accepts "true" and "false" in any case, then falls back to any integer, where
                // only a value above zero is true. So "2" gives true, "-1" and "0" give false, and
                // "yes" gives null.
                case FormatParameterType.Boolean:
                    if (value.ToLower() == "true")
                        return true;
                    else if (value.ToLower() == "false")
                        return false;
                    else
                    {
                        if (int.TryParse(value, out intString))
                            return intString > 0;
                        else
                            return null;
                    }
                case FormatParameterType.Double:
                    double dbl;
                    // Parsed with the invariant culture so that a period is the decimal separator
                    // and "1.5" gives 1.5; the integer cases above use the current culture.
                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out dbl))
                        return dbl;
                    else
                        return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shares its cases with Cast, so a non-null value returned by Cast has the type given here
        /// for the same FormatParameterType.
        /// </summary>
        public static Type GetType(FormatParameterType type)
        {
            switch (type)
            {
                case FormatParameterType.String:
                    return typeof(string);
                case FormatParameterType.BinaryString:
                    return typeof(string);
                case FormatParameterType.IntegerString:
                    return typeof(int);
                case FormatParameterType.LongWord:
                    return typeof(uint);
                case FormatParameterType.Integer:
                    return typeof(int);
                case FormatParameterType.Word:
                    return typeof(ushort);
                case FormatParameterType.Byte:
                    return typeof(byte);
                case FormatParameterType.Boolean:
                    return typeof(bool);
                case FormatParameterType.Double:
                    return typeof(double);
                default:
                    throw new Exception("Could not get FormatParameterType Type.");
            }
        }
    }
}
