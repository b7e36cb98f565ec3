using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Item binding kept in BindingCollectionBase.Bindings.
    /// </summary>
    public abstract class CollectionBindingBase
    {
    }

    /// <summary>
    /// A list that raises CollectionChanged and the typed Added and Removed events for every item
    /// put in or taken out. Clear removes the items one by one, so each gets its Removed event.
    /// </summary>
    public class BindingCollection<T> : BindingCollectionBase, IList<T>, IList
    {
        private List<T> items = new List<T>();

        public override Type GetContainingType()
        {
            return typeof(T);
        }

        public override int IndexOf(object item)
        {
            if (item is T)
                return IndexOf((T)item);
            return -1;
        }

        public int IndexOf(T item)
        {
            lock (items)
                return items.IndexOf(item);
        }

        /// <summary>
        /// An item the list already holds (by Equals) is not added again: a configuration parsed or
        /// cloned into a new BuCo keeps the BuCo's own built-in IPIO and groups of the same ID.
        /// </summary>
        public void Add(T item)
        {
            lock (items)
            {
                if (items.Contains(item))
                    return;
                items.Add(item);
            }
            object obj = item;
            AddWithoutBinding(ref obj);
        }

        /// <summary>
        /// The notification carries no index, as for Add.
        /// </summary>
        public void Insert(int index, T item)
        {
            lock (items)
                items.Insert(index, item);
            object obj = item;
            AddWithoutBinding(ref obj);
        }

        public bool Remove(T item)
        {
            int index;
            lock (items)
            {
                index = items.IndexOf(item);
                if (index < 0)
                    return false;
                items.RemoveAt(index);
            }
            return RemoveWithoutBinding(item, index);
        }

        public void RemoveAt(int index)
        {
            T item;
            lock (items)
            {
                item = items[index];
                items.RemoveAt(index);
            }
            RemoveWithoutBinding(item, index);
        }

        public void Clear()
        {
            Clear(i => true);
        }

        /// <summary>
        /// Removes every item the predicate matches, last first.
        /// </summary>
        public void Clear(Func<T, bool> predicate)
        {
            List<T> snapshot;
            lock (items)
                snapshot = items.ToList();
            for (int i = snapshot.Count - 1; i >= 0; i--)
            {
                if (predicate(snapshot[i]))
                    Remove(snapshot[i]);
            }
        }

        /// <summary>
        /// Updates each item that matches an incoming one with update(existing, incoming), and adds
        /// the incoming items that match none.
        /// </summary>
        public void UpdateData(IEnumerable<T> data, Func<T, T, bool> match, Action<T, T> update)
        {
            foreach (T incoming in data)
            {
                T existing;
                lock (items)
                    existing = items.FirstOrDefault(i => match(i, incoming));
                if (existing != null)
                    update(existing, incoming);
                else
                    Add(incoming);
            }
        }

        public bool Contains(T item)
        {
            lock (items)
                return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (items)
                items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                lock (items)
                    return items.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Setting an item is a remove of the old one and an add of the new one.
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (items)
                    return items[index];
            }
            set
            {
                RemoveAt(index);
                Insert(index, value);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (items)
                return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region IList Members

        int IList.Add(object value)
        {
            Add((T)value);
            return IndexOf((T)value);
        }

        bool IList.Contains(object value)
        {
            return value is T && Contains((T)value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            if (value is T)
                Remove((T)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            lock (items)
                ((ICollection)items).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            get { return items; }
        }

        #endregion
    }
}
