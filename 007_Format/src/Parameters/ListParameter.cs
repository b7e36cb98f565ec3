using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Format.Tokenizers;

namespace Format.Parameters
{
    /// <summary>
    /// Defines a list of type ListT to be A property of the type ObjT
    /// </summary>
    /// <typeparam name="ObjT">object type</typeparam>
    /// <typeparam name="ListT">List type must be IEnumerable</typeparam>
    public class ListParameter<ObjT, ListT> : IFormatParameter<ObjT>, IEqualityComparer<ObjT>
    {
        /// <summary>
        /// Called to create each item before it is parsed or cloned; gets the owning object and the
        /// item type.
        /// </summary>
        public delegate ListT ObjectConstructor(ObjT parent, Type type);

        private PropertyInfo propInfo;
        private string property;

        /// <summary>
        /// Name of parameter
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Format parameter type
        /// </summary>
        public FormatParameterType Type { get; set; }
        /// <summary>
        /// Required or not
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Complex or not
        /// </summary>
        public bool IsComplex { get; set; }
        /// <summary>
        /// Readonly yes or no
        /// </summary>
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Does not add the the list, useful in testing mode
        /// </summary>
        public bool NoAdd { get; set; }

        public string Default { get; set; }

        /// <summary>
        /// Sub format
        /// eg.  Format: Name=T, Surname=D where T and D are Formats of String
        /// </summary>
        public Format<ListT> Format { get; set; }

        /// <summary>
        /// Property name, blank for no property
        /// </summary>
        public string Property
        {
            get
            {
                return property;
            }
            set
            {
                // A blank name leaves propInfo null, so the list is parsed but never stored. A
                // null name is not handled here and reaches GetProperty.
                if (value == "")
                {
                    propInfo = null;
                }
                else
                {
                    // The lookup runs on the static type ObjT, so an unknown name fails when the
                    // parameter is built.
                    PropertyInfo selectedInfo = typeof(ObjT).GetProperty(value);
                    if (selectedInfo == null)
                    {
                        throw new Exception("Property \"" + value + "\" does not exist in type \"" + typeof(ObjT).Name + "\"");
                    }
                    propInfo = selectedInfo;
                }

                property = value;
            }
        }
        public ObjectConstructor Constructor { get; set; }
        public IListTokenizer Tokenizer { get; set; }

        /// <summary>
        /// Initializes new ListParamter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="format">Format of T</param>
        /// <param name="constructor">Object constructor for new T, useful for Polymorphic type ListT</param>
        public ListParameter(string name, Format<ListT> format, ObjectConstructor constructor) 
        {
            Initialize(name, name, format, constructor, null);
        }

        /// <summary>
        /// Initializes new ListParamter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="property">Property name or blank</param>
        /// <param name="format">Format of T</param>
        /// <param name="constructor">Object constructor for new T, useful for Polymorphic type ListT</param>
        public ListParameter(string name, string property, Format<ListT> format, ObjectConstructor constructor)
        {
            Initialize(name, property, format, constructor, null);
        }

        /// <summary>
        /// Initializes new ListParamter
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="property">Property name or blank</param>
        /// <param name="format">Format of T</param>
        /// <param name="constructor">Object constructor for new T, useful for Polymorphic type ListT</param>
        /// <param name="tokenizer">Tokenzies T into multiple strings</param>
        public ListParameter(string name, string property, Format<ListT> format, ObjectConstructor constructor, IListTokenizer tokenizer) 
        {
            Initialize(name, property, format, constructor, tokenizer);
        }

        public void Initialize(string name, string property, Format<ListT> format, ObjectConstructor constructor, IListTokenizer tokenizer)
        {
            Name = name;
            Property = property;
            // The default is null and the format type is Ignore; list parameters always count as
            // complex.
            Default = null;
            Type = FormatParameterType.Ignore;
            Format = format;
            Constructor = constructor;
            Tokenizer = tokenizer;
            NoAdd = false;
            IsComplex = true;
        }

        public void Parse(ref ObjT obj, string data)
        {
            try
            {
                ICollection<ListT> collection = null;
                if (Property != "")
                {
                    // Existing items are added to, not replaced. If the property is not an
                    // ICollection of ListT, collection is null and the parsed items are thrown
                    // away.
                    collection = propInfo.GetValue(obj, null) as ICollection<ListT>;
                }
                if (Tokenizer == null)
                {
                    // With no tokenizer the whole data is a single item, and it replaces the
                    // property value.
                    ListT outList = Constructor(obj, typeof(ListT));
                    outList = Format.Parse(data, outList, obj);
                    if (propInfo != null && !NoAdd)
                    {
                        propInfo.SetValue(obj, outList, null);
                    }
                }
                else
                {
                    // With a tokenizer, each portion is parsed into a new item through Constructor
                    // and Format. An item equal to one the collection held before is not added
                    // again, so parsing into a filled object adds only what is new.
                    List<ListT> held = collection != null ? collection.ToList() : null;
                    foreach (string dataPortion in Tokenizer.Tokenize(data))
                    {
                        ListT outList = Constructor(obj, typeof(ListT));
                        outList = Format.Parse(dataPortion, outList, obj);
                        if (collection != null && !NoAdd && !held.Contains(outList))
                        {
                            collection.Add(outList);
                        }
                    }
                    if (propInfo != null && !NoAdd)
                    {
                        // The same collection is written back; this stores null if the property
                        // was not a collection.
                        propInfo.SetValue(obj, collection, null);
                    }
                }


            }
            catch (Exception e)
            {
                // The parameter name goes in front of the message, so nested failures read as a
                // path such as /outer/inner.
                throw new Exception("/" + Name + " failed to parse with exception: " + e.Message, e);
            }
        }

        public string Generate(ObjT obj)
        {
            try
            {
                ICollection<ListT> collection = null;
                object outObj = null;
                if (Property != "")
                {
                    object o = propInfo.GetValue(obj, null);
                    collection = o as ICollection<ListT>;
                    outObj = o;
                }
                if (Tokenizer != null)
                { // need tokenizer, loop
                    // Default is returned only when the value is not a collection; a collection
                    // with no items still goes through the tokenizer.
                    if (collection == null && Default != null)
                    {
                        return Default;
                    }
                    List<string> outList = new List<string>();
                    foreach (ListT toGen in collection)
                    {

                        outList.Add(Format.Generate(toGen));
                    }
                    return Tokenizer.UnTokenize(outList);
                }
                else
                {
                    if (outObj == null && Default != null)
                    {
                        return Default;
                    }
                    // With no tokenizer the property value is generated as a single item.
                    return Format.Generate((ListT)(outObj));
                }

            }
            catch (Exception e)
            {
                throw new Exception("/" + Name + " failed to generate with exception: " + e.Message, e);
            }
        }

        public void Clone(ObjT src, ref ObjT dst)
        {
            // A blank property holds no list, so there is nothing to clone.
            if (propInfo == null)
            {
                return;
            }
            object objSrc = propInfo.GetValue(src, null);
            ICollection<ListT> collectionSrc = objSrc as ICollection<ListT>;

            object objDst = propInfo.GetValue(dst, null);
            ICollection<ListT> collectionDst = objDst as ICollection<ListT>;
            // A value that is not a collection, with no tokenizer, is cloned as one new item built
            // by Constructor.
            if (collectionSrc == null && Tokenizer == null)
            {
                ListT toGen = (ListT)objSrc;
                ListT x = Constructor(dst, typeof (ListT));
                x = Format.Clone(toGen, ref x);
                if (propInfo != null && !NoAdd)
                {
                    propInfo.SetValue(dst, x, null);
                }
            }
            else
            {
                if (collectionDst != null && collectionSrc != null)
                {
                    // When the counts match, items are cloned in place pairwise in order.
                    // Otherwise source items are appended to whatever dst already holds, so a
                    // non-empty dst ends up holding more items than src.
                    if (collectionDst.Count == collectionSrc.Count)
                    {
                        var itSrc = collectionSrc.GetEnumerator();
                        var itDst = collectionDst.GetEnumerator();
                        while (itSrc.MoveNext() && itDst.MoveNext())
                        {
                            ListT dstObj = itDst.Current;
                            Format.Clone(itSrc.Current, ref dstObj);
                        }
                    }
                    else
                    {
                        foreach (ListT toGen in collectionSrc)
                        {
                            // Each item is constructed from its runtime type, so subclasses of
                            // ListT stay the same type.
                            ListT x = Constructor.Invoke(dst, toGen.GetType());
                            collectionDst.Add(Format.Clone(toGen, ref x));
                        }
                    }

                }

                // This runs even when either collection is null.
                propInfo.SetValue(dst, collectionDst, null);
            }
        }

        #region IEqualityComparer<ObjT> Members

        public bool Equals(ObjT obj1, ObjT obj2)
        {
            // With a blank property there is no list to compare, so the objects count as equal.
            if (propInfo == null)
            {
                return true;
            }
            ICollection<ListT> collection1 = propInfo.GetValue(obj1, null) as ICollection<ListT>;
            ICollection<ListT> collection2 = propInfo.GetValue(obj2, null) as ICollection<ListT>;
            if (collection1 != null && collection2 != null) // list (or Tokenized)
            {
                // Order matters: items are compared in sequence using Format as the item comparer.
                return collection1.SequenceEqual(collection2, Format);
            }
            // Two values that are not collections always count as equal, even if they differ.
            if (collection1 == null && collection2 == null) // single
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(ObjT obj)
        {
            // Hashes the item count, so objects whose lists compare equal hash alike.
            if (propInfo == null)
            {
                return 0;
            }
            ICollection<ListT> collection = propInfo.GetValue(obj, null) as ICollection<ListT>;
            return collection == null ? 0 : collection.Count;
        }

        #endregion
    }
}
