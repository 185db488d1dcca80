/*
 * Lets listeners subscribe to and unsubscribe from a collection's insert and remove notifications.
 */
namespace DevExpress.Docs.Pdf.Internal {
    public interface IObjectCollection<T> {
        void AddListener(ICollectionChangeListener<T> listener);

        void RemoveListener(ICollectionChangeListener<T> listener);
    }
}
