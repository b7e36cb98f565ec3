/*
 * Describes the "Metadata" XML document that a BuCo sends and receives. The document is a set of
 * list sections plus a license, and every section is optional with an empty default. Each list
 * section pairs its own XmlListTokenizer tag with an element format and a factory lambda that
 * supplies the element to fill. The license goes through custom parse and generate delegates
 * instead of a format. Generating it also writes VIRTUAL_REMOTE_EXPIRE onto the BuCo, so
 * serializing has a side effect on the object.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// Format used by the BuCo to send and receive metadata
	/// </summary>
	public class BuCoMetadataFormat : Format<BuCo>
	{
		public BuCoMetadataFormat() : base(new XmlTokenizer("Metadata"))
		{
			// The time period, position, suntrack and function factories ignore the BuCo and
			// return fresh instances.
			Parameters.Add(new ListParameter<BuCo, TimePeriod>("TimePeriods", "TimePeriods", new TimePeriodFormat(),
			                                                 (o, t) => { return new TimePeriod(); }, new XmlListTokenizer("TimePeriods"))
			             { Required = false, Default = "" });
			Parameters.Add(new ListParameter<BuCo, GenericPosition>("Positions", "Positions", new GenericPositionFormat(),
			                                                      (o, t) => { return new GenericPosition(); }, new XmlListTokenizer("Positions"))
			             { Required = false, Default = "" });
			Parameters.Add(new ListParameter<BuCo, SuntrackPosition>("SuntrackPositions", "SuntrackPositions", new SuntrackPositionFormat(),
			                                                        (o, t) => { return new SuntrackPosition(); }, new XmlListTokenizer("SuntrackPositions"))
			             { Required = false, Default = "" });
			Parameters.Add(new ListParameter<BuCo, Function>("Functions", "Functions", new FunctionFormat(),
			                                               (o, t) => { return new Function(); }, new XmlListTokenizer("Functions"))
			             { Required = false, Default = "" });
			Parameters.Add(new ListParameter<BuCo, Group>("GroupMetadata", "Groups", new GroupMetadataFormat(),
			                                            (o, t) => { return null; }, new XmlListTokenizer("GroupMetadata"))
			             { Required = false, Default = "", NoAdd = true });
			// The factory yields null, but ActuatorMetadataFormat.Parsing replaces it with the
			// BuCo's existing actuator by ID. Entries in this section can therefore only describe
			// actuators the BuCo already holds.
			Parameters.Add(new ListParameter<BuCo, Actuator>("ActuatorMetadata", "Actuators", new ActuatorMetadataFormat(),
			                                               (o, t) => { return null; }, new XmlListTokenizer("ActuatorMetadata"))
			             { Required = false, Default = "", NoAdd = true });
			// Remote and sensor factories, like hardware below, pass the owning BuCo into the
			// constructor.
			Parameters.Add(new ListParameter<BuCo, Remote>("RemoteMetadata", "Remotes", new RemoteMetadataFormat(),
			                                             (o, t) => { return new Remote(o); }, new XmlListTokenizer("RemoteMetadata"))
			             { Required = false, Default = "", NoAdd = true });
			Parameters.Add(new ListParameter<BuCo, Sensor>("SensorMetadata", "Sensors", new SensorMetadataFormat(),
			                                             (o, t) => { return new Sensor(o); }, new XmlListTokenizer("SensorMetadata"))
			             { Required = false, Default = "", NoAdd = true });
			// Reuses FunctionFormat under a separate tag and member, so the library is kept apart
			// from the Functions list.
			Parameters.Add(new ListParameter<BuCo, Function>("FunctionsLibrary", "FunctionsLibrary", new FunctionFormat(),
			                                               (o, t) => { return new Function(); }, new XmlListTokenizer("FunctionsLibrary"))
			             { Required = false, Default = "" });
			Parameters.Add(new ListParameter<BuCo, Hardware>("HardwareMetadata", "Hardware", new HardwareMetadataFormat(),
			                                               (o, t) => { return new Hardware(o); }, new XmlListTokenizer("HardwareMetadata"))
			             { Required = false, Default = "" });
			// Equality compares the licenses' string forms, hashing uses License.GetHashCode, and
			// cloning goes through CloneLicense. All three dereference License, so it must be
			// non-null on both objects.
			Parameters.Add(new DelegateParameter<BuCo>("License",
			                                         new DelegateParameter<BuCo>.ParseDelegate<BuCo>(LicenseDeSerializer),
			                                         new DelegateParameter<BuCo>.GenerateDelegate<BuCo>(LicenseSerializer))
			             { Required = false, Default = "", EqualityCallback = (BuCo obj1, BuCo obj2) =>
			              { return obj1.License.ToString().Equals(obj2.License.ToString()); },
			              HashCodeCallback = (BuCo obj) =>
			              { return obj.License.GetHashCode(); },
			              CloneCallback = CloneLicense
			             });
			// Unlike the other factories, this one adds the new script to o.Scripts itself before
			// returning it.
			Parameters.Add(new ListParameter<BuCo, Script>("ScriptMetadata", "Scripts", new ScriptMetadataFormat(),
			                                               (o, t) =>
			                                               {
			                                               	Script script = new Script(o);
			                                               	o.Scripts.Add(script);
			                                               	return script;
			                                               }, new XmlListTokenizer("ScriptMetadata"))
			             { Required = false, Default = "" });
		}
		
		#region LicenseCallbacks
		
		// Parse license, this function is called automatically when the license is in the XML 
		void LicenseDeSerializer(DelegateParameter<BuCo> parameter, ref BuCo obj, string data)
		{
		    obj.License = Utilities.License.FromXml(data);
			// Ties the parsed license to this BuCo's MACAddress. This format does not read
			// MACAddress, so it must already be set on obj.
			obj.License.BuCoID= obj.MACAddress;
		}
		
		// Generate XML data for license, this function is called automatically when the class is serialized
		string LicenseSerializer(DelegateParameter<BuCo> parameter, BuCo obj)
		{
			// The expiry is taken from the "Web-switches" key. A missing or invalid key gives -1.
			// A valid key gives its expiration date as a Unix timestamp in a long.
			Utilities.LicenseKey virtualRemoteLicense = obj.License["Web-switches"];
			long expire=(virtualRemoteLicense != null && virtualRemoteLicense.IsKeyValid) ? Utilities.Timestamp.ToUnixTimestampLong(virtualRemoteLicense.ExpirationDate) : -1L;
			
			// Serializing mutates the BuCo by storing the expiry as text. For example, a missing
			// key stores "-1".
			obj.SetParameter("VIRTUAL_REMOTE_EXPIRE", expire.ToString());
			
			// This is the same string form that the equality callback compares.
			return obj.License.ToString();
		}
		
		// Callback used to clone the license
		BuCo CloneLicense(BuCo src, ref BuCo dst)
		{
			// If Clone returns something other than a License, the as cast leaves dst.License
			// null. The method both sets dst through ref and returns it.
			dst.License = src.License.Clone() as Utilities.License;
		    
		    return dst;
		}
		
		#endregion
	}
}
