/*
 * Lists motor kinds with explicit codes from 0 to 9, where Unknown takes 0.
 */
namespace ZalnoTo.DomainModel
{
    public enum ActuatorMotorType
    {
        Unknown = 0,
        ILT_ST50 = 1,
        ILT_LT50 = 2,
        RS485_ST30 = 3,
        MoCo_Motor = 4,
        IO_Motor = 5,
        RS485_50_LSU = 6,
        RS485_ST50DC = 7,
        RS485_40_LSU = 8,
        RS485_GLYDEA = 9,
    }
}
