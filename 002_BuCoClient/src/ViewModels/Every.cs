/*
 * Exposes the child elements of an XML row as string properties through the ComponentModel
 * type-descriptor system, and adds small helpers that read and flatten such rows.
 * RowTypeDescriptor builds one ColumnTypeDescriptor per child, named after the child's orgname
 * attribute. Each descriptor finds its child again by that name whenever a value is read or
 * written. Change notification is bridged from XElement.Changed to the descriptor's value-changed
 * handlers: it is attached on the first subscription and detached when the last one goes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Utilities;

namespace BuCoClient.ViewModels
{
    public class RowTypeDescriptor : CustomTypeDescriptor
    {
        /// <summary>
        /// Static, so every RowTypeDescriptor reports the columns of whichever XElement row was
        /// most recently passed to a constructor.
        /// </summary>
        static List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

        public RowTypeDescriptor(object instance)
        {
            // Only supports XML rows but more sources could easily be added
            XElement element = instance as XElement;
            if (element != null)
            {
                // Cleared first so columns from an earlier row do not accumulate; an instance that
                // is not an XElement leaves the previous list in place.
                properties.Clear();
                // Each child must have an orgname attribute, because its Value is read without a
                // null check; the child's tag name is kept in ColType.
                foreach (XElement col in element.Elements())
                    properties.Add(new ColumnTypeDescriptor(col.Attribute("orgname").Value) { ColType = col.Name.LocalName });
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        public class ColumnTypeDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// Set by GetValue and passed on by OnValueChanged as the component that listeners see.
            /// </summary>
            XElement mainElement;
            public string ColType;

            public ColumnTypeDescriptor(string name)
                : base(name, null)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override void SetValue(object component, object value)
            {
                XElement element = component as XElement;
                // Matches the child by orgname against this descriptor's Name; when none matches,
                // nothing is written and no change is raised.
                element = element.Elements().FirstOrDefault(e => e.Attribute("orgname").Value == Name);
                if (element != null)
                {
                    element.SetValue(value);
                    OnValueChanged(component, EventArgs.Empty);
                }
            }

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override object GetValue(object component)
            {
                mainElement = component as XElement;
                XElement element = mainElement.Elements().FirstOrDefault(e => e.Attribute("orgname").Value == Name);
                if (element != null)
                    return element.Value;
                return null;
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }
            public override Type ComponentType
            {
                get { return typeof(XElement); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void AddValueChanged(object component, EventHandler handler)
            {
                // Checked before the base call registers the handler, so the XElement.Changed hook
                // is added only once per component.
                bool first = GetValueChangedHandler(component) == null;

                base.AddValueChanged(component, handler);

                if (!first)
                    return;
                XElement element = component as XElement;
                if (element != null && GetValueChangedHandler(component) != null)
                {
                    // XElement.Changed also fires for changes to descendants, so an edit to any
                    // column of the row reaches the handlers.
                    element.Changed += OnValueChanged;
                }
            }

            public override void RemoveValueChanged(object component, EventHandler handler)
            {
                base.RemoveValueChanged(component, handler);

                XElement element = component as XElement;
                if (element != null && GetValueChangedHandler(component) == null)
                {
                    element.Changed -= OnValueChanged;
                }
            }

            protected override void OnValueChanged(object component, EventArgs e)
            {
                // Reports mainElement rather than the component passed in, that is, the row last
                // read through GetValue.
                base.OnValueChanged(mainElement, e);
            }

            public override bool SupportsChangeEvents
            {
                get { return true; }
            }
        }
    }

    public static class ActuatorExtensions
    {
        public static String ToDumbConfString(this XElement act)
        {
            // Only children without hidden="true" contribute, and a hidden attribute that is not a
            // boolean literal makes the cast throw; the values go to CollectionExtensions.ToString
            // with ";".
            return CollectionExtensions.ToString((from el in act.Elements() where el.Attribute("hidden") == null || !(bool) el.Attribute("hidden") select el), e => e.Value, ";");
        }

        public static String GetElementValue(this XElement act, XName name)
        {
            XElement el = act.Element(name);
            if (el == null)
                return null;

            return el.Value;
        }

        public static bool GetBoolAttribute(this XElement act, XName name)
        {
            // A missing attribute counts as false; a present one must parse as a boolean or the
            // cast throws.
            if (act.Attribute(name) == null)
                return false;

            return (bool) act.Attribute(name);
        }

        public static string DumbFieldNames(this IEnumerable<Row> acts)
        {
            // Field names come from the first row only, and an empty sequence yields an empty
            // string; the hidden filter matches ToDumbConfString, so for rows with the same
            // children the names line up with the values.
            var actuator = acts.FirstOrDefault();
            if (actuator != null)
            {
                return CollectionExtensions.ToString((from el in actuator.Elements() where el.Attribute("hidden") == null || !(bool) el.Attribute("hidden") select el), e => e.Attribute("orgname").Value, ";");
            }
            return "";
        }
    }

    /// <summary>
    /// Non-generic shorthand for RelayCommand&lt;object&gt;; the one-argument constructor passes a
    /// null canExecute.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute) : this(execute, null) {}
        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute) {}
    }
}
