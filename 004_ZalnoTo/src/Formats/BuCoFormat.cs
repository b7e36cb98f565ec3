/*
 * Describes how a BuCo and its child collections are read and written, in the encoding chosen by
 * the local flag: XML tokenizers when it is true, config and list tokenizers otherwise. Each child
 * collection is registered as a list parameter that pairs a child format built with the same flag,
 * an item factory and a list tokenizer named by the item key. Local mode also adds a Metadata
 * field.
 */
using System;

using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo.Formats
{
	public class BuCoFormat : Format<BuCo>
	{
		private static ITokenizer GetBuCoTokenizer(bool local)
		{
			if (local)
				return new XmlTokenizer("BuCo");
			else
				return new BuCoConfigTokenizer();
		}

		/// <summary>
		/// Remote lists get a hex value converter in the list tokenizer, while local XML lists get
		/// none.
		/// </summary>
		private static IListTokenizer GetListTokenizer(bool local, string name)
		{
			if (local)
				return new XmlListTokenizer(name);
			else
				return new BuCoListTokenizer(name, new HexValueConverter());
		}

		public BuCoFormat(bool local)
			: base(GetBuCoTokenizer(local))
		{
			Parameters.Add(new ListParameter<BuCo, Parameter>("parameter", "Parameters",
				new ParameterFormat(local),
				(BuCo o, Type t) => new Parameter(),
				GetListTokenizer(local, "parameter")));

			Parameters.Add(new ListParameter<BuCo, IPIO>("ipio", "IPIOs",
				new IPIOFormat(local, false),
				(BuCo o, Type t) => new IPIO(o),
				GetListTokenizer(local, "ipio")));

			Parameters.Add(new ListParameter<BuCo, Hardware>("hardware", "Hardware",
				new HardwareFormat(local),
				(BuCo o, Type t) => new Hardware(o),
				GetListTokenizer(local, "hardware")));

			// Groups are built from the runtime type t through a constructor that takes the owning
			// BuCo. If t has no such constructor, Activator throws, and a type that is not a Group
			// yields null through the as cast.
			Parameters.Add(new ListParameter<BuCo, Group>("group", "Groups",
				new GroupFormat(local),
				(BuCo o, Type t) => Activator.CreateInstance(t, new object[] { o }) as Group,
				GetListTokenizer(local, "group")));

			Parameters.Add(new ListParameter<BuCo, User>("user", "Users",
				new UserFormat(local),
				(BuCo o, Type t) => new User(o),
				GetListTokenizer(local, "user")));

			Parameters.Add(new ListParameter<BuCo, Actuator>("actuator", "Actuators",
				new ActuatorFormat(local),
				(BuCo o, Type t) => new Actuator(o),
				GetListTokenizer(local, "actuator")));

			Parameters.Add(new ListParameter<BuCo, Remote>("remote", "Remotes",
				new RemoteFormat(local),
				(BuCo o, Type t) => new Remote(o),
				GetListTokenizer(local, "remote")));

			Parameters.Add(new ListParameter<BuCo, Sensor>("sensor", "Sensors",
				new SensorFormat(local),
				(BuCo o, Type t) => new Sensor(o),
				GetListTokenizer(local, "sensor")));

			Parameters.Add(new ListParameter<BuCo, UserRemote>("user_remote", "UserRemotes",
				new UserRemoteFormat(local),
				(BuCo o, Type t) => new UserRemote(),
				GetListTokenizer(local, "user_remote")));

			Parameters.Add(new ListParameter<BuCo, ActuatorGroup>("act_group", "ActuatorGroups",
				new ActuatorGroupFormat(local),
				(BuCo o, Type t) => new ActuatorGroup(),
				GetListTokenizer(local, "act_group")));

			Parameters.Add(new ListParameter<BuCo, ActuatorHardware>("act_hardware", "ActuatorHardware",
				new ActuatorHardwareFormat(local),
				(BuCo o, Type t) => new ActuatorHardware(o),
				GetListTokenizer(local, "act_hardware")));

			// Remote output therefore carries no Metadata, and in local mode the field is optional
			// with an empty default.
			if (local)
			{
				Parameters.Add(new DelegateParameter<BuCo>("Metadata", MetadataParser, MetadataGenerator)
				{
					Required = false,
					Default = "",
					EqualityCallback = new BuCoMetadataFormat().Equals,
					HashCodeCallback = new BuCoMetadataFormat().GetHashCode,
					CloneCallback = new BuCoMetadataFormat().Clone
				});
			}
		}

		/// <summary>
		/// Parse receives the current object, and its result replaces obj through the ref argument.
		/// </summary>
		private void MetadataParser(DelegateParameter<BuCo> parameter, ref BuCo obj, string data)
		{
			BuCoMetadataFormat format = new BuCoMetadataFormat();
			obj = format.Parse(data, obj);
		}

		private string MetadataGenerator(DelegateParameter<BuCo> parameter, BuCo obj)
		{
			BuCoMetadataFormat format = new BuCoMetadataFormat();
			return format.Generate(obj);
		}
	}
}
