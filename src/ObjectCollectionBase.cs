/*
 * Keeps items in insertion order and tells each registered listener of every change, together with
 * the item's index. Duplicate items are allowed. Listeners are told from a copy of the listener
 * list, so a listener may add or remove listeners while being told.
 */
using DevExpress.Docs.Pdf.Internal;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// A list that tells its listeners of every insert and removal.
    /// </summary>
    public class ObjectCollectionBase<T> : IEnumerable<T>, IObjectCollection<T> {
        readonly List<T> items = new List<T>();
        readonly List<ICollectionChangeListener<T>> listeners = new List<ICollectionChangeListener<T>>();
        public int Count => items.Count;
        public T this[int index] => items[index];
        public void Add(T item) {
            AddInternal(item);
        }
        public bool Remove(T item) {
            // Only the first equal item is removed; a missing item returns false and no listener
            // is told.
            int index = items.IndexOf(item);
            if(index < 0)
                return false;
            items.RemoveAt(index);
            // Listeners get the index the item had before removal.
            OnItemRemoved(index, item);
            return true;
        }
        protected void AddInternal(T item) {
            items.Add(item);
            foreach(ICollectionChangeListener<T> listener in listeners.ToArray())
                listener.OnItemInserted(items.Count - 1, item);
        }
        protected virtual void OnItemRemoved(int index, T item) {
            foreach(ICollectionChangeListener<T> listener in listeners.ToArray())
                listener.OnItemRemoved(index, item);
        }
        // A listener added twice is told once.
        public void AddListener(ICollectionChangeListener<T> listener) {
            if(!listeners.Contains(listener))
                listeners.Add(listener);
        }
        public void RemoveListener(ICollectionChangeListener<T> listener) {
            listeners.Remove(listener);
        }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
