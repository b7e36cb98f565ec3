/*
 * Exposes one TextProperty to the component-model property system as an editable property named by
 * its key, where reads and writes go straight to the wrapped property's Text and the component
 * argument is ignored.
 */
using System;
using System.ComponentModel;


namespace I18n
{
    /// TextPropertyDescriptor is derived from the abstract
    /// PropertyDescriptor class.
    internal class TextPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Every get and set passes through this wrapped property, so the descriptor keeps no value
        /// of its own.
        /// </summary>
        private TextProperty Property;

        public TextPropertyDescriptor(TextProperty prop)
            : base(prop.Key, null) { Property = prop; }

        // Must override the Attributes property.
        public override AttributeCollection Attributes
        {
            // An empty collection, so no category, description or other attributes are attached.
            get { return new AttributeCollection(null); }
        }

        public override bool CanResetValue(Object component)
        {
            return true;
        }
        // Override ComponentType property, returning 
        // our custom Text type.
        public override Type ComponentType
        {
            // Taken from the current Text value at each call rather than from a fixed type.
            get { return Property.Text.GetType(); }
        }

        // Implement GetValue.
        public override Object GetValue(Object component)
        {
            return Property.Text;
        }

        // Override IsReadOnly property.
        public override bool IsReadOnly
        {
            get { return false; }
        }

        // Override PropertyType property.
        public override Type PropertyType
        {
            get { return Property.Text.GetType(); }
        }

        public override void ResetValue(Object component)
        {

        }

        public override void SetValue(Object component, Object value)
        {
            // Any object passed in is stored as its ToString text; for example, the integer 5
            // becomes "5".
            Property.Text = value.ToString();
        }

        public override bool ShouldSerializeValue(Object component)
        {
            return true;
        }
    }
}
