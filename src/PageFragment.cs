/*
 * Common base for text, image and other page content fragments; its Location is private to it.
 */
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    public abstract class PageFragment {
        PointF Location { get; set; }
    }
}
