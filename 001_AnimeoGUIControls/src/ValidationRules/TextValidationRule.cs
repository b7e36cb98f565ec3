/*
 * Base rule for text input: it requires a value unless AllowEmpty is set, then enforces an
 * optional MaxLength, and lets subclasses add checks by overriding the string overload of
 * Validate.
 */
using System.Windows.Controls;
using System.Globalization;

namespace AnimeoGUIControls.ValidationRules
{
    public class TextValidationRule : ValidationRule
    {
        public int? MaxLength { get; set; }
        public bool AllowEmpty { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Any non-string value becomes null here and is treated as empty.
            string str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return AllowEmpty ? new ValidationResult(true, null) : new ValidationResult(false, "Please enter valid text.");
            }
            return Validate(str, cultureInfo);
        }

        protected virtual ValidationResult Validate(string val, CultureInfo cultureInfo)
        {
            if (MaxLength != null)
            {
                // With MaxLength 5, "abcdef" (length 6) fails, while exactly 5 characters pass.
                if (val.Length > MaxLength.Value)
                {
                    return new ValidationResult(false, string.Format("The text cannot be longer than {0} characters.", MaxLength.Value));
                }

            }
            return new ValidationResult(true, null);
        }
    }
}
