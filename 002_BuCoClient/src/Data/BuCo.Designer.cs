namespace BuCoClient.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Basic class for saving the Configuration into a database table.
    /// </summary>
    public class BuCo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuCo"/> class.
        /// </summary>
        public BuCo()
        {
            this.AppLogs = new HashSet<AppLog>();
            this.SensorLogs = new HashSet<SensorLog>();
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string BuCoID { get; set; }

        /// <summary>
        /// Gets or sets the floor plans version.
        /// </summary>
        /// <value>
        /// The floor plans version.
        /// </value>
        public int FloorPlansVersion { get; set; }

        /// <summary>
        /// Gets or sets the database version.
        /// </summary>
        /// <value>
        /// The database version.
        /// </value>
        public int DBVersion { get; set; }

        /// <summary>
        /// Gets or sets the app logs. AppLogs are a logic container for a day of AppLogLines.
        /// </summary>
        /// <value>
        /// The app logs.
        /// </value>
        public virtual ICollection<AppLog> AppLogs { get; set; }

        /// <summary>
        /// Gets or sets the sensor logs. SensorLogs are a logic container for a day of SensorLogLines.
        /// </summary>
        /// <value>
        /// The sensor logs.
        /// </value>
        public virtual ICollection<SensorLog> SensorLogs { get; set; }
    }
}
