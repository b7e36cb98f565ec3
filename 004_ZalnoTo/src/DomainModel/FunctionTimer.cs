using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Timer of a function. Period, StartTime and StopTime name the function parameters that hold
    /// the time period and the daily window; they are resolved when the script is generated.
    /// </summary>
    [XmlRoot("timer")]
    public class FunctionTimer
    {
        [XmlAttribute("id")]
        public string ID { get; set; }
        [XmlAttribute("period")]
        public string Period { get; set; }
        [XmlAttribute("starttime")]
        public string StartTime { get; set; }
        [XmlAttribute("stoptime")]
        public string StopTime { get; set; }
    }
}
