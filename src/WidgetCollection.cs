/*
 * Keeps widgets in order and links each one both ways to its native widget annotation. Widgets
 * added through AddWidget are mapped at once; others appear in GetNewWidgets until UpdateWidgetMap
 * links them, and OnItemRemoved clears both maps.
 */
using DevExpress.Pdf;
using System.Collections.Generic;

namespace DevExpress.Docs.Pdf {
    public class WidgetCollection : ObjectCollectionBase<BaseWidget> {
        readonly Dictionary<PdfWidgetAnnotation, BaseWidget> pdfWidgetMap = new Dictionary<PdfWidgetAnnotation, BaseWidget>();
        readonly Dictionary<BaseWidget, PdfWidgetAnnotation> widgetMap = new Dictionary<BaseWidget, PdfWidgetAnnotation>();
        internal void AddWidget(BaseWidget widget, PdfWidgetAnnotation pdfWidget) {
            widgetMap.Add(widget, pdfWidget);
            pdfWidgetMap.Add(pdfWidget, widget);
            AddInternal(widget);
        }
        internal IEnumerable<BaseWidget> GetNewWidgets() {
            // A widget counts as new when it is in the list but has no annotation in widgetMap.
            foreach(BaseWidget widget in this)
                if(!widgetMap.ContainsKey(widget))
                    yield return widget;
        }
        /// <summary>
        /// Maps a widget already in the collection to the native annotation made for it on save.
        /// </summary>
        internal void UpdateWidgetMap(BaseWidget widget, PdfWidgetAnnotation pdfWidget) {
            // Indexer assignment overwrites rather than throws, so relinking a widget that is
            // already mapped does not fail.
            widgetMap[widget] = pdfWidget;
            pdfWidgetMap[pdfWidget] = widget;
        }
        internal bool TryGetBaseWidget(BaseWidget widget, out PdfWidgetAnnotation baseWidget) {
            return widgetMap.TryGetValue(widget, out baseWidget);
        }
        internal bool TryGetWidget(PdfWidgetAnnotation pdfWidget, out BaseWidget widget) {
            return pdfWidgetMap.TryGetValue(pdfWidget, out widget);
        }
        protected override void OnItemRemoved(int index, BaseWidget item) {
            base.OnItemRemoved(index, item);
            // The reverse entry is found only through the forward map, so it is removed first; a
            // widget never mapped has nothing to clear.
            if(widgetMap.TryGetValue(item, out PdfWidgetAnnotation pdfWidget))
                pdfWidgetMap.Remove(pdfWidget);
            widgetMap.Remove(item);
        }
    }
}
