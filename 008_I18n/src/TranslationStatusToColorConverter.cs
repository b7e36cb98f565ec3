/*
 * Converts a TranslationStatus into a brush for one-way bindings: lime for translated, red for
 * untranslated, yellow for updated, and white for null, non-status values or undefined enum
 * numbers.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace I18n
{
    public enum TranslationStatus
    {
        Untranslated,
        Translated,
        Updated
    }

    public class TranslationStatusToColorConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // A boxed TranslationStatus unboxes here; any other type yields null and falls back to
            // white.
            var status = value as TranslationStatus?;

            if( status == null )
                return Brushes.White;

            switch( status.Value ) {
            case TranslationStatus.Translated:
                return Brushes.Lime;
            case TranslationStatus.Untranslated:
                return Brushes.Red;
            case TranslationStatus.Updated:
                return Brushes.Yellow;
            default:
                return Brushes.White;
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Only status-to-brush conversion is supported, so bindings must be one-way.
            throw new NotSupportedException();
        }
    }
}
