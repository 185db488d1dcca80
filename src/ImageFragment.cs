/*
 * A page fragment holding an image with its placement and transform values, plus internal
 * references to a native image and content element.
 */
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Native.Redaction;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    public class ImageFragment : PageFragment {
        DXImage imageCore;
        public DXImage Image {
            get => imageCore;
            set {
                // Setting a different image clears InternalImage so it cannot stay paired with the
                // old picture; reassigning the same instance keeps it.
                if(imageCore == value)
                    return;
                imageCore = value;
                InternalImage = null;
            }
        }
        public RectangleF Bounds { get; set; }
        public PointF Location { get; set; }
        public double RotationAngle { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        internal PdfImage InternalImage { get; set; }
        internal PdfPageContentImageElement InternalElement { get; set; }
    }
}
