/*
 * Lists web users in a window and passes the user's actions to whoever handles its two events. A
 * row the user starts in the grid is raised through UserAdded, and a file chosen in the open
 * dialog is raised through ImportUsers as its path. The handler fills Users and calls the Show
 * methods to report a bad password, a bad user name or a name already taken. ShowDialog(owner)
 * opens the window modally over the given owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using BuCoClient.Views.Interfaces;
using Utilities;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for WebUsersView.xaml
    /// </summary>
    public partial class WebUsersView : WindowBase, IWebUsersView
    {
        /// <summary>
        /// Backing field of Users; it is null until Users is first set.
        /// </summary>
        private ObservableCollection<User> users;

        public WebUsersView()
        {
            InitializeComponent();
            // LayoutRoot is created by InitializeComponent, so its DataContext can only be set
            // after that call; bindings inside it then resolve against this window's properties.
            LayoutRoot.DataContext = this;
        }

        #region Events

        public event EventHandler<WebUsersEventArgs> UserAdded;
        public event EventHandler<GenericEventArgs<String>> ImportUsers;

        #endregion

        #region UI events

        /// <summary>
        /// A row added in the grid is handed to the presenter, which gives it its ID and type.
        /// </summary>
        private void UsersGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            // Nothing is raised when no handler is attached. The cast requires the grid's new
            // items to be User objects; any other item type throws InvalidCastException.
            if (UserAdded != null) UserAdded(this, new WebUsersEventArgs { user = (User)e.NewItem });
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Two filter entries: CSV files matching *.csv or *.txt, and a second entry whose
            // description and pattern are both *.*.
            dlg.Filter = "CSV (*.csv;*.txt)|*.csv;*.txt|*.*|*.*";
            // ShowDialog returns a nullable bool, so a cancelled dialog (false) and a null result
            // both skip the event, as does a missing handler.
            if (dlg.ShowDialog(this) == true && ImportUsers != null)
                ImportUsers(this, new GenericEventArgs<string>(dlg.FileName));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region View members

        /// <summary>
        /// Replacing the whole collection is announced here; adding or removing items in the same
        /// collection is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<User> Users
        {
            get { return users; }
            set
            {
                users = value;
                Changed("Users");
            }
        }

        public void ShowInvalidPassword()
        {
            MessageBox.Show(this, Properties.Resources.strInvalidPassword, Properties.Resources.strInvalidPasswordTitle,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowInvalidUsername()
        {
            MessageBox.Show(this, Properties.Resources.strInvalidUsername, Properties.Resources.strInvalidUsernameTitle,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowUsernameExists()
        {
            // Uses the same title as ShowInvalidUsername but a different message.
            MessageBox.Show(this, Properties.Resources.strUsernameAlreadyExist, Properties.Resources.strInvalidUsernameTitle,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// The owner must be a Window, otherwise the cast throws InvalidCastException; the call
        /// blocks until this window closes.
        /// </summary>
        public void ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            ShowDialog();
        }

        #endregion
    }
}
