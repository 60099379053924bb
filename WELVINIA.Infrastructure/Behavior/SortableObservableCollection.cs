using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVINIA.Infrastructure.Behavior
{
    /// <summary>
    /// An ObservableCollection that can sort its items in place.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Sorts the items in ascending order of the key, in place.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            List<T> sorted = this.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = i;
                while (!EqualityComparer<T>.Default.Equals(this[oldIndex], sorted[i]))
                {
                    oldIndex++;
                }

                if (oldIndex != i)
                {
                    this.Move(oldIndex, i);
                }
            }
        }
    }
}
