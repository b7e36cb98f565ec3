#region

using System;
using System.Collections.Generic;

#endregion

namespace BuCoClient.Data
{
    /// <summary>
    /// </summary>
    public class AppLog
    {
        /// <summary>
        /// </summary>
        public AppLog()
        {
            // Starts with an empty set so lines can be added to a new log without a null check
            // before the entity is loaded.
            AppLogLines = new HashSet<AppLogLine>();
        }

        /// <summary>
        /// </summary>
        public int AppLogID { get; set; }

        /// <summary>
        /// </summary>
        public string BuCoID { get; set; }

        /// <summary>
        /// </summary>
        public Nullable<DateTime> TimeTo { get; set; }

        /// <summary>
        /// </summary>
        public Nullable<DateTime> TimeFrom { get; set; }

        /// <summary>
        /// </summary>
        public long BuCoOffset { get; set; }

        /// <summary>
        /// </summary>
        public int BuCoConfigHash { get; set; }


        /// <summary>
        /// </summary>
        public virtual ICollection<AppLogLine> AppLogLines { get; set; }

        /// <summary>
        /// </summary>
        public virtual BuCo BuCo { get; set; }
    }
}
