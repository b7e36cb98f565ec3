/*
 * Declares a dialog that lists users. Users is an ObservableCollection, so it raises change
 * notifications as items are added or removed. UserAdded and ImportUsers carry the user's input
 * out, and ImportUsers passes a string argument.
 */
using System;
using System.Collections.ObjectModel;
using ZalnoTo.DomainModel;
using Utilities;

namespace BuCoClient.Views.Interfaces
{
    public interface IWebUsersView : IView
    {
        ObservableCollection<User> Users { get; set; }
        event EventHandler<WebUsersEventArgs> UserAdded;
        event EventHandler<GenericEventArgs<String>> ImportUsers;
        void ShowInvalidPassword();
        void ShowInvalidUsername();
        void ShowUsernameExists();
        void ShowDialog(IView owner);
    }
}
