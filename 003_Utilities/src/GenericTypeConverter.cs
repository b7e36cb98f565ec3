using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

namespace Utilities
{
	/// <summary>
	/// This class can be used when there is need to convert between specific classes.
	/// </summary>
	public class GenericTypeConverter : TypeConverter
	{
		public delegate object ConvertionDelegate(object value, object tag);

		/// <summary>
		/// Keyed by a (source type, destination type) pair. Tag is passed unchanged to every
		/// delegate.
		/// </summary>
		public Dictionary<KeyValuePair<Type, Type>, ConvertionDelegate> Converters { get; set; }
		public object Tag { get; set; }

		public GenericTypeConverter()
		{
			Initialize(null);
		}

		public GenericTypeConverter(object tag)
		{
			Initialize(tag);
		}

		private void Initialize(object tag)
		{
			this.Tag = tag;
			// Starts empty, so every conversion goes to the base converter until entries are
			// added.
			this.Converters = new Dictionary<KeyValuePair<Type, Type>, ConvertionDelegate>();
		}

		/// <summary>
		/// Gets the converted object
		/// </summary>
		/// <param name="context">Context of converted object</param>
		/// <param name="culture">Information about the culture</param>
		/// <param name="val">Value to be converted</param>
		/// <param name="destinationType">Destination type</param>
		/// <returns>Converted value</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
		{
			// Compared by exact runtime type, so derived types do not match a registered base
			// type.
			Type sourceType = val.GetType();

			//Find convert for given type
			foreach (KeyValuePair<Type, Type> c in this.Converters.Keys)
				if (c.Key == sourceType && c.Value == destinationType)
				{
					ConvertionDelegate s = this.Converters[c];
					// A pair registered with a null delegate falls through to the base converter.
					if (s != null)
						//Convert
						return s(val, this.Tag);
				}

			return base.ConvertTo(context, culture, val, destinationType);
		}

	}
}
