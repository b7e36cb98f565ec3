using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Utilities.Locations
{
    public class CitiesEntities : DbContext
    {
        /// <summary>
        /// Opens the database of the connection string, or of the one it names ("name=...") in the
        /// application config file.
        /// </summary>
        public CitiesEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// The model comes from the mapped database, so building it from these classes throws here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<City> Cities { get; set; }
        public DbSet<Country> Countries { get; set; }
        public DbSet<Region> Regions { get; set; }
        public DbSet<TimeZone> TimeZones { get; set; }
    }
}
