/*
 * Keeps a read-only, observable list of wrappers in step with a source collection, making one
 * wrapper per source item through a caller-supplied delegate. Setting OriginalCollection builds
 * the wrappers and subscribes to the source's CollectionChanged; the handler then mirrors resets,
 * moves, adds and removes into the ObservableCollection that the base class exposes. Removal finds
 * a wrapper by asking GetWrappedObject which item it holds and comparing references.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace Utilities
{
    public class WrapObservableCollection<TOrig, TWrap, TOrigColl> : ReadOnlyObservableCollection<TWrap>, INotifyPropertyChanged where TOrigColl : INotifyCollectionChanged, IEnumerable<TOrig>
    {
        public delegate TOrig GetWrappedDelegate(TWrap wrapper);
        public delegate TWrap WrapConstructorDelegate(TOrig orig);

        public ObservableCollection<TWrap> WrappedItems
        {
            get
            {
                return internalCollection;
            }
        }

        /// <summary>
        /// Replaced in the private constructor by the instance given to the base class, so the
        /// read-only view and WrappedItems show one list.
        /// </summary>
        ObservableCollection<TWrap> internalCollection = new ObservableCollection<TWrap>();

        public WrapObservableCollection(TOrigColl original, WrapConstructorDelegate constructor, GetWrappedDelegate wrappedObject) :
            this(original, new ObservableCollection<TWrap>(), constructor, wrappedObject)
        {
        }

        private WrapObservableCollection(TOrigColl original, ObservableCollection<TWrap> wrapped,
            WrapConstructorDelegate constructor, GetWrappedDelegate wrappedObject)
            : base(wrapped)
        {
            // The delegate and internalCollection must be set before OriginalCollection, since its
            // setter at once calls WrapAdd, which uses both.
            wrapConstructor = constructor;
            getWrappedObject = wrappedObject;
            internalCollection = wrapped;
            OriginalCollection = original;
        }

        private WrapConstructorDelegate wrapConstructor;

        public WrapConstructorDelegate WrapConstructor
        {
            get { return wrapConstructor; }
            set 
            { 
                // Existing wrappers are not rebuilt; only later adds use the new delegate.
                wrapConstructor = value;
                Changed("WrapConstructor");
            }
        }

        private GetWrappedDelegate getWrappedObject;

        public GetWrappedDelegate GetWrappedObject
        {
            get { return getWrappedObject; }
            set 
            { 
                getWrappedObject = value;
                Changed("GetWrappedObject");
            }
        }

        TOrigColl originalCollection;

        public TOrigColl OriginalCollection
        {
            get { return originalCollection; }
            set
            {
                // Detaching the old source first keeps its later changes out of this list; a null
                // value leaves the list empty and unsubscribed.
                if (originalCollection != null)
                    originalCollection.CollectionChanged -= originalCollection_CollectionChanged;

                originalCollection = value;
                internalCollection.Clear();

                if (originalCollection != null)
                {
                    foreach (var item in originalCollection)
                        WrapAdd(item, -1);

                    originalCollection.CollectionChanged += originalCollection_CollectionChanged;
                }
                Changed("OriginalCollection");
            }
        }

        /// <summary>
        /// Adds are handled before removes. A move moves the item's wrapper, and a reset rebuilds
        /// every wrapper from the source.
        /// </summary>
        void originalCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                internalCollection.Clear();
                if (originalCollection != null)
                {
                    foreach (var item in originalCollection)
                        WrapAdd(item, -1);
                }
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Applied by index to the wrappers: moving 0 to 2 in [a,b,c] gives [b,c,a].
                internalCollection.Move(e.OldStartingIndex, e.NewStartingIndex);
                return;
            }

            // Added items fill consecutive slots, e.g. x,y added at 1 land at 1 and 2; an index of
            // -1 appends each.
            int newIndex = e.NewStartingIndex;
            foreach (TOrig item in e.GetAdded<TOrig>())
            {
                WrapAdd(item, newIndex);
                if (newIndex >= 0)
                    newIndex++;
            }

            // A replace of b by d at 1 in [a,b,c] first gives [a,d,b,c], then [a,d,c]; items
            // without a wrapper are skipped.
            foreach (TOrig item in e.GetRemoved<TOrig>())
            {
                var wrapper = GetWrapper(item);
                if (wrapper != null)
                    internalCollection.Remove(wrapper);
            }
        }

        private void WrapAdd(TOrig item, int index)
        {
            TWrap wrappedObject = WrapConstructor(item);
            if (index < 0)
                internalCollection.Add(wrappedObject);
            else
                internalCollection.Insert(index, wrappedObject);
        }

        /// <summary>
        /// Linear search; if several wrappers hold one item, the first is returned.
        /// </summary>
        private TWrap GetWrapper(TOrig item)
        {
            return this.FirstOrDefault(i => object.ReferenceEquals(getWrappedObject(i), item));
        }

        private void Changed(string property)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(property));
        }
    }
}
