using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Utilities.Locations
{
    public class CitiesEntities : DbContext
    {
        /// <summary>
        /// Reads the connection string named CitiesEntities from the application config file.
        /// </summary>
        public CitiesEntities()
            : base("name=CitiesEntities")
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
