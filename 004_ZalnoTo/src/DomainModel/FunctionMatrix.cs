/*
 * Describes one XML matrix entry that has an ID and a list of conditions. It reports whether it is
 * a default matrix and whether its parent function needs it generated. The parent link is not
 * serialized, so it must be assigned after loading before ShouldBeGenerated can check the
 * function's executes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    [XmlRoot("matrix")]
    public class FunctionMatrix
    {
        [XmlAttribute("id")]
        public string ID { get; set; }

        [XmlArray("conditions")]
        [XmlArrayItem("condition", typeof(FunctionCondition))]
        public List<FunctionCondition> Conditions { get; set; }

        public bool IsDefault
        {
            get
            {
                // For example, no conditions, or conditions [AlwaysTrue, AlwaysTrue], give true,
                // while adding one condition with any other operator gives false.
                if(Conditions == null || Conditions.Count == 0)
                {
                    return true;
                }

                return Conditions.All(c => c.Operator == FunctionConditionOperator.AlwaysTrue);
            }
        }

        #region Under Parent Function
        [XmlIgnore]
        public Function Function { get; set; }

        /// <summary>
        /// Returns true, if at least one execute in the parent function exists that should be generated
        /// </summary>
        [XmlIgnore]
        public bool ShouldBeGenerated
        {
            get
            {
                // A matrix that is not attached to a function is treated as needing generation.
                if (this.Function == null)
                    return true;

                return Function.ExecuteList.Any(exe => exe.Matrix == ID && exe.ShouldBeGenerated);
            }
        }
        #endregion

        public FunctionMatrix()
        {
            Conditions = new List<FunctionCondition>();
        }

        #region Methods
        public override string ToString()
        {
            return "Matrix: " + ID;
        }
        #endregion
    }
}
