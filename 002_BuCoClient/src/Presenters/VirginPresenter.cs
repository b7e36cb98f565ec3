/*
 * Shows the welcome view with a status message chosen from the connection and configuration state,
 * and passes the view's request for the wizards home on to the main presenter.
 */
using System;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoClient.Presenters.Wizard;
using BuCoClient.Views.Interfaces;
using BuCoClient.Properties;

namespace BuCoClient.Presenters
{
    /// <summary>
    /// this presenter controls a view in charge of showing a welcome message and allow the user
    /// to start wizards.
    /// </summary>
    public class VirginPresenter : PresenterBase<IVirginView>
    {
        public IBuCoController Controller { get { return Configuration.Controller; } }

        public VirginPresenter(IVirginView view)
            : base(view)
        {
            View.OpenWizardsHome += new EventHandler(View_OpenWizardsHome);
        }

        void View_OpenWizardsHome(object sender, EventArgs e)
        {
            App.MainPresenter.ShowWizardsHome();
        }

        public string StatusMessage
        {
            get { return View.StatusMessage; }
            set { View.StatusMessage = value; }
        }
     
        /// <summary>
        /// Returns true when the welcome view applies: with no configuration, no controller or an
        /// unloaded configuration it asks the user to connect; with a virgin configuration it shows
        /// a local or a virgin message by Controller.Local. A loaded, non-virgin configuration
        /// returns false and leaves the message unchanged.
        /// </summary>
        public bool Show()
        {
            if (Configuration == null || Controller == null || !Configuration.IsLoaded)
            {
                View.StatusMessage = Resources.strStatusConnectMessage;
                return true;
            }

            else if (Configuration == null || Configuration.Virgin)
            {
                if (Controller.Local)
                    View.StatusMessage = Resources.strStatusLocalMessage;
                else
                    View.StatusMessage = Resources.strStatusVirginMessage;
                return true;
            }
            return false;
        }
    }
}
