/*
 * Converts between bool and Visibility in either direction, choosing the direction from the
 * runtime type of the incoming value, so Convert and ConvertBack behave the same. Invert flips the
 * mapping, and Collapse picks Collapsed over Hidden for the not-visible case.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    public class VisibilityBoolConverter : IValueConverter
    {
        private bool collapse = false;

        public bool Collapse
        {
            get { return collapse; }
            set { collapse = value; }
        }

        private bool invert = false;

        public bool Invert
        {
            get { return invert; }
            set { invert = value; }
        }

        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // Null becomes the Invert value, which after inversion is always false: Invert
                // false gives false, and Invert true gives true flipped to false, so null maps to
                // not visible.
                value = invert;
            }

            if (value is bool)
            {
                return BoolToVisibility((bool)value, invert, collapse);
            }
            else
            {
                // Any value that is neither null nor bool is cast to Visibility, so another type
                // throws InvalidCastException.
                return VisibilityToBool((Visibility)value, invert);
            }
        }
        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                value = invert;
            }

            if (value is bool)
            {
                return BoolToVisibility((bool)value, invert, collapse);
            }
            else
            {
                return VisibilityToBool((Visibility)value, invert);
            }
        }


        private bool VisibilityToBool(Visibility vis, bool invert)
        {
            if (invert)
            {
                // With Invert set, Hidden and Collapsed both give true.
                return vis != Visibility.Visible;
            }
            else
            {
                return vis == Visibility.Visible;
            }
        }

        private Visibility BoolToVisibility(bool vis, bool invert, bool collapse)
        {
            if (invert)
            {
                vis = !vis;
            }

            if (vis)
            {
                return Visibility.Visible;
            }
            else
            {
                // Hidden keeps the element's layout space; Collapsed removes it.
                return collapse ? Visibility.Collapsed : Visibility.Hidden;
            }
        }
    }
}
