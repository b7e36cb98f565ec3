/*
 * Holds a sensor ID and an enabled flag for binding; each setter stores the value, then raises
 * PropertyChanged with the property's name, even when the value is unchanged.
 */
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// One sensor of a function parameter and whether the function uses it ("id|1").
    /// </summary>
    public class SensorParameter : INotifyPropertyChanged
    {
        private string id;
        public string ID
        {
            get { return id; }
            set { id = value; Changed("ID"); }
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Changed("Enabled"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // The handler is copied to a local so a subscriber removed after the null check cannot
            // leave a null delegate to call.
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
