using System;
using System.Windows.Data;

namespace BuCoMonitor.Converters
{
    /// <summary>
    /// Converts a bool to string and vice
    /// </summary>
    class BoolTextConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the true string
        /// </summary>
        public string TrueString { get; set; }

        /// <summary>
        /// Gets or sets the false string
        /// </summary>
        public string FalseString { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolTextConverter"/> class.
        /// </summary>
        public BoolTextConverter()
        {
            // Used when the converter is created from XAML, which needs a parameterless
            // constructor; the texts can then be set as properties.
            Initialize("True", "False");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolTextConverter"/> class.
        /// </summary>
        /// <param name="trueString">The true string.</param>
        /// <param name="falseString">The false string.</param>
        public BoolTextConverter(string trueString, string falseString)
        {
            Initialize(trueString, falseString);
        }

        /// <summary>
        /// Initializes the specified true string.
        /// </summary>
        /// <param name="trueString">The true string.</param>
        /// <param name="falseString">The false string.</param>
        private void Initialize(string trueString, string falseString)
        {
            TrueString = trueString;
            FalseString = falseString;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a bool; a null or any other type throws instead of falling
            // back to FalseString.
            bool val = (bool)value;

            if (val)
            {
                return TrueString;
            }
            else
            {
                return FalseString;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any string other than TrueString maps to false, including null, FalseString and
            // unrelated text.
            var dir = (string)value;

            // Exact, case-sensitive match: with the defaults, "true" converts back to false.
            if (dir == TrueString)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
