/*
 * Converts between an integer count of seconds and a "value;unit" string. It picks the largest
 * unit of days, hours or minutes that divides the count exactly, and uses seconds otherwise.
 */
using System;
using System.Windows.Data;
using System.Linq;

namespace AnimeoGUIControls {

    /// <summary>
    /// Konvertiert Anzahl der Sekunden zu einem String aus Zeitwert und Zeiteinheit: XX;s, XX;m, XX;h, XX;d
    /// </summary>
    public class Seconds2TimeStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The value must be a boxed int, or the cast throws.
            var sec = (int) value;
            var times = "s";
            // Units are tested from largest to smallest. Example: 7200 is not a multiple of 86400
            // but is a multiple of 3600, so it becomes "2;h". 90 becomes "90;s". 0 becomes "0;d",
            // because 0 % 86400 is 0.
            if((sec%86400)==0) {
                times = "d";
                sec /= 86400;
            }else if((sec%3600)==0) {
                times = "h";
                sec /= 3600;
            }else if((sec%60)==0) {
                times = "m";
                sec /= 60;
            }
            return $"{sec};{times}";
        }

        /// <summary>
        /// The input must split into exactly two parts, or an exception is thrown, and a
        /// non-numeric value makes Int32.Parse throw. Any unit other than m, h or d keeps a
        /// multiplier of 1, so "3;h" gives 10800 and "5;x" gives 5.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var str = ((string) value).Split(';');
            if(str.Count()!=2)
                throw new Exception();
            var nValue = Int32.Parse(str[0]);
            var nMultiplikator = 1;
            switch (str[1]) {
                case "m":
                    nMultiplikator = 60;
                    break;
                case "h":
                    nMultiplikator = 3600;
                    break;
                case "d":
                    nMultiplikator = 86400;
                    break;
            }
            return nValue * nMultiplikator;
        }
    }
    
}
