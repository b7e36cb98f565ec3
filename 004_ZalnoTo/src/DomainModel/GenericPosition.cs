/*
 * Holds a position that views can bind to. Each setter stores its value and then raises
 * PropertyChanged with its own property name, so bound views see every edit, even one that sets
 * the same value again.
 */
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A named position and slat angle that functions move actuators to.
    /// </summary>
    public class GenericPosition : INotifyPropertyChanged
    {
        private string id;
        public string ID
        {
            get { return id; }
            set { id = value; Changed("ID"); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; Changed("Name"); }
        }

        private int position;
        public int Position
        {
            get { return position; }
            set { position = value; Changed("Position"); }
        }

        private int angle;
        public int Angle
        {
            get { return angle; }
            set { angle = value; Changed("Angle"); }
        }

        public GenericPosition()
        {
        }

        /// <summary>
        /// The name is the ID too.
        /// </summary>
        public GenericPosition(string name)
        {
            // Assigning the fields directly bypasses Changed, so construction raises no
            // PropertyChanged.
            this.id = name;
            this.name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
