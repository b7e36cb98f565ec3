using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A binding collection of model objects that can also be reached by their ID.
    /// </summary>
    public class IModelObjectCollection<T> : BindingCollection<T>, ICollection<T> where T : class, IModelObject
    {
        /// <summary>
        /// Returns the first object with this ID, or null when there is none.
        /// </summary>
        public T TryGet(string id)
        {
            return this.FirstOrDefault(o => o.ID == id);
        }

        /// <summary>
        /// Same as TryGet: an unknown ID gives null.
        /// </summary>
        public T this[string id]
        {
            get
            {
                return TryGet(id);
            }
        }

        public bool Contains(string id)
        {
            return TryGet(id) != null;
        }
    }
}
