using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page that finds a remote: while it is shown, the BuCo's list of remote events is read every
    /// second and passed to the view, where the installer picks (or the view spots) the remote that
    /// was just pressed. Next is enabled once one is selected; the wizard then reads
    /// DiscoveredRemoteID.
    /// </summary>
    public class RemoteDiscoverPresenter : WizardPagePresenterBase<IRemoteDiscoverView>
    {
        private const int PollInterval = 1000;

        private Timer pollTimer;

        /// <summary>
        /// The remote being replaced (replace wizard), shown by the view; null otherwise.
        /// </summary>
        public Remote OldRemote { get; set; }

        public string DiscoveredRemoteID
        {
            get { return View.SelectedRemote != null ? View.SelectedRemote.RemoteID : null; }
        }

        public RemoteDiscoverPresenter(IRemoteDiscoverView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRemote" && Wizard != null)
                Wizard.NextEnabled = View.SelectedRemote != null;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            View.OldRemote = OldRemote;
            Wizard.View = View;
            Wizard.Header = View.Header;
            Wizard.NextEnabled = View.SelectedRemote != null;

            // One-shot timer, re-armed after each read, so a slow BuCo never gets overlapping reads.
            lock (this)
            {
                pollTimer = new Timer(Poll, null, Timeout.Infinite, Timeout.Infinite);
                pollTimer.Change(0, Timeout.Infinite);
            }
        }

        private void Poll(object state)
        {
            List<RemoteEvent> events;
            if (Configuration.Controller.GetRemoteEventList(out events))
                View.Dispatch(() => View.UpdateRemoteEvents(events));

            lock (this)
            {
                if (pollTimer != null)
                    pollTimer.Change(PollInterval, Timeout.Infinite);
            }
        }

        public override void Close()
        {
            lock (this)
            {
                if (pollTimer != null)
                {
                    pollTimer.Dispose();
                    pollTimer = null;
                }
            }
        }
    }
}
