namespace BuCoClient.Data
{
    using System;
    using System.Data.Common;
    using System.Data.Entity;
    using System.IO;

    /// <summary>
    /// File-level helpers for the client's cache database: where its file is, what format the file
    /// has, and creating or deleting it (the SQLite provider creates no database for Entity Framework).
    /// </summary>
    public static class DbUtils
    {
        /// <summary>
        /// The database file formats told apart by their header.
        /// </summary>
        public enum SQLCEVersion
        {
            Unknown,
            SQLite3
        }

        /// <summary>
        /// The file named by a connection string's "data source", with |DataDirectory| replaced by the
        /// folder the application registered under "DataDirectory".
        /// </summary>
        public static string ExpandDatabasePath(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string dataSource = (string)builder["data source"];
            const string dataDirectory = "|DataDirectory|";
            if (dataSource.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
            {
                string folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                dataSource = Path.Combine(folder, dataSource.Substring(dataDirectory.Length).TrimStart('\\', '/'));
            }
            return dataSource;
        }

        /// <summary>
        /// Reads the file's header: SQLite starts with "SQLite format 3".
        /// </summary>
        public static SQLCEVersion DetermineVersion(string path)
        {
            var header = new byte[16];
            using (var file = File.OpenRead(path))
                if (file.Read(header, 0, header.Length) < header.Length)
                    return SQLCEVersion.Unknown;

            return System.Text.Encoding.ASCII.GetString(header) == "SQLite format 3\0" ? SQLCEVersion.SQLite3 : SQLCEVersion.Unknown;
        }

        /// <summary>
        /// Creates the cache's tables where they are missing, from the schema script beside the model.
        /// </summary>
        public static void CreateIfNotExists(Database database)
        {
            using (var script = typeof(DbUtils).Assembly.GetManifestResourceStream("BuCoCache.sql"))
            using (var reader = new StreamReader(script))
                database.ExecuteSqlCommand(reader.ReadToEnd());
        }

        /// <summary>
        /// Deletes the database file; the next CreateIfNotExists starts an empty one.
        /// </summary>
        public static void Delete(Database database)
        {
            string path = ExpandDatabasePath(database.Connection.ConnectionString);
            database.Connection.Close();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
