using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// An ObservableCollection that sorts in place with Move, so bound views keep their items.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Stable: items with equal keys keep their order.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            var sorted = this.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                // Searched from i on, so an item held twice is not taken from the sorted part.
                int index = i;
                while (!EqualityComparer<T>.Default.Equals(this[index], sorted[i]))
                    index++;
                if (index != i)
                    Move(index, i);
            }
        }
    }
}
