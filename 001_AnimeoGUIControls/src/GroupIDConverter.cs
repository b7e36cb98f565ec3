/*
 * Resolves a group ID string to the Group with that ID in the BuCo passed as converter parameter,
 * in both Convert and ConvertBack. A non-string value, a missing BuCo or an unknown ID gives null.
 */
using System;
using System.Windows.Data;
using ZalnoTo.DomainModel;
using System.Globalization;
using System.Linq;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Converts a id into a group, using a buco instance as parameter
    /// </summary>
    public class GroupIDConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return StringToGroup(value as string, parameter as BuCo);                
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return StringToGroup(value as string, parameter as BuCo);
            }
            return null;
        }

        private Group StringToGroup(string id, BuCo buCo)
        {
            if (id == null)
                return null;
            if (buCo == null)
                return null;
            // When IDs repeat, FirstOrDefault returns the first matching group; when none matches,
            // it returns null.
            return buCo.Groups.FirstOrDefault(g => g.ID == id);
        }

    }
}
