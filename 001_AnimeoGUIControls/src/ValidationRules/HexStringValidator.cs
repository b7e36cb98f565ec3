using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace AnimeoGUIControls.ValidationRules
{
    /// <summary>
    /// Accepts a hexadecimal number of at most Length digits (an ID that is later padded to
    /// Length digits). A Length of 0 sets no limit.
    /// </summary>
    public class HexStringValidator : ValidationRule
    {
        public int Length { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            if (string.IsNullOrEmpty(str) || !str.All(Uri.IsHexDigit))
            {
                return new ValidationResult(false, "Please enter a hexadecimal number.");
            }
            if (Length > 0 && str.Length > Length)
            {
                return new ValidationResult(false, string.Format("The number cannot be longer than {0} digits.", Length));
            }
            return new ValidationResult(true, null);
        }
    }
}
