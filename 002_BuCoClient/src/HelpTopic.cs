namespace BuCoClient
{
    /// <summary>
    /// The different help topics.
    /// </summary>
    public enum HelpTopic
    {
        /// <summary>
        /// There are too many motors in configuration mode. An error is shown.
        /// </summary>
        DiscoverTooManyMotors,

        /// <summary>
        /// There are too few motors in configuration mode. An info is shown.
        /// </summary>
        DiscoverTooFewMotors,

        /// <summary>
        /// An error occurred while testing the motors
        /// </summary>
        TestMotorsFailed,

        /// <summary>
        /// Creating the facades file for the FloorPlans
        /// </summary>
        CreateFacadesInfo,
    }
}
