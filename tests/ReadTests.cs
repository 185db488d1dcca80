/*
 * Opens hand-built PDFs with PdfDocument and checks what a loaded page exposes: its five page
 * boxes, its ordered element list, and the text and image fragments in it. TextAndImagePdf is
 * shared with WriteTests, which edits and saves the same file. The JPEG test saves the document
 * and reopens it with PdfPig to check the soft mask.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Docs.Pdf;
using Xunit;
using PdfDocument = DevExpress.Docs.Pdf.PdfDocument;

namespace Docs.Pdf.Tests {
    public class ReadTests {
        // A page whose crop box is offset: text in marked content, rotated text, and an image in a compatibility section.
        internal static MemoryStream TextAndImagePdf() => TestFiles.OnePage(
            " /CropBox [10 10 585 832] /BleedBox [20 20 575 822] /TrimBox [30 30 565 812] /ArtBox [40 40 555 802]",
            "/P <</MCID 0>> BDC BT /F1 12 Tf 72 700 Td (Hello PDF) Tj ET EMC\n/Artifact BMC BT /F1 1 Tf 0 14 -14 0 300 400 Tm (Rotated 90) Tj ET EMC\nBX q 20 0 0 20 100 500 cm /Im1 Do Q EX",
            TestFiles.Stream("\u00ff\0\0\0\u00ff\0\0\0\u00ff\u00ff\u00ff\u00ff", " /Type /XObject /Subtype /Image /Width 2 /Height 2 /ColorSpace /DeviceRGB /BitsPerComponent 8"));

        [Fact]
        public void OpenedPageHasItsFragmentsInPageSpace() {
            using var document = new PdfDocument(TextAndImagePdf());
            Page page = document.Pages[0];
            // Boxes come back as x, y, width, height, so the crop box [10 10 585 832] gives width
            // 575 and height 822. The media box is inherited from the Pages node.
            Assert.Equal(new[] { new RectangleF(0, 0, 595, 842), new RectangleF(10, 10, 575, 822), new RectangleF(20, 20, 555, 802), new RectangleF(30, 30, 535, 782), new RectangleF(40, 40, 515, 762) },
                new[] { page.MediaBox, page.CropBox, page.BleedBox, page.TrimBox, page.ArtBox });
            // Marked-content and compatibility operators surround the fragments as Unknown
            // elements, which puts Hello PDF at index 1, the rotated text at 4 and the image at 7.
            Assert.Equal("Unknown Text Unknown Unknown Text Unknown Unknown Image Unknown", string.Join(" ", page.Elements.Select(e => e.GetType().Name.Replace("Fragment", string.Empty))));
            var hello = (TextFragment)page.Elements[1];
            Assert.Equal(("Hello PDF", new PointF(72, 700), "Helvetica", 12f, 0.0), (hello.Text, hello.Location, hello.Font.Name, hello.Font.Size, hello.RotationAngle));
            var rotated = (TextFragment)page.Elements[4];
            // The text matrix 0 14 -14 0 at font size 1 gives an effective size of 14 and a 90
            // degree rotation, and its last two entries are the location.
            Assert.Equal(("Rotated 90", new PointF(300, 400), 14f, 90.0), (rotated.Text, rotated.Location, rotated.Font.Size, rotated.RotationAngle));
            var image = (ImageFragment)page.Elements[7];
            Assert.Equal(new RectangleF(100, 500, 20, 20), image.Bounds);
            Assert.NotNull(image.Image);
        }

        [Fact]
        public void ReadJpegKeepsItsBytesAndItsSoftMask() {
            const string entries = " /Type /XObject /Subtype /Image /Width 16 /Height 8 /ColorSpace /DeviceGray /BitsPerComponent 8";
            // Latin1 maps each JPEG byte to one char, so the stream holds the exact bytes. Object
            // 7, named by /SMask, is 128 samples of 0x80, one for each pixel of the 16 by 8 image.
            using var document = new PdfDocument(TestFiles.OnePage(string.Empty, "q 32 0 0 16 100 500 cm /Im1 Do Q",
                TestFiles.Stream(Encoding.Latin1.GetString(TestFiles.Jpeg), entries + " /Filter /DCTDecode /SMask 7 0 R"), TestFiles.Stream(new string('\x80', 128), entries)));
            Assert.Equal(TestFiles.Jpeg, Assert.IsType<ImageFragment>(Assert.Single(document.Pages[0].Elements)).Image.Data);
            using var saved = TestFiles.Saved(document);
            Assert.True(saved.GetPage(1).GetImages().Single().MaskImage.TryGetBytesAsMemory(out var alpha));
            Assert.Equal(Enumerable.Repeat((byte)0x80, 128), alpha.ToArray());
        }
    }
}
