/*
 * Page of the remote wizard that gives its XAML bindings a header from the localized text catalog
 * and the remote to edit, announcing each newly set remote through Changed.
 */
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Wizard page for a remote's configuration type; the choice is written straight into the
    /// remote.
    /// </summary>
    public partial class RemoteConfigTypeView : ViewBase, IRemoteConfigTypeView
    {
        private TextCatalog Catalog;
        private Remote remote;

        public RemoteConfigTypeView()
        {
            Catalog = (TextCatalog)App.Current.Resources["RemoteConfigTypeCatalog"];
            InitializeComponent();
            // Set after InitializeComponent because LayoutRoot exists only once the XAML is
            // loaded; bindings below it then read Header and Remote from this page.
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public Remote Remote
        {
            get { return remote; }
            set
            {
                remote = value;
                Changed("Remote");
            }
        }
    }
}
