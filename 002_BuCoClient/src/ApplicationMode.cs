namespace BuCoClient
{
    /// <summary>
    /// Describes, what kind of configuration switch BuCoClient offers.
    /// </summary>
    public enum ApplicationMode {
        /// <summary>
        /// BuCoClient can't change the configuration, it can only watch.
        /// </summary>
        Operation,

        /// <summary>
        /// BuCoClient can switch from one configuration to another.
        /// </summary>
        Configuration
    }
}
