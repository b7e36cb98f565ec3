/*
 * Tool window listing security zones, with a bound selected zone; its properties raise Changed so
 * the layout refreshes. Show and ShowDialog both set the owner before displaying the window.
 * Closing, from the button or the title bar, is turned into hiding so the same instance can be
 * shown again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    public partial class FunctionsView : ToolWindowBase, IFunctionsView
    {
        public FunctionsView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        private IEnumerable<Group> securityZones;
        public IEnumerable<Group> SecurityZones
        {
            get { return securityZones; }
            set { securityZones = value; Changed("SecurityZones"); }
        }

        private Group selectedSecurityZone;
        public Group SelectedSecurityZone
        {
            get { return selectedSecurityZone; }
            set { selectedSecurityZone = value; Changed("SelectedSecurityZone"); }
        }

        public void Show(IView owner)
        {
            Owner = (Window)owner;
            Show();
        }

        public void ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            ShowDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through OnClosing below, so the window is only hidden.
            Close();
        }

        /// <summary>
        /// The close is cancelled and the window hidden, so the main window can show the same
        /// instance again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The owner is activated before hiding so focus returns to it.
            Owner.Activate();
            Hide();
            e.Cancel = true;
        }
    }
}
