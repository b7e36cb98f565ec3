/*
 * Backs the page where a remote's details are entered. The caller sets Remote and
 * ExistingFloorNames, and the page binds to them together with texts from the
 * RemoteMetadataCatalog resource.
 */
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for RemoteMetadataView.xaml; the fields edit the remote directly.
    /// </summary>
    public partial class RemoteMetadataView : ViewBase, IRemoteMetadataView
    {
        private TextCatalog Catalog;
        private Remote remote;
        private IEnumerable<string> existingFloorNames;

        public RemoteMetadataView()
        {
            Catalog = (TextCatalog)App.Current.Resources["RemoteMetadataCatalog"];
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public string NextButtonText
        {
            get { return Catalog["NextButtonText"].Text; }
        }

        public string FloorFormat
        {
            // Read from the catalog entry DefaultFloorFormat on each access.
            get { return Catalog["DefaultFloorFormat"].Text; }
        }

        public Remote Remote
        {
            get { return remote; }
            set
            {
                // Only Remote is announced, so a new object replaces the bound one as a whole.
                remote = value;
                Changed("Remote");
            }
        }

        public IEnumerable<string> ExistingFloorNames
        {
            get { return existingFloorNames; }
            set
            {
                // Set by the caller; the view only passes the names on to its bindings.
                existingFloorNames = value;
                Changed("ExistingFloorNames");
            }
        }
    }
}
