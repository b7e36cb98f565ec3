using System.Globalization;

namespace Utilities
{
    /// <summary>
    /// A display unit of one quantity. Values are kept in the base unit of their list (the first
    /// entry, Multiplier 1, Divisor 1, Offset 0); a value in this unit is
    /// base * Multiplier / Divisor + Offset. For example Fahrenheit over Celsius is 9, 5, 32.
    /// Units are declared in XAML, hence the settable properties.
    /// </summary>
    public class Unit
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public double Multiplier { get; set; }
        public double Divisor { get; set; }
        public double Offset { get; set; }
        /// <summary>
        /// Number format of GetUnitValueString.
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// Free for the caller; the client marks the selected unit of a list with true.
        /// </summary>
        public object Tag { get; set; }

        public Unit()
        {
            Multiplier = 1;
            Divisor = 1;
            Format = "0.#";
        }

        public Unit(string name, string abbreviation, double multiplier, double divisor)
            : this()
        {
            Name = name;
            Abbreviation = abbreviation;
            Multiplier = multiplier;
            Divisor = divisor;
        }

        /// <summary>
        /// Converts a value in the base unit to this unit.
        /// </summary>
        public double GetUnitValue(double baseValue)
        {
            return baseValue * Multiplier / Divisor + Offset;
        }

        /// <summary>
        /// Converts a value in this unit to the base unit.
        /// </summary>
        public double GetBaseValue(double unitValue)
        {
            return (unitValue - Offset) * Divisor / Multiplier;
        }

        /// <summary>
        /// Converts a value in this unit to the unit to.
        /// </summary>
        public double ConvertValueTo(Unit to, double value)
        {
            return to.GetUnitValue(GetBaseValue(value));
        }

        public string GetUnitValueString(double value, bool addSuffix)
        {
            string text = value.ToString(Format, CultureInfo.CurrentCulture);
            if (addSuffix && !string.IsNullOrEmpty(Abbreviation))
                text += " " + Abbreviation;
            return text;
        }

        /// <summary>
        /// Reads the number at the start of the text; a unit written after it, of this unit or
        /// another, is ignored ("68 °F" gives 68). Text that starts with no number throws
        /// FormatException.
        /// </summary>
        public double GetUnitValueFromString(string text)
        {
            NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
            text = text.Trim();
            int length = 0;
            while (length < text.Length && (char.IsDigit(text[length]) || "+-".IndexOf(text[length]) >= 0 ||
                format.NumberDecimalSeparator.IndexOf(text[length]) >= 0 || format.NumberGroupSeparator.IndexOf(text[length]) >= 0))
                length++;
            return double.Parse(text.Substring(0, length), NumberStyles.Float | NumberStyles.AllowThousands, format);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
