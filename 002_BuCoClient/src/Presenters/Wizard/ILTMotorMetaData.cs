/*
 * Carries one motor's ID and placement; the nullable fields allow the direction and interior flag
 * to stay unknown.
 */
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard {
    public struct ILTMotorMetadata {
        public string ID;
        public GroupDirection? Dir;
        public string Facade;
        public string Floor;
        public string Room;
        public bool? IsInterior;
    }
}
