/*
 * Gives processing code replacement fonts and images for source ones, possibly null, plus font and
 * width providers.
 */
using DevExpress.Pdf;
using DevExpress.Pdf.Native;

namespace DevExpress.Docs.Pdf.Internal {
    public interface IDocumentProcessingContext {
        PdfFont? GetFont(PdfFont sourceFont);
        PdfXObject? GetImage(ImageFragment sourceFragment);
        IPdfExportFontProvider FontProvider { get; }
        IPdfRenderingFontInfoProvider WidthProvider { get; }
    }
}
