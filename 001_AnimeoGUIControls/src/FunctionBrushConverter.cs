/*
 * Picks one of nine settable brushes for a Function. The Group passed as converter parameter
 * decides whether a function owned by another group gets a translucent shade; otherwise locality,
 * type, Enabled and Status.IsActive choose an active, inactive or shade brush. Convert and
 * ConvertBack behave the same, and any value that is not a Function gives null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using ZalnoTo.DomainModel;
using System.Windows.Media.Effects;
using System.Globalization;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Converts function objects to brushes, using group info for shading and grey disabled functions
    /// </summary>
    public class FunctionBrushConverter : IValueConverter
    {
        /// <summary>
        /// should function not owned by group be greyed?
        /// </summary>
        public bool ShadeInherited { get; set; }

        public Brush ComfortActive { get; set; }

        public Brush ComfortInactive { get; set; }

        public Brush SecurityActive { get; set; }

        public Brush SecurityInactive { get; set; }

        public Brush LocalActive { get; set; }

        public Brush LocalInactive { get; set; }

        public Brush ComfortShade { get; set; }

        public Brush SecurityShade { get; set; }

        public Brush LocalShade { get; set; }

        /// <summary>
        /// Defaults: each active brush is an opaque pure colour at channel 0xFF (green for comfort,
        /// red for security, blue for local). Each inactive brush is the same hue at 0x78, and each
        /// shade brush is the inactive hue at alpha 0x28, so shades are mostly transparent.
        /// </summary>
        public FunctionBrushConverter()
        {
            ComfortActive = new SolidColorBrush(new Color() {R = 0x00, G = 0xFF, B = 0x00, A = 0xFF });
            ComfortInactive = new SolidColorBrush(new Color() { R = 0x00, G = 0x78, B = 0x00, A = 0xFF});
            SecurityActive = new SolidColorBrush(new Color() { R = 0xFF, G = 0x00, B = 0x00, A = 0xFF });
            SecurityInactive = new SolidColorBrush(new Color() { R = 0x78, G = 0x00, B = 0x00, A = 0xFF });
            LocalActive = new SolidColorBrush(new Color() { R = 0x00, G = 0x00, B = 0xFF, A = 0xFF });
            LocalInactive = new SolidColorBrush(new Color() { R = 0x00, G = 0x00, B = 0x78, A = 0xFF });
            ComfortShade = new SolidColorBrush(new Color() { R = 0x00, G = 0x78, B = 0x00, A = 0x28 });
            SecurityShade = new SolidColorBrush(new Color() { R = 0x78, G = 0x00, B = 0x00, A = 0x28 });
            LocalShade = new SolidColorBrush(new Color() { R = 0x00, G = 0x00, B = 0x78, A = 0x28 });
        }



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Function)
            {
                return FunctionToBrush(value as Function, parameter as Group);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Function)
            {
                // Uses the same mapping as Convert, so a brush is never turned back into a
                // Function.
                return FunctionToBrush(value as Function, parameter as Group);
            }
            return null;
        }

        private Brush FunctionToBrush(Function f, Group g)
        {
            if (f == null)
                return null;
            // Shading applies only when ShadeInherited is set and a Group was supplied. For a
            // function whose Owner differs from that group's ID, Comfort gives ComfortShade and
            // every other type, local ones included, gives SecurityShade, without reading Enabled
            // or Status.
            if (ShadeInherited && g != null && f.Owner != g.ID)
            {
                if (f.Type == FunctionType.Comfort)
                    return ComfortShade;
                return SecurityShade;
            }
            else
            {
                // IsLocal is tested before Type, so a local function of either type uses the Local
                // brushes. In each branch a disabled function gets the shade brush before Status
                // is read.
                if (f.IsLocal)
                {
                    if (!f.Enabled)
                        return LocalShade;
                    if (f.Status.IsActive)
                        return LocalActive;
                    return LocalInactive;
                }
                if (f.Type == FunctionType.Comfort)
                {
                    if (!f.Enabled)
                        return ComfortShade;
                    if (f.Status.IsActive)
                        return ComfortActive;
                    return ComfortInactive;
                }
                if (!f.Enabled)
                    return SecurityShade;
                if (f.Status.IsActive)
                    return SecurityActive;
                return SecurityInactive;
            }
        }
    }
}
