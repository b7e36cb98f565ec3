/*
 * Pairs of static converters, each taking a boxed value and returning it boxed in the paired
 * representation, used as delegates in type-to-type converter tables such as the one in
 * HardwareStatusFormat. Enum conversions cast the underlying number, while time conversions go
 * through Timestamp helpers or whole seconds. DegreeToGroupDirection maps a compass bearing to one
 * of sixteen direction sectors. GroupDirectionToDegree maps a direction back through the
 * CardinalDirection enum by member name.
 */
using System;
using ZalnoTo.DomainModel;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using Utilities;

namespace ZalnoTo.FormatHelpers
{
    /// <summary>
    /// A class that converts between different value types.
    /// </summary>
    public static class BuCoConverters
    {
        public static object IntToGroupType(object obj, object tag)
        {
            // Unboxing needs the exact boxed type, so a boxed long or byte throws
            // InvalidCastException here. Any int is accepted, even one that matches no named
            // member.
            int x = (int)obj;
            return (GroupType)x;
        }

        public static object GroupTypeToInt(object obj, object tag)
        {
            GroupType type = (GroupType)obj;
            return (int)type;
        }

        public static object IntToHardwareType(object obj, object tag)
        {
            int x = (int)obj;
            return (HardwareType)x;
        }

        public static object HardwareTypeToInt(object obj, object tag)
        {
            HardwareType type = (HardwareType)obj;
            return (int)type;
        }

        public static object IntToHardwareErrorType(object obj, object tag)
        {
            int x = (int)obj;
            return (HardwareStatus.Error)x;
        }

        public static object HardwareErrorTypeToInt(object obj, object tag)
        {
            HardwareStatus.Error type = (HardwareStatus.Error)obj;
            return (int)type;
        }

        public static object IntToHardwarePortType(object obj, object tag)
        {
            int x = (int)obj;
            return (HardwarePortType)x;
        }

        public static object HardwarePortTypeToInt(object obj, object tag)
        {
            HardwarePortType type = (HardwarePortType)obj;
            return (int)type;
        }

        public static object LongWordToDateTime(object obj, object tag)
        {
            // Only a boxed uint is accepted; the conversion itself is left to Timestamp.
            uint x = (uint)obj;
            return Timestamp.FromUnixTimestamp(x, true);
        }

        public static object DateTimeToLongWord(object obj, object tag)
        {
            DateTime dt = (DateTime)obj;
            return Timestamp.ToUnixTimestamp(dt, true);
        }

        public static object WordToTimeSpan(object obj, object tag)
        {
            UInt16 value = (UInt16)obj;
            return TimeSpan.FromSeconds(value);
        }

        public static object TimeSpanToWord(object obj, object tag)
        {
            TimeSpan value = (TimeSpan)obj;
            // TotalSeconds is truncated toward zero by the cast, so 90.7 seconds becomes 90. The
            // word form holds at most 65535 seconds.
            return (UInt16)value.TotalSeconds;
        }


        public static object LongWordToTimeSpan(object obj, object tag)
        {
            uint x = (uint)obj;
            return TimeSpan.FromSeconds(x);
        }

        public static object TimeSpanToLongWord(object obj, object tag)
        {
            TimeSpan value = (TimeSpan)obj;
            return (uint)value.TotalSeconds;
        }

       

        public static object ByteToSensorType(object obj, object tag)
        {
            // The boxed value must be a byte; it is widened to int before the enum cast, and
            // SensorTypeToByte narrows back through int to byte.
            int x = (byte)obj;
            return (SensorType)x;
        }
        
        public static object SensorTypeToByte(object obj, object tag)
        {
            SensorType type = (SensorType)obj;
            return (byte)(int)type;
        }

        public static object IntToUserType(object obj, object tag)
        {
            int x = (int)obj;
            return (UserType)x;
        }

        public static object UserTypeToInt(object obj, object tag)
        {
            UserType type = (UserType)obj;
            return (int)type;
        }

        public static object ByteToRemoteButtonCommand(object obj, object tag)
        {
            int x = (byte)obj;
            return (RemoteButtonCommand)x;
        }

        public static object RemoteButtonCommandToByte(object obj, object tag)
        {
            RemoteButtonCommand type = (RemoteButtonCommand)obj;
            return (byte)(int)type;
        }

        public static object ByteToRemoteType(object obj, object tag)
        {
            int x = (byte)obj;
            return (RemoteType)x;
        }

        public static object RemoteTypeToByte(object obj, object tag)
        {
            RemoteType type = (RemoteType)obj;
            return (byte)(int)type;
        }

        public static object IntToActuatorType(object obj, object tag)
        {
            int x = (int)obj;
            return (ActuatorType)x;
        }

        public static object ActuatorTypeToInt(object obj, object tag)
        {
            ActuatorType type = (ActuatorType)obj;
            return (int)type;
        }

        public static object IntToGroupDirection(object obj, object tag)
        {
            int x = (int)obj;
            return (GroupDirection)x;
        }

        public static object GroupDirectionToInt(object obj, object tag)
        {
            GroupDirection d = (GroupDirection)obj;
            return (int)d;
        }
        
        public static object DegreeToGroupDirection(object obj, object tag)
        {
            // The bearing arrives as a boxed int and is compared as a double. Branches are tried
            // in order, so where two ranges touch, the earlier branch wins. Examples: 45 gives
            // NorthEast, 350 and -5 give North, and 11 gives North rather than NorthNorthEast.
            double d = (Int32)obj;
            // North wraps around zero, so it is the only sector tested with "or"; each other
            // sector is one span of 22.5 degrees.
            if(d>348.25 || d<=11.25){
                // Each branch returns the enum's numeric value boxed as int, not the enum itself.
                return (int)GroupDirection.North;
            }else if(d>10.75 && d<=33.25){
                return (int)GroupDirection.NorthNorthEast;
            }else if(d>33.75 && d<=56.25){
                return (int)GroupDirection.NorthEast;
            }else if(d>55.75 && d<=78.25){
                return (int)GroupDirection.EastNorthEast;
            }else if(d>78.75 && d<=101.25){
                return (int)GroupDirection.East;
            }else if(d>100.75 && d<=123.25){
                return (int)GroupDirection.EastSouthEast;
            }else if(d>123.75 && d<=146.25){
                return (int)GroupDirection.SouthEast;
            }else if(d>145.75 && d<=168.25){
                return (int)GroupDirection.SouthSouthEast;
            }else if(d>168.75 && d<=191.25){
                return (int)GroupDirection.South;
            }else if(d>190.75 && d<=213.25){
                return (int)GroupDirection.SouthSouthWest;
            }else if(d>213.75 && d<=236.25){
                return (int)GroupDirection.SouthWest;
            }else if(d>235.75 && d<=258.25){
                return (int)GroupDirection.WestSouthWest;
            }else if(d>258.75 && d<=281.25){
                return (int)GroupDirection.West;
            }else if(d>280.75 && d<=303.25){
                return (int)GroupDirection.WestNorthWest;
            }else if(d>303.75 && d<=326.25){
                return (int)GroupDirection.NorthWest;
            }else if(d > 325.75 && d <= 348.25)
            {
                return (int)GroupDirection.NorthNorthWest;
            }
            return (int)obj;
        }

        public static object GroupDirectionToDegree(object obj, object tag)
        {
            // Turns the value into its GroupDirection member name and parses that name as a
            // CardinalDirection, so the result is the number of the CardinalDirection member with
            // the same name; both enums must share member names. An undefined value makes GetName
            // return null and Enum.Parse throw, and a name missing from CardinalDirection also
            // throws.
            return (int)Enum.Parse(typeof(CardinalDirection), Enum.GetName(typeof(GroupDirection), obj));
        }
    }
}
