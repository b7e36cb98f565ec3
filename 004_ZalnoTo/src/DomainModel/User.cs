using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using ZalnoTo.Properties;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// User identity
    /// </summary>
    public class User : ModelObject, IEditableObject
    {
        #region record fields
        private string password;
        /// <summary>
        /// Password
        /// </summary>
        public string Password { get { return password; } set { password = value; Changed("Password"); } }
        private UserType userType;
        /// <summary>
        /// Account type
        /// </summary>
        public UserType UserType { get { return userType; } set { userType = value; Changed("UserType"); } }
        #endregion

        /// <summary>
        /// Back reference to root object
        /// </summary>
        public BuCo buco { get; set; }

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public User() { }

        /// <summary>
        /// Explicit constructor
        /// </summary>
        /// <param name="b">back reference to the root of the model object hierarchy</param>
        public User(BuCo b)
        {
            buco = b;
        }
        #endregion

        /// <summary>
        /// Returns false when some user in buCo.Users already has exactly this ID (case-sensitive),
        /// leaving the IDs unchanged. The buco back reference is set even then.
        /// </summary>
        public bool ChangeID(string newID, BuCo buCo)
        {
            buco = buCo;
            if (buCo.Users.Any(u => u.ID == newID)) return false;
            // Captured before ID is overwritten, because it selects the links to rename.
            string oldID = this.ID;
            this.ID = newID;
            // Materialised first, so every link with the old ID is collected before any of them is
            // renamed.
            foreach (UserRemote ur in buCo.UserRemotes.Where(u => u.UserID == oldID).ToList())
            {
                ur.UserID = newID;
            }

            return true;
        }

        /// <summary>
        /// Collection of users; used in descriptive validation methods.
        /// </summary>
        protected override IEnumerable<IModelObject> collection { get { return buco.Users.Cast<IModelObject>(); } }
        /// <summary>
        /// Descriptive validation.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = null;
                // Returns null when valid and for every other column. A duplicate error replaces
                // an empty-name error.
                if (columnName == "ID")
                {
                    if (string.IsNullOrEmpty(ID)) error = Resources.strNameCannotBeEmpty;
                    // Case is ignored under the current culture, so "Admin" and "admin" clash.
                    if (collection != null && collection.Any(a => a != this
                        && string.Equals(a.ID, ID, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        error = string.Format(Resources.strUsernameAlreadyExist);
                    }
                }
                return error;
            }
        }

        /// <summary>
        /// true if model object is in an edit TX, otherwise false
        /// </summary>
        bool inTx = false;
        User backup = null;
        public void BeginEdit()
        {
            // Nested BeginEdit calls are ignored, so the shallow snapshot is taken only once per
            // transaction.
            if (!inTx)
            {
                inTx = true;
                backup = this.MemberwiseClone() as User;
            }
        }

        public void CancelEdit()
        {
            if (inTx)
            {
                // Restored through the setters, so change notifications fire for each field.
                ID = backup.ID;
                UserType = backup.UserType;
                Name = backup.Name;
                Password = backup.Password;

                inTx = false;
            }
        }

        public void EndEdit()
        {
            if (inTx)
            {
                backup = null;
                inTx = false;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as User);
        }

        /// <summary>
        /// Users are equal by ID, and hash by it, so a BuCo's Users keep one of each.
        /// </summary>
        public bool Equals(User obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj != null && ID == obj.ID;
        }

        public override int GetHashCode()
        {
            // By reference, as the other model objects: the client edits the IDs of objects held in bound lists.
            return base.GetHashCode();
        }
    }
}
