/*
 * Lists button commands with explicit codes that are not contiguous: 0 to 6, then 8, 10 to 13, and
 * 16, leaving gaps at 7, 9, 14 to 15 and 17 to 31, while the lock commands run from 32 to 37.
 */
namespace ZalnoTo.DomainModel
{
    public enum RemoteButtonCommand
    {
        NoFunction = 0,
        Up = 1,
        Down = 2,
        Stop = 3,
        IP = 4,
        NextIPUp = 5,
        NextIPDown = 6,
        AbsolutePos = 8,
        JogUpMS = 10,
        JogDownMS = 11,
        JogUpPulse = 12,
        JogDownPulse = 13,
        RelativePos = 16,
        LockCurrentPos = 32,
        LockUp = 33,
        LockDown = 34,
        LockIP = 35,
        Unlock = 36,
        SetCcurrentToIP = 37
    }
}
