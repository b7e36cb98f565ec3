/*
 * Describes how a RemoteButton is written to and read from name/value text with hex-escaped
 * values, by registering seven parameters on the base format. Four of them are the press, hold,
 * long-hold and release commands. They are declared as bytes and share one converter that maps
 * between byte and RemoteButtonCommand.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Format.Tokenizers;
using Format;
using Format.Parameters;
using Format.Converters;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo.Formats
{
    public class RemoteButtonFormat : Format<RemoteButton>
    {
        public RemoteButtonFormat()
            : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            // One converter serves all four command parameters. It holds one conversion for each
            // direction, keyed by the pair of source and target types.
            GenericTypeConverter commandConverter = new GenericTypeConverter();

            commandConverter.Converters.Add(new KeyValuePair<Type, Type>(typeof(byte), typeof(RemoteButtonCommand)), BuCoConverters.ByteToRemoteButtonCommand);
            commandConverter.Converters.Add(new KeyValuePair<Type, Type>(typeof(RemoteButtonCommand), typeof(byte)), BuCoConverters.RemoteButtonCommandToByte);

            Parameters.Add(new Parameter<RemoteButton>("remote_id", "RemoteID", FormatParameterType.String));
            Parameters.Add(new Parameter<RemoteButton>("button_nr", "ButtonNumber", FormatParameterType.Byte));
            Parameters.Add(new Parameter<RemoteButton>("button_cmd_press", "PressCommand", FormatParameterType.Byte, commandConverter));
            Parameters.Add(new Parameter<RemoteButton>("button_cmd_hold", "HoldCommand", FormatParameterType.Byte, commandConverter));
            Parameters.Add(new Parameter<RemoteButton>("button_cmd_hold_long", "HoldLongCommand", FormatParameterType.Byte, commandConverter));
            Parameters.Add(new Parameter<RemoteButton>("button_cmd_release", "ReleaseCommand", FormatParameterType.Byte, commandConverter));
            Parameters.Add(new Parameter<RemoteButton>("button_val", "ButtonValue", FormatParameterType.Number));
        }
    }    
}
