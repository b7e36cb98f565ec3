/*
 * A format parameter whose parsing, generating, comparison, hashing and cloning are supplied as
 * delegates rather than built in. Both constructors set the type to String, mark the parameter
 * required and set the default to an empty string. All other behaviour comes from the callback
 * properties, which can be set after construction.
 */
namespace Format.Parameters
{
    public class DelegateParameter<T> : IFormatParameter<T>, System.Collections.Generic.IEqualityComparer<T>
    {
        public delegate void ParseDelegate<PT>(DelegateParameter<PT> parameter, ref PT obj, string data);
        public delegate string GenerateDelegate<GT>(DelegateParameter<GT> parameter, GT obj);
        public delegate bool EqualityDelegate(T obj1, T obj2);
        public delegate int HashCodeDelegate(T obj);
        public delegate T CloneDelegate(T src, ref T dst);

        public ParseDelegate<T> Parser { get; set; }
        public GenerateDelegate<T> Generator { get; set; }
        public EqualityDelegate EqualityCallback { get; set; }
        public HashCodeDelegate HashCodeCallback { get; set; }
        public CloneDelegate CloneCallback { get; set; }

        public DelegateParameter()
        {
            Initialize("", FormatParameterType.String, true, "", null, null);
        }
        public DelegateParameter(string name, ParseDelegate<T> parser, GenerateDelegate<T> generator)
        {
            Initialize(name, FormatParameterType.String, true, "", parser, generator);
        }

        private void Initialize(string name, FormatParameterType type, bool required, string defaultValue, ParseDelegate<T> parser, GenerateDelegate<T> generator)
        {
            this.Name = name;
            this.Type = type;
            this.Required = required;
            this.Default = defaultValue;
            this.Parser = parser;
            this.Generator = generator;
        }

        #region Format Parameters
        public string Name { get; set; }
        public FormatParameterType Type { get; set; }
        public bool Required { get; set; }
        public bool IsComplex { get; set; }

        public string Default { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Does nothing when no Parser is set, leaving obj unchanged.
        /// </summary>
        public void Parse(ref T obj, string data)
        {
            this.Parser?.Invoke(this, ref obj, data);
        }

        /// <summary>
        /// Without a Generator this returns Default, which both constructors set to an empty string
        /// rather than null.
        /// </summary>
        public string Generate(T obj)
        {
            if(this.Generator != null)
            {
                return this.Generator(this, obj);
            }
            return this.Default;
        }

        /// <summary>
        /// Without a CloneCallback, dst is left as it was.
        /// </summary>
        public void Clone(T src, ref T dst)
        {
            this.CloneCallback?.Invoke(src, ref dst);
        }

        #endregion

        /// <summary>
        /// Unlike Parse and Clone, comparison and hashing have no fallback, and a missing callback
        /// throws InvalidOperationException.
        /// </summary>
        public bool Equals(T obj1, T obj2)
        {
            if (EqualityCallback != null)
            {
                return EqualityCallback(obj1, obj2);
            }

            throw new System.InvalidOperationException("EqualityCallback must be set");
        }

        public int GetHashCode(T obj)
        {
            if (HashCodeCallback != null)
            {
                return HashCodeCallback(obj);
            }

            throw new System.InvalidOperationException("HashCodeCallback must be set");

        }
    }
}
