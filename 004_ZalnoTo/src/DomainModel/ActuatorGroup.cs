/*
 * Pairs an actuator ID with a group ID as a value: two instances are equal when both IDs match,
 * and the hash combines the same two IDs, so pairs work as dictionary keys or set members.
 * ActuatorGroupEventArg carries the resolved Actuator and Group objects plus whether the pair was
 * added or removed.
 */
using System;

namespace ZalnoTo.DomainModel
{
    public class ActuatorGroup
    {
        /// <summary>
        /// ActuatorID
        /// </summary>
        public string ActuatorID { get; set; }

        /// <summary>
        /// Group ID
        /// </summary>
        public string GroupID { get; set; }

        /// <summary>
        /// The parameterless form uses empty strings, not null, for both IDs.
        /// </summary>
        public ActuatorGroup()
        {
            Initialize("", "");
        }

        public ActuatorGroup(string actuatorID, string groupID)
        {
            Initialize(actuatorID, groupID);
        }

        private void Initialize(string actuatorID, string groupID)
        {
            ActuatorID = actuatorID;
            GroupID = groupID;
        }

        #region Equals and GetHashCode implementation
        public override bool Equals(object obj)
        {
            return Equals(obj as ActuatorGroup);
        }

        public bool Equals(ActuatorGroup obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (ReferenceEquals(obj, null))
                return false;

            return (this.ActuatorID == obj.ActuatorID) && (this.GroupID == obj.GroupID);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Null IDs contribute 0, keeping the hash consistent with Equals, where two null
                // IDs compare equal.
                hash = hash * 23 + (ActuatorID != null ? ActuatorID.GetHashCode() : 0);
                hash = hash * 23 + (GroupID != null ? GroupID.GetHashCode() : 0);
                return hash;
            }
        }
        #endregion

        public override string ToString()
        {
            return this.ActuatorID + " <-> " + this.GroupID;
        }
    }

    public class ActuatorGroupEventArg : EventArgs
    {
        public enum ActuatorGroupAction
        {
            Add,
            Remove
        }

        public Actuator Actuator
        {
            get;
            set;
        }

        public Group Group
        {
            get;
            set;
        }

        public ActuatorGroupAction Action
        {
            get;
            set;
        }
    }

}
