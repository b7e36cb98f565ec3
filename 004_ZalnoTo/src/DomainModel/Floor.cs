/*
 * Represents one facade row. On creation it builds its openings with columns numbered from 0 and
 * subscribes to the facade's ActuatorAdded and ActuatorRemoved events. Those handlers keep each
 * opening's Actuator in step with actuators whose start row equals this floor's Number, covering
 * the start column and the linked openings to its right. Two floors are equal when they share the
 * facade instance and number.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Utilities;

namespace ZalnoTo.DomainModel
{
    public class Floor : INotifyPropertyChanged
    {
        private Facade facade;
        private int number;
        private string name;

        public Facade Facade
        {
            get { return facade; }
        }

        public int Number
        {
            get
            {
                return number;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                Changed("Name");
            }
        }

        public BindingCollection<Opening> Openings
        {
            get;
            private set;
        }

        public Floor(Facade facade, int floorNum, int numOpenings, string name)
        {
            Initialize(facade, floorNum, numOpenings, name);
        }

        void Initialize(Facade facade, int floorNum, int numOpenings, string name)
        {
            Openings = new BindingCollection<Opening>();

            this.facade = facade;
            number = floorNum;
            this.name = name;

            var numOpenings2 = numOpenings;
            // The post-decrement runs the loop numOpenings times while numOpenings2 - numOpenings
            // - 1 counts upward: for 3 the columns are 0, 1, 2.
            while (numOpenings-- > 0)
            {
                var opening = new Opening(this, numOpenings2 - numOpenings - 1);
                Openings.Add(opening);
            }

            // Action Handling needed, when subpart actuator is removed the Openings within this floor must
            // Update so they don't hold a reference to the removed Actuator
            facade.ActuatorAdded += Group_Actuators_Added;
            facade.ActuatorRemoved += Group_Actuators_Removed;
        }

        private void Group_Actuators_Removed(Actuator act, Group grp)
        {
            if (act == null)
                return;

            // Only actuators starting on this floor are handled; every Floor of the facade
            // receives each event.
            if (act.FacadeRow != number)
                return;

            // Also remove Link Opened ones
            for (var n = act.NumLinkedOpenings + 1; n >= 0; n--) // Remove all openings directly right of actuator startposition
            {
                // Clears columns from FacadeColumn up to FacadeColumn + NumLinkedOpenings + 1;
                // columns with no opening are skipped.
                var opening = GetOpening(act.FacadeColumn + n);
                if (opening != null)
                    opening.Actuator = null;
            }
        }

        private void Group_Actuators_Added(Actuator act, Group grp)
        {
            if (act == null)
                return;

            if (act.FacadeRow != number)
                return;

            for (var n = act.NumLinkedOpenings; n >= 0; n--) // Assign all openings from actuator startposition over its linked openings
            {
                // Assigns the start column and the NumLinkedOpenings columns to its right: start
                // column 2 with one linked opening covers columns 2 and 3.
                var opening = GetOpening(act.FacadeColumn + n);
                if (opening != null)
                    opening.Actuator = act;
            }
        }

        Opening GetOpening(int index)
        {
            // Returns null for a column that is not on this floor.
            return Openings.FirstOrDefault(a => a.Column == index);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Floor);
        }

        /// <summary>
        /// Equality is by facade reference and floor Number, not by name or openings.
        /// </summary>
        public bool Equals(Floor obj)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)obj) == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (this.Facade != obj.Facade || this.Number != obj.Number)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "Number: " + Number + " Columns: " + Openings.Count + " Facade: " + this.Facade.ID;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
