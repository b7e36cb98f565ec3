/*
 * Keeps an admin account's name and user level, raising PropertyChanged after each assignment.
 */
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    public class AdminUser : INotifyPropertyChanged
    {
        string username;
        UserLevel level;

        public string Username { get => username; set { username = value; Changed("Username"); } }
        public UserLevel Level { get => level; set { level = value; Changed("Level"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string property)
        {
            // Copying the handler first means an unsubscribe after the null check cannot cause a
            // null call.
            var pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(property));
        }
    }
}
