/*
 * Event data carrying a single User, which is set after construction.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public class WebUsersEventArgs : EventArgs
    {
        public User user { get; set; }
    }
}
