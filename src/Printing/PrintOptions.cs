/*
 * Print settings: pages, scaling, orientation and printer settings, with Scale starting at 100 and
 * grayscale and sticky-note printing on; PrinterSettings can't be replaced from outside.
 */
using DevExpress.Drawing.Printing;

namespace DevExpress.Docs.Pdf.Printing {
    public class PrintOptions {
        public int[] PageNumbers { get; set; }
        public PrintScaleMode ScaleMode { get; set; }
        public DXPrinterSettings PrinterSettings { get; private set; } = new DXPrinterSettings();
        public float Scale { get; set; } = 100f;
        public bool PrintInGrayscale { get; set; } = true;
        public bool PrintStickyNotes { get; set; } = true;
        public PrintPageOrientation PageOrientation { get; set; }
        public bool PrintTextAsOutlines { get; set; }
    }
}
