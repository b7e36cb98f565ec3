using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace AnimeoGUIControls
{
    /// <summary>
    /// converts string text objects to visibilities (a string that is not null or empty gets visible, a null or empty string collapses or makes it hidden)
    /// </summary>
    public class EmptyStringToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visibility which should be set when there is something in the converted string
        /// </summary>
        public string VisibleValue { get; set; }

        /// <summary>
        /// Visibility which should be set when there is nothing in the converted string
        /// </summary>
        public string NotVisibleValue { get; set; }

        /// <summary>
        /// should collapse the visibility or make it hidden instead
        /// </summary>
        public bool Collapse { get; set; }

        /// <summary>
        /// The direction is chosen by targetType, not by which method is called. If the target is
        /// not Visibility, value must be a boxed Visibility or the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (targetType == typeof(System.Windows.Visibility))
            {
                return StringToVisibility(value == null ? null : value.ToString());
            }
            return VisibilityToString((Visibility)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (targetType == typeof(Visibility))
            {
                // Unlike Convert, this path requires a non-null value.
                return StringToVisibility(value.ToString());
            }
            return VisibilityToString((Visibility)value);
        }

        /// <summary>
        /// Only null or "" counts as empty, so whitespace text is Visible. Hidden, unlike
        /// Collapsed, keeps the element's layout space.
        /// </summary>
        private Visibility StringToVisibility(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                if (Collapse)
                    return Visibility.Collapsed;
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        private object VisibilityToString(Visibility vis)
        {
            // Hidden and Collapsed both map to NotVisibleValue.
            if (vis == Visibility.Visible)
                return VisibleValue;
            else
                return NotVisibleValue;
        }
    }
}
