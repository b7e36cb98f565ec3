/*
 * Adds optional inclusive bounds to integer validation; a null Min or Max leaves that side open.
 */
using System.Windows.Controls;
using System.Globalization;

namespace AnimeoGUIControls.ValidationRules
{
    public class IntRangeValidationRule : IntValidationRule
    {
        public int? Min
        {
            get;
            set;
        }
        public int? Max
        {
            get;
            set;
        }
        protected override ValidationResult Validate(int val, CultureInfo cultureInfo)
        {
            if (Min != null)
            {
                // A value equal to Min is accepted, since the bounds are inclusive.
                if (val < Min.Value)
                {
                    return new ValidationResult(false, string.Format("Value {0} is outside range. "+
                                                                     "Value must be between {1} and {2}.",val,Min,Max));
                }
            }

            if (Max != null)
            {
                if (val > Max.Value)
                {
                    // For example, with Min 0 and Max 12 the value 13 gives "Value 13 is outside
                    // range. Value must be between 0 and 12."; a null bound formats as empty text.
                    return new ValidationResult(false, string.Format("Value {0} is outside range. " +
                                                                     "Value must be between {1} and {2}.", val, Min, Max));
                }
            }
            return new ValidationResult(true, null);
        }

    }
}
