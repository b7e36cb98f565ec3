/*
 * Backs an information page for replacing a sensor, with a fixed header; it only binds its
 * LayoutRoot to itself.
 */
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for ReplaceSensorInfoView.xaml
    /// </summary>
    public partial class ReplaceSensorInfoView : ViewBase, IReplaceSensorInfoView
    {
        public ReplaceSensorInfoView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Replace a sensor"; }
        }
    }
}
