/*
 * Holds a page's five boxes, its widgets and its content fragments, and tells property listeners
 * each time a box is set. The fragments come from the loader only when first asked for. A page
 * whose fragments were never asked for keeps its original content when the document is written,
 * because ElementsLoaded stays false.
 */
using DevExpress.Docs.Core.Internal;
using DevExpress.Docs.Pdf.Internal;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// Boxes keep PDF coordinates: X is the left edge and Y the bottom edge. Elements are loaded on first use.
    /// </summary>
    public class Page : IPropertyChangeNotifier {
        readonly IPageElementLoader loader;
        readonly List<IPropertyChangeListener> listeners = new List<IPropertyChangeListener>();
        List<PageFragment> elements;
        RectangleF mediaBox, cropBox, bleedBox, trimBox, artBox;
        public Page(IPageElementLoader loader) {
            this.loader = loader;
        }
        public RectangleF MediaBox { get => mediaBox; set => SetBox(ref mediaBox, value, nameof(MediaBox)); }
        public RectangleF CropBox { get => cropBox; set => SetBox(ref cropBox, value, nameof(CropBox)); }
        public RectangleF BleedBox { get => bleedBox; set => SetBox(ref bleedBox, value, nameof(BleedBox)); }
        public RectangleF TrimBox { get => trimBox; set => SetBox(ref trimBox, value, nameof(TrimBox)); }
        public RectangleF ArtBox { get => artBox; set => SetBox(ref artBox, value, nameof(ArtBox)); }
        /// <summary>
        /// Width and height come from the media box alone, not from the crop box.
        /// </summary>
        public float Width => MediaBox.Width;
        public float Height => MediaBox.Height;
        public List<PageFragment> Elements {
            get {
                // Reading Elements is enough to load them, and from then on each write rebuilds
                // the page's content from this list.
                ForceLoadElements();
                return elements;
            }
        }
        public WidgetCollection Widgets { get; } = new WidgetCollection();
        internal bool ElementsLoaded => elements != null;
        internal PageTextScannerCache TextScannerCache { get; set; }
        internal void ForceLoadElements() {
            // The loader runs at most once; a missing loader or a null result gives an empty list,
            // which is kept.
            elements ??= loader?.LoadElements() ?? new List<PageFragment>();
        }
        void SetBox(ref RectangleF box, RectangleF value, string propertyName) {
            // Listeners are told on every set, even when the value is unchanged.
            box = value;
            foreach(IPropertyChangeListener listener in listeners.ToArray())
                listener.OnChange(this, propertyName);
        }
        void IPropertyChangeNotifier.AddChangeListener(IPropertyChangeListener listener) {
            // A listener added twice is told twice.
            listeners.Add(listener);
        }
        void IPropertyChangeNotifier.RemoveChangeListener(IPropertyChangeListener listener) {
            listeners.Remove(listener);
        }
    }
}
