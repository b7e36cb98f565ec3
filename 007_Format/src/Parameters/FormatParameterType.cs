using System;

namespace Format.Parameters
{
    /// <summary>
    /// Used to determine the actual type of a parameter
    /// </summary>
    public enum FormatParameterType
    {
        /// <summary>
        /// string
        /// </summary>
        String = 0,

        /// <summary>
        /// binary string
        /// </summary>
        BinaryString,

        /// <summary>
        /// integer represented as a string
        /// </summary>
        IntegerString,

        /// <summary>
        /// 32 bit integer
        /// </summary>
        LongWord,

        /// <summary>
        /// 32 bit integer
        /// </summary>
        Integer,

        /// <summary>
        /// 16 bit integer
        /// </summary>
        Word,

        /// <summary>
        /// 8 bit integer
        /// </summary>
        Byte,

        /// <summary>
        /// boolean value
        /// </summary>
        Boolean,

        /// <summary>
        /// double precision floating point
        /// </summary>
        Double,

        /// <summary>
        /// ignored
        /// </summary>
        Ignore,

        // Other names the BuCo formats use for the types above
        Bool = Boolean, Int = Integer, Int32 = Integer, Number = Integer, Numeric = Integer, Enumeration = Integer,
        Int64 = LongWord, UnsignedInteger = LongWord, Time = LongWord, UnsignedShort = Word, HexInt = Byte, HexByte = Byte,
        Float = Double, Decimal = Double, Name = String, Hex16 = String, Raw = BinaryString
    }
}
