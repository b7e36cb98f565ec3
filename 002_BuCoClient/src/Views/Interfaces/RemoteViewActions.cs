/*
 * Callback that associates a remote with an actuator or group, takes a justMerge flag and returns
 * a bool.
 */
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public delegate bool RemoteAssociationDelegate(Remote remote, IModelObject actuatororgroup, bool justMerge);
}
