/*
 * Presents the remote step of a wizard as radio choices and keeps Action and the radios in step
 * both ways. Checking a radio sets Action through its Checked handler, and setting Action from
 * code checks the matching radio. Remotes decides, through HasRemotes, whether Remove may be
 * chosen, and SelectedRemote holds the remote that choice acts on. The named radios and LayoutRoot
 * come from the XAML, so they exist only after InitializeComponent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    ///
    /// Interaction logic for RemoteActionView.xaml
    ///
    public partial class RemoteActionView : ViewBase, IRemoteActionView
    {
        private RemoteViewAction action;
        private IEnumerable<Remote> remotes;
        private Remote selectedRemote;

        /// <summary>
        /// A null collection counts as no remotes, so the Remove option stays disabled.
        /// </summary>
        public bool HasRemotes { get { return Remotes != null && Remotes.Any(); } }

        public RemoteActionView()
        {
            InitializeComponent();
            // LayoutRoot is assigned by InitializeComponent, so its DataContext can only be set
            // after that call; from then on, bindings under LayoutRoot read this view's
            // properties.
            LayoutRoot.DataContext = this;
        }

        public string Header { get { return "Remote configuration"; } }

        /// Current user choice displayed by radio buttons; None checks no radio.
        public RemoteViewAction Action
        {
            get { return action; }
            set
            {
                action = value;

                // Checking a radio here fires its Checked handler, which sets Action to the same
                // value again. That second pass stops because the radio is already checked and
                // raises no further Checked event.
                switch (action)
                {
                    case RemoteViewAction.Add:
                        AddRadio.IsChecked = true;
                        break;

                    case RemoteViewAction.AddISB:
                        AddISBRadio.IsChecked = true;
                        break;

                    case RemoteViewAction.AddISBKeySW:
                        AddISBKeySWRadio.IsChecked = true;
                        break;

                    case RemoteViewAction.Remove:
                        RemoveRadio.IsChecked = true;
                        break;

                    case RemoteViewAction.Continue:
                        ContinueRadio.IsChecked = true;
                        break;
                }

                Changed("Action");
            }
        }

        /// The remotes of the configuration
        public IEnumerable<Remote> Remotes
        {
            get { return remotes; }
            set
            {
                remotes = value;
                // HasRemotes is computed from Remotes, so it is announced together with it.
                Changed("Remotes");
                Changed("HasRemotes");
            }
        }

        /// The remote the Remove choice acts on
        public Remote SelectedRemote
        {
            get { return selectedRemote; }
            set
            {
                selectedRemote = value;
                Changed("SelectedRemote");
            }
        }

        #region clickhandling

        // called via the checked event of the radio buttons or a click anywhere on the containing panel
        private void AddRadio_Checked(object sender, RoutedEventArgs e)
        {
            Action = RemoteViewAction.Add;
        }

        private void AddISBRadio_Checked(object sender, RoutedEventArgs e)
        {
            Action = RemoteViewAction.AddISB;
        }

        private void AddISBKeySWRadio_Checked(object sender, RoutedEventArgs e)
        {
            Action = RemoteViewAction.AddISBKeySW;
        }

        private void RemoveRadio_Checked(object sender, RoutedEventArgs e)
        {
            // With no remotes, or a null list, the Remove choice is ignored and Action keeps its
            // previous value.
            if (HasRemotes)
            {
                Action = RemoteViewAction.Remove;
            }
        }

        private void ContinueRadio_Checked(object sender, RoutedEventArgs e)
        {
            Action = RemoteViewAction.Continue;
        }
        #endregion
    }
}
