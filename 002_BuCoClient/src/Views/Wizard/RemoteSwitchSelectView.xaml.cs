/*
 * Backs a page that lists the sensors the caller sets in Switches and holds the chosen one in
 * SelectedSwitch; both setters announce their change, and the header is fixed text.
 */
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for RemoteSwitchSelectView.xaml
    /// </summary>
    public partial class RemoteSwitchSelectView : ViewBase, IRemoteSwitchSelectView
    {
        private IEnumerable<Sensor> switches;
        private Sensor selectedSwitch;

        public RemoteSwitchSelectView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Select switch"; }
        }

        public IEnumerable<Sensor> Switches
        {
            get { return switches; }
            set
            {
                switches = value;
                Changed("Switches");
            }
        }

        /// <summary>
        /// Holds whatever the page or the caller sets, including null; the value is not checked
        /// against Switches.
        /// </summary>
        public Sensor SelectedSwitch
        {
            get { return selectedSwitch; }
            set
            {
                selectedSwitch = value;
                Changed("SelectedSwitch");
            }
        }
    }
}
