/*
 * Backs the remote discovery page. The caller feeds each received list of remote events to
 * UpdateRemoteEvents, which sorts the list and, while IsDiscovering is set, compares it with the
 * baseline before rebinding the list and the selection. Setting IsDiscovering in either direction
 * drops the baseline. As a result, finding a remote ends discovery, and a fresh start takes the
 * next list as its baseline. The header, button and found texts come from the
 * RemoteDiscoverCatalog resource, and OldRemote only feeds the caption naming the remote being
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Lists the remote events the BuCo has received, newest first. While discovering, the first
    /// list seen is the baseline; the first remote that then appears or is used again is the one
    /// just pressed: it is selected and discovering stops.
    /// </summary>
    public partial class RemoteDiscoverView : ViewBase, IRemoteDiscoverView
    {
        private TextCatalog Catalog;
        private IEnumerable<RemoteEvent> remoteEvents;
        private RemoteEvent selectedRemote;
        private Remote oldRemote;
        private bool isDiscovering;
        /// <summary>
        /// Last-used time for each remote ID, taken from the first list of a discovery; it stays
        /// null until that list arrives.
        /// </summary>
        private Dictionary<string, DateTime> baseline;

        public RemoteDiscoverView()
        {
            Catalog = (TextCatalog)App.Current.Resources["RemoteDiscoverCatalog"];
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public IEnumerable<RemoteEvent> RemoteEvents
        {
            get { return remoteEvents; }
        }

        public RemoteEvent SelectedRemote
        {
            get { return selectedRemote; }
            set
            {
                selectedRemote = value;
                Changed("SelectedRemote");
                Changed("FoundRemoteText");
            }
        }

        public Remote OldRemote
        {
            get { return oldRemote; }
            set
            {
                oldRemote = value;
                Changed("OldRemote");
                Changed("OldRemoteText");
            }
        }

        public string OldRemoteText
        {
            get { return OldRemote == null ? "" : string.Format("Remote to replace: {0}", OldRemote.Name); }
        }

        public bool IsDiscovering
        {
            get { return isDiscovering; }
            set
            {
                isDiscovering = value;
                // A new discovery compares against the next list received.
                baseline = null;
                Changed("IsDiscovering");
                Changed("DiscoverButtonText");
            }
        }

        public string DiscoverButtonText
        {
            get { return Catalog[IsDiscovering ? "StopDiscover" : "StartDiscover"].Text; }
        }

        public string FoundRemoteText
        {
            get { return SelectedRemote == null ? "" : string.Format(Catalog["FoundRemoteText"].Text, SelectedRemote.RemoteID); }
        }

        public void UpdateRemoteEvents(IEnumerable<RemoteEvent> events)
        {
            // Sorting newest first means that, when several remotes changed since the baseline,
            // the newest one is picked below. events must not be null.
            var list = events.OrderByDescending(e => e.LastUsed).ToList();
            // The ID of the current selection, replaced below by a discovered one.
            string selectID = SelectedRemote != null ? SelectedRemote.RemoteID : null;

            if (IsDiscovering)
            {
                if (baseline == null)
                {
                    baseline = new Dictionary<string, DateTime>();
                    foreach (var e in list)
                        baseline[e.RemoteID] = e.LastUsed;
                }
                else
                {
                    // A remote counts as pressed if its ID is new or its LastUsed differs from the
                    // baseline. Example: with a baseline of A 10:00 and B 09:00, the list A 10:05,
                    // B 09:00 finds A.
                    var found = list.FirstOrDefault(e => !baseline.ContainsKey(e.RemoteID) || baseline[e.RemoteID] != e.LastUsed);
                    if (found != null)
                    {
                        selectID = found.RemoteID;
                        // This also clears the baseline through the setter.
                        IsDiscovering = false;
                    }
                }
            }

            // The selection is kept by ID; if that ID is not in the new list, SelectedRemote ends
            // up null.
            remoteEvents = list;
            Changed("RemoteEvents");
            // The list holds new objects on every update, so the selection is found again by ID.
            SelectedRemote = list.FirstOrDefault(e => e.RemoteID == selectID);
        }
    }
}
