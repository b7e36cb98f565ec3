/*
 * Parses the input as an int and hands the number to a virtual overload that accepts everything
 * unless a subclass overrides it.
 */
using System.Windows.Controls;
using System.Globalization;

namespace AnimeoGUIControls.ValidationRules
{
    /// <summary>
    /// Accepts whole numbers only; subclasses check the parsed number further.
    /// </summary>
    public class IntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int val;
            // NumberStyles.Integer allows surrounding spaces and a sign, so " -7 " passes while
            // "12.5" fails.
            if (value == null || !int.TryParse(value.ToString(), NumberStyles.Integer, cultureInfo, out val))
            {
                return new ValidationResult(false, "Please enter a whole number.");
            }
            return Validate(val, cultureInfo);
        }

        protected virtual ValidationResult Validate(int val, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, null);
        }
    }
}
