/*
 * Defines manual commands for a device: moving up, down, to a position or angle, stopping,
 * locking, switching between auto and manual mode, and winking. Every member takes the
 * IBuCoController to act through and returns a bool; the interface fixes no range for pos or
 * angle.
 */
namespace ZalnoTo.DomainModel
{
    public interface IManualControl
    {
        bool MoveUp(IBuCoController controller);
        bool MoveDown(IBuCoController controller);
        bool MoveToPosition(IBuCoController controller, int pos);
        bool MoveToAngle(IBuCoController controller, int angle);
        bool Stop(IBuCoController controller);
        bool CanMove(IBuCoController controller);
        bool Lock(IBuCoController controller);
        bool UnLock(IBuCoController controller);
        bool IsLocked(IBuCoController controller);
        bool SetAutoMode(IBuCoController controller);
        bool SetManuMode(IBuCoController controller);
        bool IsManuMode(IBuCoController controller);
        bool Wink(IBuCoController controller);
    }
}
