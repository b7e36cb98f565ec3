using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;

namespace Format
{
    /// <summary>
    /// Maps T to text and back through the parameter list; also compares and copies objects field
    /// by field.
    /// </summary>
    public class Format<T> : IEqualityComparer<T>
    {
        public delegate T ObjectConstructor();

        public ITokenizer Tokenizer { get; set; }

        public List<IFormatParameter<T>> Parameters { get; set; }

        public IValueConverter Converter { get; set; }

        public Type TargetType { get { return typeof(T); } }

        public bool ThrowOnNullObject { get; set; }

        public Format() { Parameters = new List<IFormatParameter<T>>(); }
        public Format(ITokenizer tokenizer) { Parameters = new List<IFormatParameter<T>>(); Tokenizer = tokenizer; }
        public Format(ITokenizer tokenizer, IValueConverter converter) { Parameters = new List<IFormatParameter<T>>(); Tokenizer = tokenizer; Converter = converter; }

        /// <summary>
        /// Generates datastring from object
        /// </summary>
        /// <returns>String parsed from object</returns>
        public virtual string Generate(T obj)
		{
			// Every failure, including a null object when ThrowOnNullObject is set, reaches the
			// caller wrapped in a FormatParserException.
			try
			{
				// The hook may replace the object, so the null check comes after it.
				Generating(ref obj);

				if (obj == null)
				{
					if (ThrowOnNullObject)
					{
						throw new ArgumentException("Object reference null");
					}
					else
					{
						return null;
					}
				}

				List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();

				foreach (var parameter in Parameters)
				{
					// Read-only parameters are only parsed, never written.
					if (!parameter.IsReadOnly)
					{
						var value = parameter.Generate(obj);
						// A null value drops the field from the output unless it is required;
						// Default is not applied here.
						if (value != null)
						{
							if (Converter != null)
							{
								value = Converter.ConvertFrom(value, parameter.Type);
							}

							KeyValuePair<string, string> pair = new KeyValuePair<string, string>(parameter.Name, value);
							keyValues.Add(pair);
						}
						else if (parameter.Required == true)
						{
							throw new Exception("Required parameter \"" + parameter.Name + "\" null.");
						}
					}
				}

				// Unlike Parse, there is no check for a null Tokenizer here.
				var data = Tokenizer.UnTokenize(keyValues);

				Generated(ref data);

				return data;
			}
			catch (Exception ex)
			{
				throw new FormatParserException("Failed to Generate string from " + typeof(T) + ", process failed with message: " + ex.Message, ex);
			}
		}

        /// <summary>
        /// Same as the string overload but without the Generated hook; a null object writes nothing
        /// to the stream.
        /// </summary>
        public virtual void Generate(T obj, ref Stream stream)
        {
            try
            {
                Generating(ref obj);

                if (obj == null)
                {
                    if (ThrowOnNullObject)
                    {
                        throw new ArgumentException("Object reference null");
                    }
                    else
                    {
                        return;
                    }
                }
                
                List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();

                foreach (var parameter in Parameters)
                {
                    if (!parameter.IsReadOnly)
                    {
                        var value = parameter.Generate(obj);
                        if (value != null)
                        {
                            if (Converter != null)
                            {
                                value = Converter.ConvertFrom(value, parameter.Type);
                            }

                            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(parameter.Name, value);
                            keyValues.Add(pair);
                        }
                        else if (parameter.Required == true)
                        {
                            throw new Exception("Required parameter \"" + parameter.Name + "\" null.");
                        }
                    }
                }

                Tokenizer.UnTokenize(keyValues, ref stream);
            }
            catch(Exception ex)
            {
                throw new FormatParserException("Failed to Generate string from " + typeof(T) + ", process failed with message: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Parses datastring into object
        /// </summary>
        public virtual T Parse(string data, T obj)
        {
            return Parse(data, obj, null);
        }

        /// <summary>
        /// Parse data string to object
        /// </summary>
        /// <param name="data">Data string which contains the parameters</param>
        /// <param name="obj">Object in which data is parsed into</param>
        /// <param name="parent">Parent object if the parsed object has a parent. NULL if the parsed object has no parent.</param>
        /// <returns>Returns the object from where it was parsed from.</returns>
        public virtual T Parse(string data, T obj, object parent)
        {
            try
            {
                List<string> parsed = new List<string>();

                // The hook runs before tokenizing and may rewrite the raw text.
                Parsing(ref data);

                if(Tokenizer == null)
                {
                    throw new Exception("No tokenizer set.");
                }

                Dictionary<string, string> keyValues = new Dictionary<string, string>();

                foreach (var kv in Tokenizer.Tokenize(data))
                {
                    // On a duplicate key the last value wins.
                    keyValues[kv.Key] = kv.Value;
                }

                // The hook may create or replace obj; a null result then ends the parse with no
                // fields set.
                Parsing(keyValues, ref obj, parent);

                if (obj == null)
                {
                    if(ThrowOnNullObject)
                    {
                        throw new ArgumentException("Object reference null");
                    }
                    else
                    {
                        return obj;
                    }
                }

                foreach (var parameter in Parameters)
                {
                    string value;
                    if (keyValues.TryGetValue(parameter.Name, out value))
                    {
                        // Ignore values reach the parameter unconverted.
                        if ((Converter != null) && parameter.Type != FormatParameterType.Ignore)
                        {
                            value = Converter.ConvertTo(value, parameter.Type);
                        }

                        parsed.Add(parameter.Name);

                        parameter.Parse(ref obj, value);
                    }
                }

                // The second pass must follow the first so that defaults fill only fields absent
                // from the input; a required field that is missing throws even when it has a
                // default.
                foreach (var parameter in Parameters)
                {
                    if (!parsed.Contains(parameter.Name))
                    {
                        if (parameter.Required == true)
                        {
                            throw new ArgumentException("Input data does not contain all the required parameters. Missing: " + parameter.Name);
                        }
                        else if (parameter.Default != null)
                        {
                            // Defaults are passed to Parse as they are, without the converter.
                            parameter.Parse(ref obj, parameter.Default);
                        }
                    }
                }

                Parsed(ref obj);

                return obj;
            }
            catch (Exception ex)
            {
                throw new FormatParserException("Failed to Parse string into " + typeof(T) + ", process failed with message: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Triggered when generating a string from an object
        /// </summary>
        public virtual void Generating(ref T obj)
        {

        }

        /// <summary>
        /// Triggered when generating a string has finished and set to a string, untokenized.
        /// </summary>
        /// <param name="data">String that was generated.</param>
        public virtual void Generated(ref string data)
        {

        }

        /// <summary>
        /// Triggered when parsing a string into an object
        /// </summary>
        public virtual void Parsing(ref string data)
        {

        }

        /// <summary>
        /// Hook without the parent; the three-argument overload calls it by default.
        /// </summary>
        public virtual void Parsing(Dictionary<string, string> parameters, ref T obj)
        {
            
        }

        /// <summary>
        /// Parse data string to object
        /// </summary>
        /// <param name="parameters">Data dictionary containing the parameters</param>
        /// <param name="obj">Object in which data is parsed into</param>
        /// <param name="parent">Parent object if the parsed object has a parent. NULL if the parsed object has no parent.</param>
        public virtual void Parsing(Dictionary<string, string> parameters, ref T obj, object parent)
        {
            Parsing(parameters, ref obj);
        }

        /// <summary>
        /// Triggered when parsing is completed into an object
        /// </summary>
        public virtual void Parsed(ref T obj)
        {

        }

        /// <summary>
        /// Objects are equal only if every parameter says so; with no parameters, any two objects
        /// are equal.
        /// </summary>
        public bool Equals(T obj1, T obj2)
        {
            bool ret = Parameters.All((p) =>
            {
                return p.Equals(obj1, obj2);
            });

            return ret;
        }

        /// <summary>
        /// Copies each parameter from src into dst and returns dst; a null src returns null and dst
        /// is left untouched.
        /// </summary>
        public T Clone(T src, ref T dst)
        {
            try
			{
				if (src == null)
				{
					if (ThrowOnNullObject)
					{
						throw new ArgumentException("Object reference null");
					}

					return src;
				}

                foreach (var parameter in Parameters)
                {
                    parameter.Clone(src, ref dst);
                }

                return dst;
            }
            catch (Exception ex)
            {
                throw new FormatParserException("Failed to Parse string into " + typeof(T) + ", process failed with message: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the same hash for every object so that objects equal per Equals always share a
        /// hash; Equals decides the comparison.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
