/*
 * Edits which motors and zones are assigned to physical and web remotes. The buttons only raise
 * events; the presenter handles them and sets the lists, the selected Remote and WebRemote, and
 * the enabled flags. Drag and drop runs through the helpers set up in the constructor.
 * GetDropObject turns the row under the mouse into its model object, and RemoteAccepts decides
 * whether a target takes it. RemoteDrop picks the target remote and asks the presenter's
 * RemoteAssociation delegate to make the link. The drop shows Link only if the delegate returns
 * true. The message methods let the presenter confirm actions or report results.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using Utilities.DnD;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for RemotesConfigView.xaml: physical and web remotes, each with the zones
    /// and motors of its local group. Motors, zones and remotes dropped on a remote are assigned
    /// to it through RemoteAssociation.
    /// </summary>
    public partial class RemotesConfigView : RemoteWindowBase, IRemotesConfigView, IDropObjectProvider
    {
        private Remote remote;
        private Remote webRemote;
        private IEnumerable<Remote> remotes;
        private IEnumerable<Remote> webRemotes;
        private IEnumerable<Actuator> actuators;
        private bool webRemotesEnabled;
        private bool physRemotesEnabled;

        public RemotesConfigView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;

            // Motors, remotes and the members of a remote can be dragged onto a remote.
            foreach (FrameworkElement source in new FrameworkElement[] { ActuatorsList, RemotesList, WebRemotesList,
                RemoteZones, RemoteMotors, WebRemoteZones, WebRemoteMotors })
            {
                var dragSource = new DragSource(source, this);
                // Link is the only effect offered, which matches what RemoteAccepts and RemoteDrop
                // return.
                dragSource.Effects = DragDropEffects.Link;
                dragSource.CaptureMouse = false;
            }

            foreach (FrameworkElement target in new FrameworkElement[] { RemotesList, RemoteZones, RemoteMotors,
                WebRemotesList, WebRemoteZones, WebRemoteMotors })
            {
                var dropTarget = new DropTarget(target);
                // Every target shares the same two callbacks; the remote a drop goes to is worked
                // out for each drop from the element hit.
                dropTarget.Accepts = RemoteAccepts;
                dropTarget.Drop = RemoteDrop;
            }
        }

        #region Events

        public event EventHandler AddClicked;
        public event EventHandler AddWebClicked;
        public event EventHandler RemoveClicked;
        public event EventHandler RemoveWebClicked;
        public event EventHandler ReplaceClicked;
        public event EventHandler RenameClicked;
        public event EventHandler EditWebUsers;

        #endregion

        #region UI events

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddClicked != null) AddClicked(this, EventArgs.Empty);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (RemoveClicked != null) RemoveClicked(this, EventArgs.Empty);
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (RenameClicked != null) RenameClicked(this, EventArgs.Empty);
        }

        private void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (ReplaceClicked != null) ReplaceClicked(this, EventArgs.Empty);
        }

        private void AddWebButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddWebClicked != null) AddWebClicked(this, EventArgs.Empty);
        }

        private void RemoveWebButton_Click(object sender, RoutedEventArgs e)
        {
            if (RemoveWebClicked != null) RemoveWebClicked(this, EventArgs.Empty);
        }

        private void WebUsersButton_Click(object sender, RoutedEventArgs e)
        {
            if (EditWebUsers != null) EditWebUsers(this, EventArgs.Empty);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Drag and drop

        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            // The element under the mouse carries its row's model object as DataContext. Anything
            // else, such as empty list space, yields null and no drag object.
            if (originalSourceElement != null && originalSourceElement.DataContext is IModelObject)
                return new DropObject(source, originalSourceElement.DataContext);
            return null;
        }

        /// <summary>
        /// A drop on a remote's row goes to that remote; anywhere else in a section it goes to the
        /// remote selected there.
        /// </summary>
        private Remote TargetRemote(DropEventArgs e)
        {
            // Example: a motor dropped on a WebRemotesList row showing remote R goes to R. Dropped
            // on empty space in WebRemoteMotors, it goes to WebRemote. Dropped in RemoteZones
            // outside a row, it goes to Remote.
            Remote target = e.OriginalSenderElement.DataContext as Remote;
            if (target != null)
                return target;
            if (e.SenderElement == WebRemotesList || e.SenderElement == WebRemoteZones || e.SenderElement == WebRemoteMotors)
                return WebRemote;
            // This is null when nothing is selected in that section, which makes RemoteAccepts
            // refuse the drop.
            return Remote;
        }

        private DragDropEffects RemoteAccepts(DropEventArgs e)
        {
            object obj = e.Obj.Object;
            // Only motors, groups and remotes are accepted, and only when a target remote exists;
            // otherwise the drop is refused.
            return TargetRemote(e) != null && (obj is Actuator || obj is Group || obj is Remote)
                ? DragDropEffects.Link : DragDropEffects.None;
        }

        private DragDropEffects RemoteDrop(DropEventArgs e)
        {
            Remote target = TargetRemote(e);
            // The delegate is optional. Without it, or when it returns false, the drop reports
            // None. The third argument is always false from here.
            if (target != null && RemoteAssociation != null && RemoteAssociation(target, e.Obj.Object as IModelObject, false))
                return DragDropEffects.Link;
            return DragDropEffects.None;
        }

        #endregion

        #region View members

        public Remote Remote
        {
            get { return remote; }
            set
            {
                remote = value;
                Changed("Remote");
            }
        }

        public Remote WebRemote
        {
            get { return webRemote; }
            set
            {
                webRemote = value;
                Changed("WebRemote");
            }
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

        public IEnumerable<Remote> WebRemotes
        {
            get { return webRemotes; }
            set
            {
                webRemotes = value;
                Changed("WebRemotes");
            }
        }

        public IEnumerable<Actuator> Actuators
        {
            get { return actuators; }
            set
            {
                actuators = value;
                Changed("Actuators");
            }
        }

        public bool WebRemotesEnabled
        {
            get { return webRemotesEnabled; }
            set
            {
                webRemotesEnabled = value;
                Changed("WebRemotesEnabled");
            }
        }

        public bool PhysRemotesEnabled
        {
            get { return physRemotesEnabled; }
            set
            {
                physRemotesEnabled = value;
                Changed("PhysRemotesEnabled");
            }
        }

        public RemoteAssociationDelegate RemoteAssociation { get; set; }

        public void ShowDialog(IView owner)
        {
            // The main window may have it open already (not modal): then it comes to the front.
            if (IsVisible)
            {
                Activate();
                return;
            }
            Owner = (Window)owner;
            ShowDialog();
        }

        public void Show(IView owner)
        {
            Owner = (Window)owner;
            Show();
        }

        public bool AskRemoteRemote()
        {
            // No is the default button, so pressing Enter does not remove the remote.
            return MessageBox.Show(this, Properties.Resources.strConfirmRemoveRemote, Properties.Resources.strConfirmRemoveRemoteTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Returns null when the user cancels.
        /// </summary>
        public string AskForNewName(Remote remote)
        {
            string name = remote.Name;
            // The input starts with the current name. The edited name is returned only when
            // QueryInput reports that the user confirmed.
            if (InputDialog.QueryInput(this, Properties.Resources.strRenameRemoteTitle, Properties.Resources.strRenameRemote, ref name))
                return name;
            return null;
        }

        public void ShowSomeInGroupAssigned(Group group)
        {
            MessageBox.Show(this, Properties.Resources.strSomeMotorsAssignedToRemote, Properties.Resources.strRemoteAssignmentTitle,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowAllInGroupAssigned(Group group)
        {
            MessageBox.Show(this, Properties.Resources.strAllMotorsAssignedToRemote, Properties.Resources.strRemoteAssignmentTitle,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowAlreadyAssignedMessage(Actuator act)
        {
            // All three assignment messages are informational and return no answer.
            MessageBox.Show(this, Properties.Resources.strMotorAlreadyAssignedToRemote, Properties.Resources.strRemoteAssignmentTitle,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion
    }
}
