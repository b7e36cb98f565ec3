using System.Linq;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Values are numeric status codes. Only Ok is zero, so a default value reads as Ok. Moving
    /// also counts as a non-error state.
    /// </summary>
    public enum ActuatorStatus
    {
        /// <summary>
        /// No error in motor
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Motor is moving (not blocked, not locked)
        /// </summary>
        Moving = 1,

        /// <summary>
        /// General error to a specific actuator
        /// </summary>
        ActuatorError = 2,

        /// <summary>
        /// Status from a specific actuator
        /// </summary>
        IPIOUnknown = 3,

        /// <summary>
        /// Status from a specific actuator
        /// </summary>
        IPIONoResult = 4,

        /// <summary>
        /// Actuator overheated
        /// </summary>
        ActuatorOverheated = 5,

        /// <summary>
        /// Obstacle detected
        /// </summary>
        ActuatorObstacle = 6,

        /// <summary>
        /// No communications
        /// </summary>
        ActuatorNoResult = 7,

        /// <summary>
        /// Locked
        /// </summary>
        ActuatorLocked = 8,

        /// <summary>
        /// Lock error
        /// </summary>
        ActuatorLockError = 9,

        /// <summary>
        /// Not configured
        /// </summary>
        ActuatorNotConfigured = 10,

        /// <summary>
        /// Actuator is Disabled
        /// </summary>
        ActuatorDisabled = 11,

        /// <summary>
        /// Status from a specific actuator
        /// </summary>
        ActuatorUnknown = 12,

        /// <summary>
        /// Actuator over current
        /// </summary>
        ActuatorOvercurrent = 13,

        /// <summary>
        /// No encoder feedback
        /// </summary>
        ActuatorEncoderError = 14,

        /// <summary>
        /// Motor is retired to its top limit (commissioning end-limit update)
        /// </summary>
        RetiredMotor = 15
    }
}
