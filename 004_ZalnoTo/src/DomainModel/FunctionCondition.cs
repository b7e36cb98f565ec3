/*
 * Describes one condition as XML attributes: sensors, compare values, span and error settings are
 * kept as plain values, and the operator and sensor composition enums go through string properties
 * for serialization.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    [XmlRoot("condition")]
    public class FunctionCondition
    {
        [XmlAttribute("sensors")]
        public string Sensors { get; set; }
        [XmlAttribute("comparevalue")]
        public string CompareValue { get; set; }
        [XmlAttribute("offcomparevalue")]
        public string OffCompareValue { get; set; }
        [XmlAttribute("span")]
        public string Span { get; set; }
        [XmlAttribute("erroractive")]
        public bool ErrorActive { get; set; }
        /// <summary>
        /// Serialized by XmlSerializer's own enum handling, unlike Operator and SensorComposition.
        /// </summary>
        [XmlAttribute("erroraction")]
        public FunctionErrorAction ErrorAction { get; set; }

        [XmlIgnore]
        public FunctionConditionComposition SensorComposition { get; set; }
        [XmlIgnore]
        public FunctionConditionOperator Operator { get; set; }

        [XmlAttribute("operator")]
        public string OperatorString
        {
            get
            {
                return Operator.ToString();
            }

            set
            {
                // Case-sensitive Enum.Parse makes deserialization fail for a value that is not an
                // exact member name; SensorCompositionString below behaves the same way.
                Operator = (FunctionConditionOperator)Enum.Parse(typeof(FunctionConditionOperator), value);
            }
        }
        [XmlAttribute("sensorcomposition")]
        public string SensorCompositionString
        {
            get
            {
                return SensorComposition.ToString();
            }

            set
            {
                SensorComposition = (FunctionConditionComposition)Enum.Parse(typeof(FunctionConditionComposition), value);
            }
        }

        public override string ToString()
        {
            // Shows Sensors, the composition in parentheses, the operator name and CompareValue;
            // OffCompareValue, Span and the error settings are omitted.
            return "Condition: " + Sensors + "(" + SensorCompositionString + ") " + OperatorString + " " + CompareValue;
        }
    }

}
