/*
 * Backs an information page for replacing the BuCo, with a fixed header; it only binds its
 * LayoutRoot to itself.
 */
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for ReplaceBuCoInfoView.xaml
    /// </summary>
    public partial class ReplaceBuCoInfoView : ViewBase, IReplaceBuCoInfoView
    {
        public ReplaceBuCoInfoView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Replace the BuCo"; }
        }
    }
}
