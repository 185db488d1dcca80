/*
 * Wraps a native page content element of no specific fragment type, with its own Location.
 */
using DevExpress.Pdf.Native.Redaction;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    class UnknownFragment : PageFragment {
        public IPdfPageContentElement Element { get; set; }
        public PointF Location { get; set; }
    }
}
