using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace WDUtilities
{
    /// <summary>
    /// An observable collection kept in order by its users: BinarySearch gives the index of an
    /// item, or the complement of where it belongs, as List&lt;T&gt;.BinarySearch does.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public int BinarySearch(T item)
        {
            return BinarySearch(item, Comparer<T>.Default);
        }

        public int BinarySearch(T item, IComparer<T> comparer)
        {
            int low = 0;
            int high = Count - 1;
            while (low <= high)
            {
                int middle = low + ((high - low) >> 1);
                int order = comparer.Compare(this[middle], item);
                if (0 == order)
                    return middle;
                if (order < 0)
                    low = middle + 1;
                else
                    high = middle - 1;
            }
            return ~low;
        }

        /// <summary>
        /// Tells the observers that the items changed in place.
        /// </summary>
        public void RaiseRefresh()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
