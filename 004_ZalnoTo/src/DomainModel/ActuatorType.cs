/*
 * Lists the kinds of device an actuator drives, with explicit codes from Unknown at 0 up to
 * SwingingShutter at 24. The values are written out, so a member inserted in the middle shifts no
 * existing code and takes only the number it is given.
 */
namespace ZalnoTo.DomainModel
{
    public enum ActuatorType
    {
        Unknown = 0,
        VenetianBlind = 1,
        RollingShutter = 2,
        VerticalAwning = 3,
        WindowOpener = 4,
        GarageDoorOpener = 5,
        Light = 6,
        GateOpener = 7,
        RollingDoorOpener = 8,
        MotorizedBolt = 9,
        InteriorBlind = 10,
        SCD = 11,
        Beacon = 12,
        DualShutter = 13,
        TemperatureControlInterface = 14,
        OnOffSwitch = 15,
        HorizontalAwning = 16,
        ExternalVenetianBlind = 17,
        LouvreBlind = 18,
        CurtainTrack = 19,
        VentilationPoint = 20,
        ExteriorHeating = 21,
        HeatPump = 22,
        IntrusionAlarm = 23,
        SwingingShutter = 24
    }
}
