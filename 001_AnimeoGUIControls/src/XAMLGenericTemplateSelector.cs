/*
 * Chooses a DataTemplate by walking SelectorItems in order and returning the first match, or
 * DefaultTemplate when none matches or the item is null. ContentProperty lets the items be written
 * as direct XAML children.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using Utilities;
using System;
namespace AnimeoGUIControls {
    [ContentProperty("SelectorItems")]
    public class XAMLGenericTemplateSelector: DataTemplateSelector {
        public DataTemplate DefaultTemplate { get; set; }
        public Collection<GenericDataTemplateSelectorItem> SelectorItems {
            get {
                return selectorItems;
            }
        }
        private Collection<GenericDataTemplateSelectorItem> selectorItems = new Collection<GenericDataTemplateSelectorItem>();

        /// <summary>
        /// An entry with TemplatedType is skipped unless the item is an instance of that type,
        /// derived types included; with no PropertyName it then matches on type alone. Otherwise
        /// the named property is read through TypeDescriptor, its value is turned into a string and
        /// compared case-sensitively with Value. For example, Value "Moving" matches an enum
        /// property whose current value is Moving.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item != null) {
                foreach (GenericDataTemplateSelectorItem selectorItem in SelectorItems) {
                    if (selectorItem.TemplatedType != null) {
                        if (!selectorItem.TemplatedType.IsInstanceOfType(item))
                            continue;
                        if (selectorItem.PropertyName == null)
                            return selectorItem.Template;
                    }

                    PropertyDescriptor property = TypeDescriptor.GetProperties(item)[selectorItem.PropertyName];
                    if (property != null && selectorItem.Value.Equals(Convert.ToString(property.GetValue(item)))) {
                        return selectorItem.Template;
                    }
                }
            }
            return DefaultTemplate;
        }

        /// <summary>
        /// Follows only the BaseType chain, so interfaces never match.
        /// </summary>
        static bool isDerived(Type itemType, Type baseType) {
            if (itemType == baseType) return true;
            if (itemType.BaseType == null) return false;
            else return isDerived(itemType.BaseType, baseType);
        }
    }
}
