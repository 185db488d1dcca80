/*
 * Callbacks for items inserted into or removed from a collection, by index.
 */
namespace DevExpress.Docs.Pdf.Internal {
    public interface ICollectionChangeListener<T> {
        void OnItemInserted(int index, T item);
        void OnItemRemoved(int index, T item);
    }
}
