using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Format.Validators;

namespace Format.Parameters
{
    /// <summary>
    /// Defines a property of type T
    /// </summary>
    /// <typeparam name="T">Type of property</typeparam>
    public class Parameter<T> : IFormatParameter<T>, IEqualityComparer<T>
    {
        private string property;
        private PropertyInfo propInfo;

        /// <summary>
        /// Name of parameter, used when generating, naming the connection element in the style specific to that Format
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Format type when being parsed or generated
        /// </summary>
        public FormatParameterType Type { get; set; }
        /// <summary>
        /// Default value when not being parsed
        /// </summary>
        public string Default { get; set; }
        /// <summary>
        /// Required or not when parsing
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Indication if the property is a complex object
        /// </summary>
        public bool IsComplex { get; set; }
        /// <summary>
        /// Readonly or not
        /// </summary>
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Type converter for more complex parameters
        /// </summary>
        public TypeConverter Converter { get; set; }
        /// <summary>
        /// Property name, or blank indicating that the object should be directly Cast()
        /// </summary>
        public string Property
        {
            get
            {
                return property;
            }
            set
            {
                property = value;
            }
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="type">format parameter type</param>
        public Parameter(string name, FormatParameterType type)
        {
            Initialize(name, name, null, true, type, null);
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="propertyName">property name or blank</param>
        /// <param name="type">format parameter type</param>
        public Parameter(string name, string propertyName, FormatParameterType type) 
        {
            Initialize(name, propertyName, null, true, type, null);
        }

        /// <summary>
        /// Constructs a string Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="propertyName">property name or blank</param>
        public Parameter(string name, string propertyName)
        {
            Initialize(name, propertyName, null, true, FormatParameterType.String, null);
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="property">property name or blank</param>
        /// <param name="defaultValue">Default value</param>
        /// <param name="type">format parameter type</param>
        public Parameter(string name, string property, string defaultValue, FormatParameterType type) 
        {
            Initialize(name, property, defaultValue, false, type, null);
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="type">format parameter type</param>
        /// <param name="converter">Converts to type T</param>
        public Parameter(string name, FormatParameterType type, TypeConverter converter) 
        {
            Initialize(name, name, null, true, type, converter);
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="propertyName">property name</param>
        /// <param name="type">parameter type</param>
        /// <param name="converter">converts to type T</param>
        public Parameter(string name, string propertyName, FormatParameterType type, TypeConverter converter) 
        {
            Initialize(name, propertyName, null, true, type, converter);
        }

        /// <summary>
        /// Constructs a Parameter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="property">Property name or blank</param>
        /// <param name="defaultValue">Default value</param>
        /// <param name="type">parameter type</param>
        /// <param name="converter">converts to type T</param>
        public Parameter(string name, string property, string defaultValue, FormatParameterType type, TypeConverter converter) 
        {
            Initialize(name, property, defaultValue, false, type, converter);
        }

        public IParameterValidator Validator { get; set; }

        private void Initialize(string name, string property, string defaultValue, bool required, FormatParameterType type, TypeConverter converter) 
        {
            Name = name;
            Property = property;
            Default = defaultValue;
            Required = required;
            Type = type;
            Converter = converter;
            IsComplex = false;
            IsReadOnly = false;
        }

        /// <summary>
        /// The property is looked up again whenever the runtime type differs from T, so subclasses
        /// find their own properties.
        /// </summary>
        private void InitPropInfo(Type type)
        {
            if (propInfo == null || type != typeof(T))
            {
                propInfo = type.GetProperty(Property);
            }
        }

        public void Parse(ref T obj, string data)
        {
            try
            {
                // A blank Property means the data is cast to T directly and assigned to obj.
                if (Property != "")
                {
                    InitPropInfo(obj.GetType());

                    if (propInfo == null)
                    {
                        // A parameter with a default is not Required, so a missing property is
                        // skipped silently.
                        if (!Required)
                        {
                            return;
                        }
                        throw new Exception("Property \"" + Property + "\" does not exist in type \"" + typeof(T).Name + "\"");
                    }
                    object value = null;

                    if (Converter != null)
                    {
                        // With a converter, the data is first cast by format type and then
                        // converted to the property's type.
                        value = Converter.ConvertTo(FormatParameterTypeHelper.Cast(Type, data), propInfo.PropertyType);
                    }
                    else
                    {
                        // A failed cast is swallowed and shows up as a null value.
                        try
                        {
                            value = FormatParameterTypeHelper.Cast(Type, data);
                        }
                        catch
                        {
                        }
                        if (value == null)
                        {
                            // When casting fails, the data is tried as an enum member name before
                            // the parse gives up.
                            if (propInfo.PropertyType.IsEnum 
                                && Enum.IsDefined(propInfo.PropertyType, data))
                            { // its an enum, parse
                                value = Enum.Parse(propInfo.PropertyType, data);
                            }
                            else
                            {
                                throw new Exception("Failed to cast \"" + data + "\" to type " + propInfo.PropertyType + " for property " + Property);
                            }
                        }
                    }

                    propInfo.SetValue(obj, value, null);
                }
                else obj = (T)FormatParameterTypeHelper.Cast(Type, data);

            }
            catch (Exception e)
            {
                throw new Exception("/" + Name + " failed to Parse: " + e.Message, e);
            }

        }

        public string Generate(T obj)
        {
            try
            {
                object value = obj;
                if (Property != "")
                {
                    InitPropInfo(obj.GetType());

                    if (propInfo == null)
                    {
                        if (!Required)
                        {
                            return null;
                        }
                        throw new Exception("Property \"" + Property + "\" does not exist in type \"" + typeof(T).Name + "\"");
                    }
                    value = propInfo.GetValue(obj, null);

                    if (Converter != null)
                    {
                       // The property value is converted into the CLR type that matches the format
                       // type.
                       value =  Converter.ConvertTo(value, FormatParameterTypeHelper.GetType(Type));
                    }
                    else
                    {
                        if (propInfo.PropertyType.IsEnum)
                        { // its an enum, get type we need
                            if (Type == FormatParameterType.Byte ||
                                Type == FormatParameterType.Integer ||
                                Type == FormatParameterType.IntegerString ||
                                Type == FormatParameterType.LongWord ||
                                Type == FormatParameterType.Word)
                            {
                                // Numeric format types write an enum as its integer value rather
                                // than its name.
                                value = (int)value;
                            }
                        }
                    }
                }

                if (value == null)
                {
                    // Default is used only when the value is null; with no Default the result is
                    // null.
                    if (Default != null)
                    {
                        return Default;
                    }
                    return null;
                }

                switch (Type)
                {
                    case FormatParameterType.Double:
                        {
                            // Doubles use the invariant culture, so the output is the same
                            // whatever the thread culture.
                            double d = (double)value;
                            return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                    default:
                        {
                            return value.ToString();
                        }

                }
            }
            catch (Exception e)
            {
                throw new Exception("/" + Name + " failed to Generate: " + e.Message, e);
            }

        }

        public void Clone(T src, ref T dst)
        {
            try
            {
                if (Property != "")
                {
                    InitPropInfo(src.GetType());

                    if (propInfo == null)
                    {
                        if (!Required)
                        {
                            return;
                        }
                        throw new Exception("Property \"" + Property + "\" does not exist in type \"" + typeof(T).Name + "\"");
                    }
                    object value = propInfo.GetValue(src, null);
                    // A null source value leaves the destination's current value in place.
                    if (value != null)
                    {
                        propInfo.SetValue(dst, value, null);
                    }
                }
                else
                {
                    // With a blank Property, the whole object is assigned, so src and dst refer to
                    // the same instance when T is a reference type.
                    dst = src;
                }
            }
            catch (Exception e)
            {
                // This message names Property rather than Name, unlike Parse and Generate.
                throw new Exception("/" + Property + " failed to clone: " + e.Message, e);
            }

        }

        #region IEqualityComparer<T> Members

        public bool Equals(T obj1, T obj2)
        {
            InitPropInfo(obj1.GetType());
            // If the property does not exist, the objects count as equal.
            if (propInfo != null)
            {
                // Object.Equals compares by value for boxed primitives and by each type's own
                // Equals otherwise.
                return Object.Equals(propInfo.GetValue(obj1, null), propInfo.GetValue(obj2, null));
            }
            return true;
        }

        public int GetHashCode(T obj)
        {
            // Hashes the compared property, so objects that compare equal hash alike.
            InitPropInfo(obj.GetType());
            if (propInfo != null)
            {
                object value = propInfo.GetValue(obj, null);
                return value == null ? 0 : value.GetHashCode();
            }
            return 0;
        }

        #endregion
    }


}
