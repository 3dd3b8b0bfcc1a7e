/*
 * Batches changes to an observable collection. The range methods edit the underlying Items list
 * directly, which raises no per-item notifications, and then raise one CollectionChanged event per
 * call. AddRange and RemoveRange report the item lists passed in, while AddRemoveRange, Replace
 * and ReplaceRange report a Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Gardaria.Commons
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
            : base() { }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection) { }

        /// <summary>
        /// Adds first, then removes, and skips either sequence when it is null. An item named in
        /// both is added and then has one occurrence removed, so its count ends unchanged.
        /// </summary>
        public void AddRemoveRange(IEnumerable<T> addCollection, IEnumerable<T> removeCollection)
        {
            var addedItems = new List<T>();
            var removedItems = new List<T>();

            if (addCollection != null)
            {
                foreach (var i in addCollection)
                {
                    addedItems.Add(i);
                    Items.Add(i);
                }
            }

            if (removeCollection != null)
            {
                foreach (var i in removeCollection)
                {
                    removedItems.Add(i);
                    // Remove drops only the first equal item and ignores items that are not
                    // present.
                    Items.Remove(i);
                }
            }

            
            // Raised as a single Reset event, so listeners reload the whole list rather than
            // apply a delta.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // An empty sequence still raises an Add event with an empty item list.
            if (collection == null) throw new ArgumentNullException("collection");
            var addedItems = new List<T>();

            foreach (var i in collection)
            {
                addedItems.Add(i);
                Items.Add(i);
            }
            // Reports exactly the items that were inserted.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems));
        }
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            var removedItems = new List<T>();

            foreach (var i in collection)
            {
                removedItems.Add(i);
                Items.Remove(i);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems));
        }

        /// <summary>
        /// Replaces the entire contents with the single item, not just one matching element.
        /// </summary>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            Items.Clear();
            foreach (var i in collection)
            {
                Items.Add(i);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
