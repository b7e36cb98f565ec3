/*
 * Settable item pairing a DataTemplate with an optional type test and property-name/value test;
 * XAMLGenericTemplateSelector checks these in order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AnimeoGUIControls {
    public class GenericDataTemplateSelectorItem {
        public string PropertyName { get; set; }
        public string Value { get; set; }
        public DataTemplate Template { get; set; }
        public Type TemplatedType { get; set; }
    }
}
