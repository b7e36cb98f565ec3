/*
 * Lets the user pick an IPIO from the list in IPIOs into SelectedIPIO. The same page serves two
 * passes, chosen by ShowsReplacing, and the instruction text in Text follows that flag.
 */
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for IPIOSelectView.xaml
    /// </summary>
    public partial class IPIOSelectView : ViewBase, IIPIOSelectView
    {
        private IEnumerable<IPIO> ipios;
        private IPIO selectedIPIO;
        private bool showsReplacing;

        public IPIOSelectView()
        {
            InitializeComponent();
            // LayoutRoot is created by InitializeComponent, so the DataContext can only be set
            // after it.
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Select SubCo"; }
        }

        /// <summary>
        /// Depends on ShowsReplacing: the first list picks the SubCo to replace, the second its
        /// replacement.
        /// </summary>
        public string Text
        {
            get { return ShowsReplacing ? "Select the new SubCo that replaces the old one." : "Select the SubCo that is replaced."; }
        }

        public IEnumerable<IPIO> IPIOs
        {
            get { return ipios; }
            set
            {
                ipios = value;
                Changed("IPIOs");
            }
        }

        /// <summary>
        /// The stored value is whatever is assigned, including null when nothing is selected.
        /// </summary>
        public IPIO SelectedIPIO
        {
            get { return selectedIPIO; }
            set
            {
                selectedIPIO = value;
                Changed("SelectedIPIO");
            }
        }

        public bool ShowsReplacing
        {
            get { return showsReplacing; }
            set
            {
                showsReplacing = value;
                Changed("ShowsReplacing");
                // Text is derived from ShowsReplacing, so switching passes must announce it as
                // well or the old instruction would stay on screen.
                Changed("Text");
            }
        }
    }
}
