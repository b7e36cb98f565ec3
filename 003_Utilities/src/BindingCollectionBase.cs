/*
 * Provides change notification for bindable collections. Subclasses supply IndexOf and
 * GetContainingType. The Add and Remove helpers raise the standard CollectionChanged event first,
 * then the class's own Added or Removed event. The WithoutBinding methods only raise these
 * notifications and store nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Principal;
using System.Net.Sockets;
using Microsoft.Win32;

namespace Utilities
{
    public abstract class BindingCollectionBase : INotifyCollectionChanged
    {
        public enum CommitRule
        { Always = 0, One = 1, All = 2, Never = 3 }

        public event CollectionEventDelegate Added;
        public event CollectionEventDelegate Removed;

        public List<CollectionBindingBase> Bindings { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// The item travels by ref through CollectionChangedAdd into Added handlers, so an item a
        /// handler assigns is what the caller holds afterwards.
        /// </summary>
        public virtual void AddWithoutBinding(ref object item)
        {
            CollectionChangedAdd(ref item);
        }
        public virtual bool RemoveWithoutBinding(object item)
        {
            // The index comes from the subclass's IndexOf, and true is returned whether or not the
            // item was found.
            CollectionChangedRemove(item, this.IndexOf(item));
            return true;
        }
        public virtual bool RemoveWithoutBinding(object item, int index)
        {
            CollectionChangedRemove(item, index);
            return true;
        }

        public abstract Type GetContainingType();
        public delegate void CollectionEventDelegate(BindingCollectionBase sender, ref Object obj);
        public abstract int IndexOf(object item);

        /// <summary>
        /// The attribute targets the compiler-generated backing field, so serializing the
        /// collection skips subscribed listeners.
        /// </summary>
        [field: NonSerialized()]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises the CollectionChanged event with new adding item.
        /// </summary>
        public void CollectionChangedAdd(ref Object newItem)
        {
            if (CollectionChanged != null)
            {
                var args =
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add, newItem);

                // CollectionChanged fires before Added, so its args carry the item as it was
                // before any Added handler replaces it.
                CollectionChanged(this, args);
            }
            if (Added != null)
                Added(this, ref newItem);
        }

        /// <summary>
        /// Raises the CollectionChanged event with removing item.
        /// </summary>
        public void CollectionChangedRemove(Object oldItem, int index)
        {
            try
            {
                if (CollectionChanged != null)
                {
                    var args =
                        new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Remove, oldItem, index);

                    CollectionChanged(this, args);
                }
            }
            catch (Exception exception)
            {
                // If a CollectionChanged handler throws, the exception is wrapped and rethrown, so
                // the Removed event below never fires.
                throw new Exception("failed to remove collection changed" + exception.Message, exception);
            }
            // oldItem is a by-value parameter here, so a Removed handler's reassignment does not
            // reach the caller.
            if (Removed != null)
                Removed(this, ref oldItem);
        }

    }
}
