/*
 * Holds the named suntrack limits as bindable properties; each setter stores its value and raises
 * PropertyChanged for that one property. There are no range checks and no check of one value
 * against another, so a minimum move larger than the maximum is kept as given.
 */
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// The named limits of sun tracking: the furthest position and angle, the smallest move worth
    /// making, and the position and angle used where tracking is not supported.
    /// </summary>
    public class SuntrackPosition : INotifyPropertyChanged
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

        private int maximumPosition;
        public int MaximumPosition
        {
            get { return maximumPosition; }
            set { maximumPosition = value; Changed("MaximumPosition"); }
        }

        private int maximumAngle;
        public int MaximumAngle
        {
            get { return maximumAngle; }
            set { maximumAngle = value; Changed("MaximumAngle"); }
        }

        private int minimumPositionMove;
        public int MinimumPositionMove
        {
            get { return minimumPositionMove; }
            set { minimumPositionMove = value; Changed("MinimumPositionMove"); }
        }

        private int minimumAngleMove;
        public int MinimumAngleMove
        {
            get { return minimumAngleMove; }
            set { minimumAngleMove = value; Changed("MinimumAngleMove"); }
        }

        private int unsupportedPosition;
        public int UnsupportedPosition
        {
            get { return unsupportedPosition; }
            set { unsupportedPosition = value; Changed("UnsupportedPosition"); }
        }

        private int unsupportedAngle;
        public int UnsupportedAngle
        {
            get { return unsupportedAngle; }
            set { unsupportedAngle = value; Changed("UnsupportedAngle"); }
        }

        /// <summary>
        /// Leaves ID and Name null and every limit at zero until they are set.
        /// </summary>
        public SuntrackPosition()
        {
        }

        /// <summary>
        /// The name is the ID too.
        /// </summary>
        public SuntrackPosition(string name)
        {
            // The fields are written directly, so no PropertyChanged is raised; no handler can be
            // attached before the constructor returns anyway.
            this.id = name;
            this.name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // The local copy keeps the handler from changing between the null check and the call.
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
