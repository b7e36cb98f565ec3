/*
 * Keeps a tree of items in one flat observable list. Each item is followed by its whole subtree,
 * and siblings sit in Ordinal order. Items point to their parent through the string Parent, which
 * is matched against ID; a Parent of exactly "" marks a root. Add works out each insert position
 * and subscribes the item, so that a later Parent or Ordinal change makes item_PropertyChanged
 * remove and re-add the item with its descendants. Most members lock the inner collection, which
 * is also SyncRoot, and its change notifications are re-raised through CollectionChanged with the
 * tree as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Utilities
{
    public class FlatTree<T> : IList<T>, IList, INotifyCollectionChanged where T : class, IFlatTreeItem
    {
        /// <summary>
        /// Items are stored in tree preorder. This object is also the lock for every locked member.
        /// Monitor locks re-enter on the same thread, so nested calls such as Add into ChildItems
        /// do not block themselves.
        /// </summary>
        private ObservableCollection<T> collection;
        private NotifyCollectionChangedEventHandler collectionChangedHandler;

        public FlatTree()
        {
            collection = new ObservableCollection<T>();
            // Forwarded unchanged, so the indices in event args are positions in this flat list.
            collection.CollectionChanged += new NotifyCollectionChangedEventHandler(collection_CollectionChanged);
        }

        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (collectionChangedHandler != null)
            {
                collectionChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Runs for every item that Add subscribed. A Parent or Ordinal change relocates the item.
        /// The new parent must exist and must be neither the item nor one of its descendants; then
        /// the item and its subtree are removed and re-added so that Add places them again.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID")
            {
                throw new Exception("You are not allowed to change the ID of an item inside a FlatTree, use RenameItem().");
            }
            if (e.PropertyName == "Parent" || e.PropertyName == "Ordinal")
            {
                lock (collection)
                {
                    T item = (sender as T);
                    int parentIndex = ItemIndex(item.Parent);
                    // An empty Parent skips the check and makes the item a root.
                    if (item.Parent != "" && (parentIndex < 0 || IsItemParentOf(collection[parentIndex], item, false)))
                        throw new ArgumentException("Parent with id \"" + item.Parent + "\" does not exist or lies inside the item's own subtree.");
                    // Collected before removal, because ChildItems searches the collection itself.
                    List<T> children = ChildItems(item.ID, true).ToList();


                    // Detached first because Add subscribes again; without this, each relocated
                    // item would gain an extra subscription.
                    item.PropertyChanged -= item_PropertyChanged;
                    collection.Remove(item);
                    foreach (T child in children)
                    {
                        child.PropertyChanged -= item_PropertyChanged;
                        collection.Remove(child);
                    }
                    // Re-adding in preorder puts each descendant's parent back before that
                    // descendant is placed. For example, if A has child B, A is inserted at its
                    // new spot and B then lands right after it.
                    Add(item);
                    foreach (T child in children)
                    {
                        Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 for a null or empty Parent, or when no item has that ID.
        /// </summary>
        public int ParentIndex(T item)
        {
            lock (collection)
            {
                if (String.IsNullOrEmpty(item.Parent)) return -1;
                else
                {
                    T parent = collection.FirstOrDefault(i => i.ID == item.Parent);
                    if (parent == null) return -1;
                    else return collection.IndexOf(parent);
                }
            }
        }

        /// <summary>
        /// Linear scan by ID that returns -1 when the ID is absent; Add keeps IDs unique.
        /// </summary>
        public int ItemIndex(string id)
        {
            lock (collection)
                for (int i = 0; i < collection.Count; i++)
                {
                    T item = collection[i];
                    if (item.ID == id)
                    {
                        return i;
                    }
                }
            return -1;
        }

        public int IndexOf(T item)
        {
            lock (collection)
                return collection.IndexOf(item);
        }

        /// <summary>
        /// The non-recursive form returns a deferred query for the direct children. The recursive
        /// form returns a preorder list in which each child is followed by all its descendants. It
        /// skips items whose ID equals the searched parent and items already listed.
        /// </summary>
        public IEnumerable<T> ChildItems(string parent, bool recursive)
        {
            lock (collection)
            {
                if (!recursive)
                    return collection.Where(i => i.Parent == parent);
                else
                {
                    List<T> list = new List<T>();
                    foreach (T i in collection.Where(i => i.Parent == parent))
                    {
                        if (!list.Contains(i) && i.ID != (parent))
                        {
                            list.Add(i);
                            list.AddRange(ChildItems(i.ID, recursive));
                        }
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Counts all descendants, not only direct children; Add uses this count to step past a
        /// sibling's whole subtree.
        /// </summary>
        public int NumChildren(T item)
        {
            lock (collection)
                return this.ChildItems(item.ID, true).Count();
        }

        public bool AreSiblings(T item1, T item2)
        {
            return item1.Parent == item2.Parent;
        }

        /// <summary>
        /// Returns true when parentItem is an ancestor of childItem, or only its direct parent if
        /// onlyDirect is set. Otherwise it walks up the Parent links through ItemIndex until it
        /// meets parentItem.ID or an ID not in the list. Roots end the walk, because no stored item
        /// has an empty ID.
        /// </summary>
        public bool IsItemParentOf(T childItem, T parentItem, bool onlyDirect)
        {
            if (onlyDirect)
            {
                return childItem.Parent == parentItem.ID;
            }
            else
            {
                if (String.IsNullOrEmpty(parentItem.ID))
                {
                    return true;
                }
                if (childItem.Parent == parentItem.ID)
                {
                    return true;
                }
                else if (String.IsNullOrEmpty(childItem.Parent))
                {
                    return false;
                }
                string parent = childItem.Parent; //Check if we can go up
                while (true)
                {
                    int index = ItemIndex(parent);
                    if (index < 0)
                    {
                        return false;
                    }
                    T item = collection[index];
                    parent = item.Parent;

                    if (parent == parentItem.ID)
                    {
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Roots have depth 1, and each level below adds 1. First throws InvalidOperationException
        /// if a Parent ID is not in the list.
        /// </summary>
        public int ItemDepth(T item)
        {
            lock (collection)
            {
                if (item.Parent == "")
                {
                    return 1;
                }
                else
                {
                    T parent = collection.First(i => i.ID == item.Parent);
                    return ItemDepth(parent) + 1;
                }
            }
        }

        /// <summary>
        /// Puts item in toItem's place in the hierarchy. If item is an ancestor of toItem, item
        /// goes under toItem and takes over toItem's children: A&gt;B&gt;C with MoveItemTo(A, B)
        /// gives B&gt;A&gt;C, because removing A lifts B up. Otherwise item takes toItem's parent
        /// and toItem becomes item's child.
        /// </summary>
        public void MoveItemTo(T item, T toItem)
        {
            if (item == toItem) return;
            lock (collection)
            {
                if (collection.Contains(item) &&
                   collection.Contains(toItem))
                {
                    if (AreSiblings(item, toItem))
                    {
                        throw new NotImplementedException(String.Format("Operation not permitted since item {0} and item {1} are siblings.", item.ID, toItem.ID));
                    }
                    else
                    {

                        if (IsItemParentOf(toItem, item, false))
                        {
                            IEnumerable<T> childItems = ChildItems(toItem.ID, false).ToList();
                            Remove(item);
                            // Assigned while item is detached, so no relocation fires; Add then
                            // places item and subscribes it again.
                            item.Parent = toItem.ID;
                            Add(item);
                            foreach (var child in childItems)
                            {
                                if (child.ID != item.ID)
                                    child.Parent = item.ID;
                            }
                        }
                        else
                        {
                            Remove(item);
                            item.Parent = toItem.Parent;
                            Add(item);
                            // Goes through toItem's handler, which moves toItem and its subtree
                            // under item.
                            toItem.Parent = item.ID;
                        }
                    }

                }
            }
        }

        #region ICollection<T> Members

        /// <summary>
        /// Rejects empty or duplicate IDs. It then walks the siblings in list order and inserts
        /// before the first sibling with a larger Ordinal; otherwise it steps past each sibling's
        /// subtree. Example: A (Ordinal 1) is at 1 with one descendant, and B (Ordinal 3) is at 3.
        /// Adding Ordinal 2 gives 1+1+1=3, and B stops the walk there.
        /// </summary>
        public void Add(T item)
        {
            int index = -1;
            lock (collection)
            {
                if (string.IsNullOrEmpty(item.ID))
                    throw new ArgumentException("ID can not be null or empty.");
                if (collection.Any(i => i.ID == item.ID))
                    throw new ArgumentException("Item with id: \"" + item.ID + "\" already exists in the list.");

                index = -1;
                IEnumerable<T> orderedItems = ChildItems(item.Parent, false);
                foreach (T i in orderedItems)
                {
                    if (i.Ordinal > item.Ordinal)
                    {
                        index = IndexOf(i);
                        break;
                    }
                    else
                    {
                        index = IndexOf(i) + NumChildren(i) + 1;
                    }
                }
                // With no siblings, a root is appended and any other item goes right after its
                // parent. A null Parent is not treated as a root here.
                if (index < 0)
                {
                    if (item.Parent == "")
                    {
                        index = collection.Count;
                    }
                    else
                    {
                        index = ItemIndex(item.Parent);
                        if (index < 0)
                            throw new ArgumentException("Parent with id \"" + item.Parent + "\" does not exist.");
                        index++;
                    }
                }
                if (index >= collection.Count)
                {
                    collection.Add(item);
                }
                else
                {
                    collection.Insert(index, item);
                }
            }

            // Subscribed after insertion, so later Parent or Ordinal changes relocate the item.
            item.PropertyChanged += item_PropertyChanged;
        }

        public void Clear()
        {
            lock (collection)
                foreach (T item in collection.ToList())
                {
                    item.PropertyChanged -= item_PropertyChanged;
                    collection.Remove(item);
                }
        }

        public bool Contains(T item)
        {
            lock (collection)
                return collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (collection)
                collection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                lock (collection)
                    return collection.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes only the item. Its direct children get the item's parent, and if they raise
        /// PropertyChanged for Parent, the handler moves their subtrees.
        /// </summary>
        public bool Remove(T item)
        {
            lock (collection)
            {
                item.PropertyChanged -= item_PropertyChanged;
                if (collection.Remove(item))
                {
                    // A snapshot is taken because each reparenting can remove and re-insert items.
                    foreach (var child in collection.Where(i => i.Parent == item.ID).ToList())
                    {
                        child.Parent = item.Parent;
                    }
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// The lock covers only creating the enumerator, not the enumeration that follows.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (collection)
                return collection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (collection)
                return collection.GetEnumerator();
        }
        #endregion

        #region IList<T> Members

        /// <summary>
        /// The index is ignored; Parent and Ordinal decide the position.
        /// </summary>
        public void Insert(int index, T item)
        {
            Add(item);
        }

        public void RemoveAt(int index)
        {
            lock (collection)
            {
                T item = collection[index];
                if (item != null)
                {
                    Remove(item);
                }
            }
        }

        public T this[int index]
        {
            get
            {
                lock (collection)
                    return collection[index];
            }
            // Ignores index and adds value as a new item; the item at index stays.
            set
            {
                Add(value);
            }
        }

        #endregion

        #region IList Members

        public int Add(object value)
        {
            T item = value as T;
            Add(item);
            return IndexOf(item);
        }

        public bool Contains(object value)
        {
            T item = value as T;
            return Contains(item);
        }

        public int IndexOf(object value)
        {
            T item = (value as T);
            return IndexOf(item);
        }

        public void Insert(int index, object value)
        {
            T item = (value as T);
            Insert(index, item);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public void Remove(object value)
        {
            T item = (value as T);
            Remove(item);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value as T;
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            lock (collection)
                ((ICollection)collection).CopyTo(array, index);
        }

        /// <summary>
        /// Callers can lock SyncRoot, the object these members lock, to group several calls.
        /// </summary>
        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return collection; }
        }

        #endregion

        #region INotifyCollectionChanged Members

        /// <summary>
        /// Lock-free subscription. It combines with the handler it read and publishes only if the
        /// field still holds that handler; otherwise it retries with the newer value, so concurrent
        /// subscribers are not lost.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler handler = collectionChangedHandler;
                NotifyCollectionChangedEventHandler comparedHandler;
                do
                {
                    comparedHandler = handler;
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref collectionChangedHandler, newHandler, comparedHandler);
                }
                while (handler != comparedHandler);
            }
            remove
            {
                NotifyCollectionChangedEventHandler handler = collectionChangedHandler;
                NotifyCollectionChangedEventHandler comparedHandler;
                do
                {
                    comparedHandler = handler;
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref collectionChangedHandler, newHandler, comparedHandler);
                }
                while (handler != comparedHandler);
            }
        }

        #endregion

        /// <summary>
        /// Writes one line per item, indented by depth with tabs and prefixed with +.
        /// </summary>
        private string PrintTree(string itemID, int indent)
        {
            string output = new string('\t', indent) + "+" + itemID + "\n";
            foreach (T child in this.ChildItems(itemID, false))
            {
                output += PrintTree(child.ID, indent + 1);

            }
            return output;
        }

        /// <summary>
        /// Starts at the empty root ID. A tree with A holding child B prints "+\n\t+A\n\t\t+B\n".
        /// </summary>
        public override string ToString()
        {
            return PrintTree("", 0);
        }
    }
}
