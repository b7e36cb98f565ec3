using System.Windows.Controls;
using System.Globalization;

namespace AnimeoGUIControls.ValidationRules
{   
    internal class HourValidationRule : IntRangeValidationRule
    {
        public HourValidationRule()
        {
            Min = 0;
            //if PMDesignatior is emtpy the it is 24H time 
            //otherwise it is AM/PM time.
            Max = string.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator) ? 24 : 12;
        }
    }
}
