namespace BuCoClient.Data
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// Base Class for the Client-Side Database.
    /// </summary>
    /// <seealso cref="System.Data.Entity.DbContext" />
    /// <seealso cref="System.IDisposable" />
    public class BuCoCacheEntities : DbContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuCoCacheEntities"/> class.
        /// </summary>
        public BuCoCacheEntities()
            : base("name=BuCoCacheEntities")
        {
        }

        /// <summary>
        /// This method is called when the model for a derived context has been initialized, but
        /// before the model has been locked down and used to initialize the context.  The default
        /// implementation of this method does nothing, but it can be overridden in a derived class
        /// such that the model can be further configured before it is locked down.
        /// </summary>
        /// <param name="modelBuilder">The builder that defines the model for the context being created.</param>
        /// <remarks>
        /// Typically, this method is called only once when the first instance of a derived context
        /// is created.  The model for that context is then cached and is for all further instances of
        /// the context in the app domain.  This caching can be disabled by setting the ModelCaching
        /// property on the given ModelBuidler, but note that this can seriously degrade performance.
        /// More control over caching is provided through use of the DbModelBuilder and DbContextFactory
        /// classes directly.
        /// </remarks>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building the model from these classes.
            // This context can therefore only run with the mapping named in the
            // "BuCoCacheEntities" connection string, and any schema change has to be made in that
            // model, not in code.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// Gets or sets the app logs.
        /// </summary>
        /// <value>
        /// The app logs.
        /// </value>
        public DbSet<AppLog> AppLogs { get; set; }

        /// <summary>
        /// Gets or sets the app log lines.
        /// </summary>
        /// <value>
        /// The app log lines.
        /// </value>
        public DbSet<AppLogLine> AppLogLines { get; set; }

        /// <summary>
        /// Gets or sets the buco.
        /// </summary>
        /// <value>
        /// The buco.
        /// </value>
        public DbSet<BuCo> BuCoes { get; set; }

        /// <summary>
        /// Gets or sets the sensor logs.
        /// </summary>
        /// <value>
        /// The sensor logs.
        /// </value>
        public DbSet<SensorLog> SensorLogs { get; set; }

        /// <summary>
        /// Gets or sets the sensor log lines.
        /// </summary>
        /// <value>
        /// The sensor log lines.
        /// </value>
        public DbSet<SensorLogLine> SensorLogLines { get; set; }
    }
}
