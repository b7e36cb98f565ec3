/*
 * Event data pairing a Remote with an IManualControl target; isBulkOperation stays false unless
 * set after construction.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public class RemoteDropArgs : EventArgs
    {
        public Remote remote;
        public IManualControl remoteOrGroup;
        public bool isBulkOperation;
        public RemoteDropArgs(Remote rem, IManualControl rog) { remote = rem; remoteOrGroup = rog; }
    }
}
