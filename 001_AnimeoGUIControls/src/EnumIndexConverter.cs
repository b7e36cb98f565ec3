using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Linq;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Converts an enum entry into a unambiguos int (or similar) representation than can be used as an item index
    /// </summary>
    public class EnumIndexConverter : IValueConverter
    {

        public enum IntType { Value, Index };
        private Type type;

        /// <summary>
        /// index value that is added to the enumeration index
        /// </summary>
        public int Add { get; set; }

        public Type Type { get => type; set => type = value; }

        /// <summary>
        /// The direction is picked from the runtime type of value: an int gives an enum member,
        /// anything else gives an index. Type must be set first.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)    //model to view
        {
            if (value is int)
            {
                return IntToEnum((int)value);
            }
            else
            {
                return EnumToInt(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)  //view to model
        {
            if (value is int)
            {
                return IntToEnum((int)value);
            }
            else
            {
                return EnumToInt(value);
            }
        }

        /// <summary>
        /// The index is the member's position in Enum.GetNames, which is ordered by value. For
        /// {A=10, B=20} with Add=1, B gives 1+1=2. An undefined value gives -1+Add.
        /// </summary>
        private int EnumToInt(object e)
        {
            var name = Enum.GetName(Type, e);
            string[] names = Enum.GetNames(Type);
            int index = names.ToList().IndexOf(name);
            return (index + Add);
        }

        private object IntToEnum(int val)
        {
            var names = Enum.GetNames(type);
            // val-Add must lie in 0..count-1, or the array index throws.
            return Enum.Parse(Type, names[val - Add]);
        }
    }
}
