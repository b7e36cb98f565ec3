/*
 * Backs a page that offers the remotes the caller sets in Remotes and holds the user's pick in
 * SelectedRemote; both setters announce their change, and the header is fixed text.
 */
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for RemoteSelectView.xaml
    /// </summary>
    public partial class RemoteSelectView : ViewBase, IRemoteSelectView
    {
        private IEnumerable<Remote> remotes;
        private Remote selectedRemote;

        public RemoteSelectView()
        {
            InitializeComponent();
            // LayoutRoot exists only after InitializeComponent, so the bindings get this view as
            // their source from here on.
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Select remote"; }
        }

        public IEnumerable<Remote> Remotes
        {
            get { return remotes; }
            set
            {
                remotes = value;
                Changed("Remotes");
            }
        }

        public Remote SelectedRemote
        {
            get { return selectedRemote; }
            set
            {
                selectedRemote = value;
                Changed("SelectedRemote");
            }
        }
    }
}
