/*
 * Represents one cell of a facade grid, placed at its floor's row and its own column. It does not
 * store its actuator. Each read asks the floor's facade for whatever actuator sits at
 * (floor.Number, column). Assigning an actuator stamps that actuator with this position. IsLinked
 * and HasActuator are derived from the looked-up actuator.
 */
using System;

namespace ZalnoTo.DomainModel
{
    public class Opening : System.ComponentModel.INotifyPropertyChanged 
    {
        private Floor floor;
        /// <summary>
        /// Holds -1 until a constructor assigns the real column.
        /// </summary>
        private int column = -1;

        public int Column
        {
            get { return column; }
            set { column = value; Changed("Column"); }
        }


        public bool HasActuator { get { return Actuator != null; } }
        public Actuator Actuator
        {
            // Every access repeats the facade lookup, so the result follows the facade rather than
            // this object.
            get { return Floor.Facade.GetActuator(floor.Number, column); }
            set
            {
                // A null value changes nothing, so it cannot clear the slot. Only the
                // notifications are raised.
                if ( value != null)
                {
                    value.FacadeRow = floor.Number;
                    value.FacadeColumn = column;
                }
                Changed("Actuator"); Changed("IsLinked"); Changed("HasActuator");
            }
        }

        public Floor Floor
        {
            get { return floor; }
            set { floor = value; Changed("Floor"); }
        }

        public bool IsLinked {
            get {
                Actuator act = Actuator;
                return act != null && act.IsLinked;
            }
        }


        public Opening(Floor floor, int column)
        {
            this.Floor  = floor;
            this.Column = column;
        }

        /// <summary>
        /// Floor and Column must be set before Actuator, because the Actuator setter reads
        /// floor.Number and column to stamp the actuator.
        /// </summary>
        public Opening(Floor floor, int column, Actuator act)
        {
            this.Floor = floor;
            this.Column = column;
            this.Actuator = act;
        }
       


        public override bool Equals(object obj)
        {
            return Equals(obj as Opening);
        }

        public bool Equals(Opening obj)
        {
            if (Object.ReferenceEquals(this, obj)) return true;
            if (Object.ReferenceEquals(obj, null)) return false;
            // Floor is not compared. Openings with the same column and the same looked-up actuator
            // are equal.
            if (Actuator != obj.Actuator || this.Column != obj.Column) return false;
            return true;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            string act = Actuator == null ? "null" : Actuator.ID;
            // For example, column 3 with actuator "A1" gives "Column: 3Actuator: A1".
            return "Column: " + this.Column + "Actuator: " + act;
        }

        #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            var rl = PropertyChanged;
            if (rl != null)
                rl(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    
    }
}
