using System;
using System.Collections.Generic;

namespace ZalnoTo
{
    /// <summary>
    /// Equality by ID only, so two distinct objects with the same ID count as duplicates in sets
    /// and Distinct.
    /// </summary>
    public class ModelObjectComparer : IEqualityComparer<DomainModel.IModelObject>
    {
        /// <summary>
        /// Compares IDs of IModelObjects
        /// </summary>
        public bool Equals(DomainModel.IModelObject x, DomainModel.IModelObject y)
        {
            // Throws if either argument is null; two objects with null IDs compare equal.
            return x.ID == y.ID;
        }

        /// <summary>
        /// Returns the HashCode of the ID
        /// </summary>
        public int GetHashCode(DomainModel.IModelObject obj)
        {
            // Null-ID objects hash by instance; Equals still treats them as equal, so such objects
            // may fall into different buckets.
            return obj.ID == null ? obj.GetHashCode() : obj.ID.GetHashCode();
        }
    }
}
