/*
 * Holds one command of a function as XML attributes: delays, position, angle, sun tracking and
 * force-auto values stay raw strings, and the error action enum is carried through a string
 * property. The owning Function sets the Function reference when the command is added to its
 * Commands list, and ShouldBeGenerated uses that reference to search the function's execute list.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    [XmlRoot("command")]
    public class FunctionCommand
    {
        [XmlAttribute("id")]
        public string ID { get; set; }
        [XmlAttribute("ondelay")]
        public string OnDelay { get; set; }
        [XmlAttribute("offdelay")]
        public string OffDelay { get; set; }
        [XmlAttribute("position")]
        public string Position { get; set; }
        [XmlAttribute("angle")]
        public string Angle { get; set; }
        [XmlAttribute("suntrack")]
        public string Suntrack { get; set; }
        [XmlAttribute("suntrackparameters")]
        public string SuntrackParameters { get; set; }
        [XmlAttribute("forceauto")]
        public string ForceAuto { get; set; }
        [XmlAttribute("erroractive")]
        public bool ErrorActive { get; set; }
        [XmlIgnore]
        public Function Function { get; set; }
        [XmlIgnore]
        public FunctionCommandErrorAction ErrorAction { get; set; }
        [XmlAttribute("erroraction")]
        public string ErrorActionString
        {
            // XML bridge for ErrorAction: written as the enum name and read back with
            // case-sensitive Enum.Parse, which throws for a value that is not a member name.
            get
            {
                return ErrorAction.ToString();
            }

            set
            {
                ErrorAction = (FunctionCommandErrorAction)Enum.Parse(typeof(FunctionCommandErrorAction), value);
            }
        }
        public bool ShouldBeGenerated
        {
            get
            {
                // True when not attached to a function; otherwise true only when some execute
                // entry names this command's ID and itself should be generated.
                if (Function == null) return true;
                return Function.ExecuteList.Any(exe => exe.Command == ID && exe.ShouldBeGenerated);
            }
        }

        public override string ToString()
        {
            // ID and the sun-tracking values are left out of the text.
            return "Command: " + "OnDelay: " + OnDelay +
                                  " OffDelay: " + OffDelay +
                                  " Position: " + Position +
                                  " Angle: " + Angle +
                                  " ErrorActive: " + ErrorActive +
                                  " ErrorAction: " + ErrorActionString;
        }
    }
   
}
