#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace BuCoClient
{
    /// <summary>
    /// </summary>
    public class DatabindingDebugConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the value through unchanged; it serves as a place to break while inspecting
            // binding values.
            return value;
        }

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Also a pass-through, so two-way bindings write back exactly what the target holds.
            return value;
        }

        #endregion
    }
}
