/*
 * Extends ObservableCollection with bulk add and replace operations that raise one Reset
 * notification rather than one event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Gardaria.MobiDic.Common
{
    public class ObservableList<T> : ObservableCollection<T> 
    {
        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public ObservableList(List<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Adding through Items raises no per-item events, so the three notifications below tell
        /// bindings that Count, the indexer and the whole contents changed.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clearing Items raises nothing, so the only notifications come from AddRange.
        /// </summary>
        public void Reset(IEnumerable<T> range)
        {
            Items.Clear();
            AddRange(range);
        }
    }
}
