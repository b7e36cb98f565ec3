/*
 * Maps IPIO records to IPIO objects. When parsing with no target, it reuses the IPIO already held
 * by the BuCo property under the same ID instead of creating a duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	public class IPIOFormat : Format<IPIO>
	{
		private static ITokenizer GetTokenizer(bool local)
		{
			if (local)
				return new XmlTokenizer("ipio");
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

		/// <summary>
		/// Must be set before Parsing runs with a null obj, otherwise reading BuCo.IPIOs throws a
		/// NullReferenceException.
		/// </summary>
		public BuCo BuCo { get; set; }

		public IPIOFormat(bool local, bool include_state)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			Parameters.Add(new Parameter<IPIO>("ipio_id", "ID", FormatParameterType.String));

			// Runtime state fields are added only when include_state is true; BuCoFormat passes
			// false, so a BuCo configuration carries just ID and Emulated.
			if (include_state)
			{
				Parameters.Add(new Parameter<IPIO>("macaddr", "Address", FormatParameterType.String));
				Parameters.Add(new Parameter<IPIO>("port", "Port", FormatParameterType.String));
				Parameters.Add(new Parameter<IPIO>("host", "Host", FormatParameterType.String));
				Parameters.Add(new Parameter<IPIO>("last_uptime", "LastUptime", FormatParameterType.Integer));
				Parameters.Add(new Parameter<IPIO>("reboot_cnt", "RebootCount", FormatParameterType.Integer) { Default = "0", Required = false });
				Parameters.Add(new Parameter<IPIO>("restart_cnt", "RestartCount", FormatParameterType.Integer) { Default = "0", Required = false });
				Parameters.Add(new Parameter<IPIO>("version", "SoftwareVersion", FormatParameterType.String) { Default = "Unknown", Required = false });
				Parameters.Add(new Parameter<IPIO>("state", "State", FormatParameterType.Integer) { Default = "0", Required = false });
			}

			Parameters.Add(new Parameter<IPIO>("emulated", "Emulated", FormatParameterType.Bool));
		}

		/// <summary>
		/// The lookup takes the first IPIO whose ID matches, and with no match a fresh IPIO owned
		/// by BuCo is made. base.Parsing then fills the fields in either case.
		/// </summary>
		public override void Parsing(Dictionary<string, string> parameters, ref IPIO obj)
		{
			if (obj == null)
			{
				obj = BuCo.IPIOs.FirstOrDefault(i => i.ID == parameters["ipio_id"]);

				if (obj == null)
					obj = new IPIO(BuCo);
			}

			base.Parsing(parameters, ref obj);
		}
	}
}
