/*
 * Holds a document's pages as a list of Page objects plus a parallel list of PageModel objects at
 * the same indexes, each model pairing a page with its native PdfPage. Every add, insert, replace,
 * remove and clear ends in InsertImpl or RemoveImpl, which update both lists together and attach
 * or detach the model as a change listener on the page. Pages passed in as Page objects first get
 * a new native page from the document.
 */
namespace DevExpress.Docs.Pdf {
    using DevExpress.Docs.Core.Internal;
    using DevExpress.Docs.Pdf.Internal;
    using DevExpress.Drawing.Printing;
    using DevExpress.Pdf;
    using DevExpress.Pdf.Drawing;
    using DevExpress.Pdf.Native.Bridge;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class PageCollection : IList<Page> {
        readonly List<Page> collection = new List<Page>();
        readonly List<PageModel> models = new List<PageModel>();
        readonly IPdfDocument document;
        readonly PdfProcessingBackend backend;
        /// <summary>
        /// Read-only view in page order; entry i belongs to page i.
        /// </summary>
        internal IReadOnlyList<PageModel> Models {
            get
            {
                return models;
            }
        }
        public Page this[int index] { get { return collection[index]; } set { ReplaceImpl(index, value); } }
        public int Count { get { return collection.Count; } }
        public bool IsReadOnly { get { return false; } }
        internal PageCollection(IPdfDocument document, PdfProcessingBackend backend) {
            this.backend = backend;
            this.document = document;
        }
        /// <summary>
        /// For an existing native page: the Page gets a loader over that page to read its elements
        /// from.
        /// </summary>
        internal Page Add(PdfPage nativePage) {
            Page page = new Page(new PageElementLoaderImplementation(backend, nativePage));
            InsertImpl(collection.Count, page, nativePage);
            return page;
        }
        public Page Add(float width, float height) {
            PdfPage nativePage = document.AddPage(new PdfRectangle(0, 0, width, height));
            // No element loader is passed, unlike the overload for an existing native page.
            Page page = new Page(null);
            InsertImpl(collection.Count, page, nativePage);
            return page;
        }
        public Page Add(DXPaperKind kind) {
            PdfRectangle rectangle = DXPaperKindConverter.ConvertToPdfRectangle(kind);
            PdfPage nativePage = document.AddPage(rectangle);
            Page page = new Page(null);
            InsertImpl(collection.Count, page, nativePage);
            return page;
        }
        public void Add(Page item) {
            // The native page is requested before the list changes, so if that call throws the
            // list stays as it was.
            InsertImpl(collection.Count, item, CreateNativePage(item));
        }
        public bool Contains(Page item) {
            return collection.Contains(item);
        }
        public void CopyTo(Page[] array, int arrayIndex) {
            if (array == null)
                throw new ArgumentNullException("array");
            if (arrayIndex < 0 || arrayIndex > array.Length)
                throw new ArgumentOutOfRangeException("arrayIndex");
            // Rejects a target with fewer free slots than Count, e.g. length 5 from index 3 leaves
            // 2 slots for 3 pages.
            if (array.Length - arrayIndex < Count)
                throw new ArgumentException("The array is too small.", "array");

            for(int i = 0; i < Count; i++) {
                array[arrayIndex + i] = collection[i];
            }
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        public IEnumerator<Page> GetEnumerator() {
            return collection.GetEnumerator();
        }
        public int IndexOf(Page item) {
            return collection.IndexOf(item);
        }
        public void Insert(int index, Page item) {
            InsertImpl(index, item, CreateNativePage(item));
        }
        void InsertImpl(int index, Page item, PdfPage nativeItem) {
            collection.Insert(index, item);
            PageModel model = new PageModel(item, nativeItem);
            models.Insert(index, model);
            // The model is already in models at the same index when OnItemInserted or an override
            // runs.
            OnItemInserted(index, item, model);
        }
        protected virtual void OnItemInserted(int index, Page item, PageModel model) {
            IPropertyChangeNotifier notifier = item;
            // Skips the listener when the inserted item is null.
            if (notifier != null)
                notifier.AddChangeListener(model);
        }
        public bool Remove(Page item) {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveImpl(index);
            return true;
        }
        public void RemoveAt(int index) {
            RemoveImpl(index);
        }
        void RemoveImpl(int index) {
            // Both entries are read before removal so OnItemRemoved still gets the page and its
            // model; the document is not called here.
            Page item = collection[index];
            PageModel model = models[index];
            collection.RemoveAt(index);
            models.RemoveAt(index);
            OnItemRemoved(index, item, model);
        }
        protected virtual void OnItemRemoved(int index, Page item, PageModel model) {
            IPropertyChangeNotifier notifier = item;
            if (notifier != null)
                notifier.RemoveChangeListener(model);
        }
        public void Clear() {
            ClearImpl();
        }
        protected virtual void ReplaceImpl(int index, Page item) {
            // The old page is removed and detached first, then the new one gets its own native
            // page and a fresh model at the same index.
            RemoveImpl(index);
            InsertImpl(index, item, CreateNativePage(item));
        }
        void ClearImpl() {
            // Removing from the end keeps the remaining indexes valid and still raises
            // OnItemRemoved for each page.
            for (int i = Count - 1; i >= 0; i--)
                RemoveImpl(i);
        }
        PdfPage CreateNativePage(Page page) {
            PdfPage nativePage = document.AddPage(new PdfRectangle(0, 0, page.Width, page.Height));
            // The native page is sized from the page's Width and Height, and the page's elements
            // are forced to load before it is stored.
            page.ForceLoadElements();
            return nativePage;
        }
    }
}
