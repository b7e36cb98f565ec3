/*
 * Maps group records to Group objects, XML-tokenized when local and as name/value pairs with
 * hex-escaped values otherwise, and picks the Group subclass from the numeric type field while
 * parsing.
 */
using System;
using System.Collections.Generic;

using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	class GroupFormat : Format<Group>
	{
		private static ITokenizer GetTokenizer(bool local)
		{
			if (local)
				return new XmlTokenizer("group");
			else
				return new NameValueTokenizer();
		}

		private static IValueConverter GetValueConverter(bool local)
		{
			if (local)
				return null;
			else
				return new HexEscapeValueConverter();
		}

		public GroupFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			Parameters.Add(new Parameter<Group>("group_id", "ID"));
			Parameters.Add(new Parameter<Group>("group_name", "Name"));
			Parameters.Add(new Parameter<Group>("type", "Type", FormatParameterType.Integer));
			Parameters.Add(new Parameter<Group>("group_address", "Address", FormatParameterType.Integer) { Required = false, Default = "-1" });
		}

		/// <summary>
		/// When parent is a BuCo, type picks the subclass, so 3 gives SecurityGroup. Any other
		/// value, such as 1, keeps a non-null obj or else makes a plain Group. A missing or
		/// non-numeric type throws, and a non-BuCo parent leaves obj as it was passed.
		/// </summary>
		public override void Parsing(Dictionary<string, string> parameters, ref Group obj, object parent)
		{
			BuCo buco = parent as BuCo;

			if (buco != null)
			{
				switch (int.Parse(parameters["type"]))
				{
					case 4:
						obj = new LocalGroup(buco);
						break;

					case 5:
						obj = new ComfortGroup(buco);
						break;

					case 3:
						obj = new SecurityGroup(buco);
						break;

					case 2:
						obj = new Facade(buco);
						break;
				}

				// Still null
				if (obj == null)
					obj = new Group(buco);
			}
		}
	}
}
