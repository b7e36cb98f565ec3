using System.ComponentModel;
namespace ZalnoTo.DomainModel
{
    public class UserRemote : INotifyPropertyChanged
    {
        private string userID;
        public string UserID { get { return userID; } set { userID = value; Changed("UserID"); } }
        private string remoteID;
        public string RemoteID { get { return remoteID; } set { remoteID = value; Changed("RemoteID"); } }
        private UserRemoteAccess access;
        public UserRemoteAccess Access { get { return access; } set { access = value; Changed("Access"); } }

        public UserRemote() { }

        /// <summary>
        /// A link is the user and remote it joins, whatever its access.
        /// </summary>
        public override bool Equals(object obj)
        {
            UserRemote other = obj as UserRemote;
            return other != null && UserID == other.UserID && RemoteID == other.RemoteID;
        }

        public override int GetHashCode()
        {
            // By reference, as the other model objects: the client edits the IDs of objects held in bound lists.
            return base.GetHashCode();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires on every set, even when the value is unchanged.
        /// </summary>
        private void Changed(string property)
        {
            // The handler is copied first, so an unsubscribe after the null check cannot make the
            // call fail.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
