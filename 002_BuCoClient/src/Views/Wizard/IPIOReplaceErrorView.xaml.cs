/*
 * Lists the actuators and sensors that will be removed and holds two flags saying whether each
 * group is removed. The presenter fills the lists and flags, and every setter announces its own
 * property name so the page refreshes.
 */
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for IPIOReplaceErrorView.xaml
    /// </summary>
    public partial class IPIOReplaceErrorView : ViewBase, IIPIOReplaceErrorView
    {
        private IEnumerable<Actuator> unreachableActuators;
        private IEnumerable<Sensor> unreachableSensors;
        private bool removeActuators;
        private bool removeSensors;

        public IPIOReplaceErrorView()
        {
            InitializeComponent();
            // LayoutRoot exists only after InitializeComponent, so its DataContext is set after
            // that call.
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Devices that will be removed"; }
        }

        public IEnumerable<Actuator> UnreachableActuators
        {
            get { return unreachableActuators; }
            set
            {
                unreachableActuators = value;
                Changed("UnreachableActuators");
            }
        }

        public IEnumerable<Sensor> UnreachableSensors
        {
            get { return unreachableSensors; }
            set
            {
                unreachableSensors = value;
                Changed("UnreachableSensors");
            }
        }

        /// <summary>
        /// RemoveActuators and RemoveSensors are independent; either can be set without affecting
        /// the other.
        /// </summary>
        public bool RemoveActuators
        {
            get { return removeActuators; }
            set
            {
                removeActuators = value;
                Changed("RemoveActuators");
            }
        }

        public bool RemoveSensors
        {
            get { return removeSensors; }
            set
            {
                removeSensors = value;
                Changed("RemoveSensors");
            }
        }
    }
}
