/*
 * Tells bindings through INotifyCollectionChanged each time a value is set through its indexer.
 * The event always carries a Reset action, not the changed entry.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace lorveRix.Core.Utils
{
    /// <summary>
    /// A dictionary that tells bindings when an entry is set.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// This hides the base indexer instead of overriding it, so writes through a Dictionary
        /// reference, Add or Remove raise no event.
        /// </summary>
        public new TValue this[TKey key]
        {
            get => base[key];
            set
            {
                base[key] = value;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
