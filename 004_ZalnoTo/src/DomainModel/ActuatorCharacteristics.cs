/*
 * Holds one actuator's fourteen integer attributes and converts them to and from one text line of
 * comma-separated values, written with Utils.ToHex and read with Utils.FromHex. The string
 * constructor and the FormatedString setter share one parsing path. Equals and GetHashCode rest on
 * ActuatorAddress alone, so two records with the same address match even when their other fields
 * differ.
 */
using ZalnoTo.Properties;
using System;

namespace ZalnoTo.DomainModel
{
    public class ActuatorCharacteristics
    {
        #region Default Constructor

        public ActuatorCharacteristics()
        {
        }

        /// <summary>
        /// Parses through the FormatedString setter, so a line with fewer than 14 fields throws
        /// here.
        /// </summary>
        public ActuatorCharacteristics(string formatstring)
        {
            FormatedString = formatstring;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Declaration order matches token positions 0 to 13 in FormatedString; a new field must go
        /// in the same position in both the getter and the setter.
        /// </summary>
        public int SystemID { get;set;}
        public int ActuatorAddress{ get;set;}
        public int BackboneAddress{ get;set;}
        public int NodeType{ get;set;}
        public int NodeSubType{ get;set;}
        public int ManufacturerID{ get;set;}
        public int MultiInformation{ get;set;}
        public int TimeStamp{ get;set;}
        public int SlaveType{ get;set;}
        public int SyderaProfile{ get;set;}
        public int Status2WKey{ get;set;}
        public int TimeClass{ get;set;}
        public int TransferStatus{ get;set;}
        public int NextActuator{ get;set;}

        #endregion

        public string NodeTypeString
        {
            get
            {
                return NodeType.ToString();
            }
            set
            {
                throw new NotImplementedException("ActuatorCharacteristics.NodeTypeString.set");
            }
        }

        public string FormatedString
        {
            get
            {
                // Fields are joined in the order the setter reads them, and the line ends in a
                // newline, which the setter trims off again.
                string outString = Utils.ToHex(SystemID) + ","
                                    + Utils.ToHex(ActuatorAddress) + ","
                                    + Utils.ToHex(BackboneAddress) + ","
                                    + Utils.ToHex(NodeType) + ","
                                    + Utils.ToHex(NodeSubType) + ","
                                    + Utils.ToHex(ManufacturerID) + ","
                                    + Utils.ToHex(MultiInformation) + ","
                                    + Utils.ToHex(TimeStamp) + ","
                                    + Utils.ToHex(SlaveType) + ","
                                    + Utils.ToHex(SyderaProfile) + ","
                                    + Utils.ToHex(Status2WKey) + ","
                                    + Utils.ToHex(TimeClass) + ","
                                    + Utils.ToHex(TransferStatus) + ","
                                    + Utils.ToHex(NextActuator) + "\n";

                return outString;
            }
            set
            {
                // Strips trailing newline and NUL characters so they do not end up inside the last
                // token.
                value = value.TrimEnd("\n\0".ToCharArray());

                string[] tok = value.Split(',');
                // Tokens past the fourteenth are ignored; with fewer, this throws before any
                // property is assigned, so the object keeps its previous values.
                if (tok.Length < 14)
                    throw new Exception("ActuatorCharacteristics.FormatedString: Invalid Format.");
                SystemID = Utils.FromHex(tok[0]);
                ActuatorAddress = Utils.FromHex(tok[1]);
                BackboneAddress = Utils.FromHex(tok[2]);
                NodeType = Utils.FromHex(tok[3]);
                NodeSubType = Utils.FromHex(tok[4]);
                ManufacturerID = Utils.FromHex(tok[5]);
                MultiInformation = Utils.FromHex(tok[6]);
                TimeStamp = Utils.FromHex(tok[7]);
                SlaveType = Utils.FromHex(tok[8]);
                SyderaProfile = Utils.FromHex(tok[9]);
                Status2WKey = Utils.FromHex(tok[10]);
                TimeClass = Utils.FromHex(tok[11]);
                TransferStatus = Utils.FromHex(tok[12]);
                NextActuator = Utils.FromHex(tok[13]);
            }
        }

        #region Override Operators
        public override bool Equals(object obj)
        {
            // Exact type comparison means a derived-class instance never equals a base instance,
            // even with the same address.
            if ((obj == null) || (GetType() != obj.GetType()))
                return false;

            ActuatorCharacteristics o = (ActuatorCharacteristics)obj;

            return o.ActuatorAddress == ActuatorAddress;
        }
        /// <summary>
        /// Uses only the address, as Equals does, so sets and dictionaries treat records with the
        /// same address as one key.
        /// </summary>
        public override int GetHashCode() => ActuatorAddress;

        public override string ToString()
        {
            return "Addess: " + ActuatorAddress.ToString() + " Type: " + NodeTypeString;
        }

        #endregion

    }
}
