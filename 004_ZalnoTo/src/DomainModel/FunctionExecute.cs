using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Execute entry of a function: runs Command (or the timer commands CommandTimers) during Timer
    /// whenever Matrix holds. All four are IDs within the owning function. An entry with a
    /// ConditionalParameter1 is generated only when that parameter's value meets the Condition
    /// against ConditionalParameter2.
    /// </summary>
    [XmlRoot("execute")]
    public class FunctionExecute : INotifyPropertyChanged
    {
        private int internalID = -1;

        [XmlAttribute("id")]
        public string ID { get; set; }
        [XmlAttribute("matrix")]
        public string Matrix { get; set; }
        [XmlAttribute("command")]
        public string Command { get; set; }
        [XmlAttribute("timer")]
        public string Timer { get; set; }
        [XmlAttribute("commandtimers")]
        public string CommandTimers { get; set; }
        [XmlAttribute("conditionalparameter1")]
        public string ConditionalParameter1 { get; set; }
        [XmlAttribute("conditionalparameter2")]
        public string ConditionalParameter2 { get; set; }
        /// <summary>
        /// Name of the FunctionConditionOperator the value is compared with; Equals and NotEquals
        /// are the ones that apply.
        /// </summary>
        [XmlAttribute("condition")]
        public string ConditionString { get; set; }

        /// <summary>
        /// Number of the entry in the BuCo's script, the line number the BuCo reports back. An
        /// entry without one takes the next number of its function's BuCo (GenerateExecuteID) on
        /// first read; without a BuCo it stays -1. Per BuCo, so not kept in a clone.
        /// </summary>
        [XmlIgnore]
        public int InternalID
        {
            get
            {
                if (!IsInternalIDSet && Function != null && Function.BuCo != null)
                    InternalID = Function.BuCo.GenerateExecuteID();
                return internalID;
            }
            set
            {
                internalID = value;
                Changed("InternalID");
            }
        }

        [XmlIgnore]
        public bool IsInternalIDSet
        {
            get { return internalID >= 0; }
        }

        /// <summary>
        /// Parent function, set when the entry is added to its ExecuteList.
        /// </summary>
        [XmlIgnore]
        public Function Function { get; set; }

        [XmlIgnore]
        public bool ShouldBeGenerated
        {
            get
            {
                if (Function == null || String.IsNullOrEmpty(ConditionalParameter1))
                    return true;

                string value = Function.GetParameterValue(ConditionalParameter1, "");
                bool equal = String.Equals(value, ConditionalParameter2 ?? "", StringComparison.OrdinalIgnoreCase);
                return ConditionString == FunctionConditionOperator.NotEquals.ToString() ? !equal : equal;
            }
        }

        public FunctionExecute()
        {
            ConditionString = FunctionConditionOperator.Equals.ToString();
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
