using System;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// One entry of the BuCo's list of remotes it has heard: the last button and event received
    /// and when. Position and Angle are -2 when the event carried none.
    /// </summary>
    public class RemoteEvent
    {
        public string RemoteID { get; set; }
        public string HardwareID { get; set; }
        public RemoteType RemoteType { get; set; }
        public RemoteCommandButtonType LastButton { get; set; }
        public RemoteEventType LastEvent { get; set; }
        public DateTime LastUsed { get; set; }
        public DateTime LastProgUsed { get; set; }
        public int Position { get; set; }
        public int Angle { get; set; }

        public RemoteEvent()
        {
            Position = -2;
            Angle = -2;
        }
    }
}
