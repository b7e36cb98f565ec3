/*
 * Chooses whether an actuator list offers every actuator or only the unassigned ones.
 */
using BuCoClient.Views.Wizard;
using ZalnoTo;
using ZalnoTo.DomainModel;


namespace BuCoClient.Presenters.Wizard {
    public enum ActuatorSelectType {All,Unassigned }
}
