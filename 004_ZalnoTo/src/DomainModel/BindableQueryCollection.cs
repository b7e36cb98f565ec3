/*
 * Keeps a filtered, observable copy of a source sequence up to date. The private constructor hands
 * one ObservableCollection to the read-only base and also keeps it as items, so changes made in
 * Requery reach bound views. Requery runs once at construction and again on source or watched-item
 * events. Each time, it re-reads the whole source, moves its PropertyChanged subscriptions to the
 * current items, and replaces the contents only when the filtered list differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Read-only live view of the items of a source that match a predicate. It requeries when the
    /// source raises CollectionChanged, and when an item raises PropertyChanged for one of the
    /// watched properties.
    /// </summary>
    public class BindableQueryCollection<T> : ReadOnlyObservableCollection<T>
    {
        private readonly IEnumerable<T> source;
        private readonly Func<T, bool> predicate;
        private readonly string[] watchedProperties;
        private readonly ObservableCollection<T> items;
        private readonly List<INotifyPropertyChanged> watchedItems = new List<INotifyPropertyChanged>();

        public BindableQueryCollection(IEnumerable<T> source, Func<T, bool> predicate, params string[] watchedProperties)
            : this(source, predicate, watchedProperties, new ObservableCollection<T>())
        {
        }

        private BindableQueryCollection(IEnumerable<T> source, Func<T, bool> predicate, string[] watchedProperties, ObservableCollection<T> items)
            : base(items)
        {
            this.source = source;
            this.predicate = predicate;
            // A null params array becomes empty, so the Length check and Contains later on never
            // see null.
            this.watchedProperties = watchedProperties ?? new string[0];
            this.items = items;

            // A source that does not raise CollectionChanged is re-read only at construction or
            // when a watched item changes, so items added to it later go unseen until then.
            INotifyCollectionChanged notifying = source as INotifyCollectionChanged;
            if (notifying != null)
            {
                notifying.CollectionChanged += Source_CollectionChanged;
            }
            Requery();
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Requery();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (watchedProperties.Contains(e.PropertyName))
            {
                Requery();
            }
        }

        /// <summary>
        /// Rebuilds the view in the source's order, and watches the source's current items.
        /// </summary>
        private void Requery()
        {
            List<T> all = source.ToList();

            if (watchedProperties.Length > 0)
            {
                // Removing every old subscription first keeps each item subscribed exactly once,
                // and items that have left the source stop triggering requeries.
                foreach (INotifyPropertyChanged item in watchedItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
                watchedItems.Clear();
                foreach (INotifyPropertyChanged item in all.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged += Item_PropertyChanged;
                    watchedItems.Add(item);
                }
            }

            List<T> matching = all.Where(predicate).ToList();
            // Skipping an unchanged result avoids Clear and Add, which would send Reset and Add
            // notifications to bindings. For example, with source [a,b,c] and only b matching, a
            // watched change on c leaves the contents [b] untouched.
            if (matching.SequenceEqual(items))
            {
                return;
            }
            items.Clear();
            foreach (T item in matching)
            {
                items.Add(item);
            }
        }
    }
}
