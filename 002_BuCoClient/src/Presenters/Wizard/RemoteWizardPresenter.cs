using BuCoClient.Properties;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Unity;
using System.Windows;
using Utilities;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard that finds one new remote by its button press and lets the installer give it its
    /// metadata. It needs a connected BuCoController. The remote is not added to the BuCo here:
    /// the callers of ShowDialog add it.
    /// </summary>
    public class RemoteWizardPresenter : WizardPresenterBase<IRemoteWizardView>
    {
        private Flow<IWizardPressenter> startpage;

        public RemoteWizardPresenter(IRemoteWizardView view)
            : base(view)
        {
            var RemoteDiscoverP = App.Container.Resolve<RemoteDiscoverPresenter>();
            RemoteDiscoverP.Configuration = this.Configuration;
            var RemoteDiscover = new Flow<IWizardPressenter>(RemoteDiscoverP) { Tag = 1 };

            var RemoteMetadataP = App.Container.Resolve<RemoteMetadataPresenter>();
            var RemoteMetadata = new Flow<IWizardPressenter>(RemoteMetadataP) { Tag = 2 };

            this.View.NumSteps = 2;
            this.startpage = RemoteDiscover;
            this.Last = RemoteMetadata;

            RemoteDiscover.SetPrevNext(Flow<IWizardPressenter>.NullCond, delegate
            {
                Remote newRemote;
                // On failure the installer stays on the discovery page after the message.
                if (!Configuration.Controller.FindRemote(RemoteDiscoverP.DiscoveredRemoteID, Configuration.BuCo, out newRemote) || newRemote == null)
                {
                    MessageBox.Show(Resources.strAddRemoteFailed, Resources.strAddRemoteFailedTitle,
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                    return RemoteDiscover;
                }

                this.View.Remote = RemoteMetadataP.Remote = newRemote;

                return RemoteMetadata;
            });

            // Next on the metadata page ends the wizard.
            RemoteMetadata.SetPrevNext(() => RemoteDiscover, Flow<IWizardPressenter>.NullCond);
        }

        /// <summary>
        /// Returns the new remote, or null when the wizard was cancelled or there is no connected
        /// BuCo.
        /// </summary>
        public Remote ShowDialog(IView owner)
        {
            if (!(Configuration.Controller is BuCoController))
            {
                MessageBox.Show(Resources.strMsgOnlineReqRemoteWizard, Resources.strAddRemoteFailedTitle,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                this.Dispose();
                return null;
            }

            this.View.CurrentStep = (int)this.startpage.Tag;
            return ShowDialog(owner, this.startpage) ? this.View.Remote : null;
        }

        protected override void OnClose()
        {
            base.OnClose();

            // The presenter is not reusable after closing.
            this.Dispose();
        }
    }
}
