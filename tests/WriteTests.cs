/*
 * Saves documents with the DevExpress library and reopens them with PdfPig to check what was
 * written. It covers new text with its font, colour, angle, scale and decorations, and new PNG and
 * JPEG images. It also covers edits to hand-built files, where positions, marked content,
 * clipping, graphics state and composite-font codes must be kept. Angle recovers a letter's
 * rotation for the text tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DevExpress.Docs.Pdf;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using UglyToad.PdfPig;
using Letter = UglyToad.PdfPig.Content.Letter;
using Page = DevExpress.Docs.Pdf.Page;
using UglyToad.PdfPig.Tokens;
using Xunit;
using PdfDocument = DevExpress.Docs.Pdf.PdfDocument;

namespace Docs.Pdf.Tests {
    public class WriteTests {
        /// <summary>
        /// The baseline's direction in degrees: a baseline running straight up gives Atan2 of a
        /// positive value and 0, which is 90.
        /// </summary>
        static double Angle(Letter letter) => Math.Atan2(letter.EndBaseLine.Y - letter.StartBaseLine.Y, letter.EndBaseLine.X - letter.StartBaseLine.X) * 180 / Math.PI;

        [Fact]
        public void NewTextIsWrittenWithItsFontColourAngleAndScale() {
            using var document = new PdfDocument();
            Page page = document.Pages.Add(DXPaperKind.A4);
            page.Elements.Add(new TextFragment { Text = "First line\nSecond line", Location = new PointF(72, 700), Font = new DXFont("Helvetica", 12) });
            page.Elements.Add(new TextFragment { Text = "Bold", Location = new PointF(300, 400), Font = new DXFont("Times New Roman", 20, DXFontStyle.Bold), Color = Color.Red, RotationAngle = 45 });
            page.Elements.Add(new TextFragment { Text = "W", Location = new PointF(72, 200), ScaleX = 2 });

            using var saved = TestFiles.Saved(document);
            var letters = saved.GetPage(1).Letters;
            Letter first = letters.First(l => l.Value == "F"), second = letters.First(l => l.Value == "S");
            Assert.Equal((72, 700, "Helvetica", 12), (first.StartBaseLine.X, first.StartBaseLine.Y, first.FontName, first.PointSize));
            // Lines are spaced by the height of Helvetica's bounding box.
            Assert.Equal((72, 700 - 12 * 1.156), (second.StartBaseLine.X, Math.Round(second.StartBaseLine.Y, 3)));
            Letter bold = letters.First(l => l.Value == "B");
            // Times New Roman Bold is written as the standard Times-Bold font. Red reads as (1, 0,
            // 0), and the baseline angle rounds to 45.
            Assert.Equal(("Times-Bold", (1.0, 0.0, 0.0), 300, 400, 45), (bold.FontName, bold.FillColor.ToRGBValues(), bold.StartBaseLine.X, bold.StartBaseLine.Y, Math.Round(Angle(bold))));
            // The fragment sets no Font, and its W is measured at size 12. Helvetica's W is
            // 944/1000 em, so ScaleX 2 gives 2 * 11.328 = 22.656.
            Assert.Equal(2 * 0.944 * 12, letters.First(l => l.Value == "W").Width, 3);
        }

        [Fact]
        public void PngAndJpegImagesAreWrittenOnTheirBounds() {
            using var document = new PdfDocument();
            Page page = document.Pages.Add(DXPaperKind.A4);
            static DXImage Image(byte[] data) => DXImage.FromStream(new MemoryStream(data));
            // Colour type 6 is RGBA: a 3 by 2 image in which every pixel is red with alpha 128.
            page.Elements.Add(new ImageFragment { Image = Image(TestFiles.Png(3, 2, 6, new byte[] { 255, 0, 0, 128 })), Bounds = new RectangleF(100, 500, 30, 20) });
            page.Elements.Add(new ImageFragment { Image = Image(TestFiles.Jpeg), Bounds = new RectangleF(200, 500, 32, 16) });
            // Colour type 3 is indexed: one index byte per pixel, both pointing at palette entry
            // 0, which is blue.
            page.Elements.Add(new ImageFragment { Image = Image(TestFiles.Png(2, 1, 3, new byte[] { 0 }, ("PLTE", new byte[] { 0, 0, 255 }))), Bounds = new RectangleF(300, 500, 20, 10) });

            using var saved = TestFiles.Saved(document);
            var images = saved.GetPage(1).GetImages().ToList();
            // Bounds are x, y, width, height in page space, so (100, 500, 30, 20) spans 100 to 130
            // across and 500 to 520 up.
            Assert.Equal(((3, 2), (100, 500, 130, 520)), ((images[0].WidthInSamples, images[0].HeightInSamples), (images[0].BoundingBox.Left, images[0].BoundingBox.Bottom, images[0].BoundingBox.Right, images[0].BoundingBox.Top)));
            Assert.True(images[0].TryGetBytesAsMemory(out Memory<byte> pixels));
            Assert.Equal(Enumerable.Repeat(new byte[] { 255, 0, 0 }, 6).SelectMany(b => b), pixels.ToArray());
            // The PNG's alpha is the image's soft mask.
            Assert.True(images[0].MaskImage.TryGetBytesAsMemory(out Memory<byte> alpha));
            Assert.Equal(Enumerable.Repeat((byte)128, 6), alpha.ToArray());
            Assert.Equal(((16, 8), (200, 500, 232, 516)), ((images[1].WidthInSamples, images[1].HeightInSamples), (images[1].BoundingBox.Left, images[1].BoundingBox.Bottom, images[1].BoundingBox.Right, images[1].BoundingBox.Top)));
            Assert.Equal("DCTDecode", images[1].ImageDictionary.Get<NameToken>(NameToken.Filter, saved.Structure.TokenScanner).Data);
            Assert.True(images[2].TryGetBytesAsMemory(out Memory<byte> palette));
            // The palette is expanded to RGB, giving blue for both pixels. An image with no alpha
            // gets no mask.
            Assert.Equal(new byte[] { 0, 0, 255, 0, 0, 255 }, palette.ToArray());
            Assert.Null(images[2].MaskImage);
        }

        [Fact]
        public void EditedTextIsSavedAndTheRestOfThePageIsKept() {
            using var document = new PdfDocument(ReadTests.TextAndImagePdf());
            // Only Hello PDF is changed; the rotated text and the image are left as they were
            // read.
            document.Pages[0].Elements.OfType<TextFragment>().First().Text = "Hello World";
            using var saved = TestFiles.Saved(document);
            var page = saved.GetPage(1);
            Assert.Equal("Hello WorldRotated 90", page.Text);
            // Positions are shifted by the crop box, as PdfPig reports them.
            Assert.Equal((62, 690), (page.Letters[0].StartBaseLine.X, page.Letters[0].StartBaseLine.Y));
            Assert.Equal(90, Math.Round(Angle(page.Letters.First(l => l.Value == "R"))));
            // The image at (100, 500) moves by the crop box origin (10, 10) as well, to (90, 490).
            Assert.Equal((90, 490), (page.GetImages().Single().BoundingBox.Left, page.GetImages().Single().BoundingBox.Bottom));
            // The marked-content and compatibility operators survive the edit in their original
            // order.
            Assert.Equal("BDC EMC BMC EMC BX EX".Split(' '), page.Operations.Select(op => op.Operator).Where(op => op is "BX" or "EX" or "BMC" or "BDC" or "EMC"));
        }

        [Fact]
        public void PageWhoseElementsWereNotReadKeepsItsContent() {
            using var document = new PdfDocument(ReadTests.TextAndImagePdf());
            using var saved = TestFiles.Saved(document);
            using var original = UglyToad.PdfPig.PdfDocument.Open(ReadTests.TextAndImagePdf());
            // The page's elements are never accessed, and the saved content must keep the input's
            // operators one for one.
            Assert.Equal(original.GetPage(1).Operations.Select(op => op.Operator), saved.GetPage(1).Operations.Select(op => op.Operator));
        }

        [Fact]
        public void UnderlineAndStrikeoutAreDrawnUnderAndThroughEachLineInTheirColours() {
            using var document = new PdfDocument();
            document.Pages.Add(DXPaperKind.A4).Elements.Add(new TextFragment { Text = "Under\nlined", Location = new PointF(72, 700), Font = new DXFont("Helvetica", 12), Underline = true, UnderlineColor = Color.Red, Strikeout = true, StrikeoutColor = Color.Blue });
            using var saved = TestFiles.Saved(document);
            var bars = saved.GetPage(1).Paths.Select(path => (path.FillColor.ToRGBValues(), Math.Round(path.GetBoundingRectangle().Value.Bottom, 2), Math.Round(path.GetBoundingRectangle().Value.Width, 2)));
            // Helvetica's underline lies 100/1000 em under the baseline and is 50/1000 em thick; its x-height is 523/1000 em.
            Assert.Equal(new[] { ((1.0, 0.0, 0.0), 698.5, 32.68), ((0.0, 0.0, 1.0), 702.84, 32.68), ((1.0, 0.0, 0.0), 684.63, 25.34), ((0.0, 0.0, 1.0), 688.97, 25.34) }, bars);
        }

        [Fact]
        public void LoadedPageKeepsItsPathsInTheirPlacesAndColours() {
            using var document = new PdfDocument(TestFiles.OnePage(string.Empty, "BT /F1 12 Tf 72 700 Td (Paths) Tj ET\nq 1 0 0 1 10 20 cm 0 0 1 RG 3 w 72 600 m 300 600 l S Q\n1 0 0 rg 72 500 100 50 re W n 72 500 100 50 re f"));
            // Only the text becomes a TextFragment; the stroked line and the clipped fill are read
            // as Unknown elements.
            Assert.Equal(new[] { "Text", "Unknown", "Unknown" }, document.Pages[0].Elements.Select(e => e.GetType().Name.Replace("Fragment", string.Empty)));
            using var saved = TestFiles.Saved(document);
            // The clipping path is kept with the filled one.
            var paths = saved.GetPage(1).Paths.Where(path => !path.IsClipping).ToList();
            Assert.Equal((2, 1), (paths.Count, saved.GetPage(1).Paths.Count(path => path.IsClipping)));
            // The stroke from (72, 600), under the cm translation (10, 20), is saved at left 82
            // and bottom 620, in blue with width 3.
            Assert.Equal((true, (0.0, 0.0, 1.0), 3.0, 82.0, 620.0), (paths[0].IsStroked, paths[0].StrokeColor.ToRGBValues(), paths[0].LineWidth, paths[0].GetBoundingRectangle().Value.Left, paths[0].GetBoundingRectangle().Value.Bottom));
            Assert.Equal((true, (1.0, 0.0, 0.0), 72.0, 500.0), (paths[1].IsFilled, paths[1].FillColor.ToRGBValues(), paths[1].GetBoundingRectangle().Value.Left, paths[1].GetBoundingRectangle().Value.Bottom));
        }

        [Fact]
        public void LoadedTextAndImageKeepTheClipAndExtGStateTheyWerePaintedIn() {
            // The first text and the image are painted inside a q ... Q that first clips to a
            // rectangle and then applies GS1, with fill alpha 0.5. The "Free" text comes after
            // that Q.
            using var document = new PdfDocument(TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> /XObject << /Im1 6 0 R >> /ExtGState << /GS1 7 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                TestFiles.Stream("q 72 90 40 30 re W n /GS1 gs BT /F1 12 Tf 72 100 Td (Clip) Tj ET q 20 0 0 20 80 100 cm /Im1 Do Q Q BT /F1 12 Tf 72 300 Td (Free) Tj ET"),
                TestFiles.Stream("\u00ff", " /Type /XObject /Subtype /Image /Width 1 /Height 1 /ColorSpace /DeviceGray /BitsPerComponent 8"),
                "<< /Type /ExtGState /ca 0.5 >>"));
            document.Pages[0].Elements.OfType<TextFragment>().First().Text = "Clipped text";
            using var saved = TestFiles.Saved(document);
            var page = saved.GetPage(1);
            // What is in force at each text object (the edit may add one) and image: the clip, then the setting; nothing after.
            var inForce = new List<string>();
            var savedStates = new Stack<List<string>>();
            var painted = new List<string>();
            // The walk mirrors the graphics-state stack: q saves a copy of the clip and gs
            // operators in force, Q restores it, and each BT or Do records the state it was drawn
            // under.
            foreach(string op in page.Operations.Select(operation => operation.Operator)) {
                if(op == "q")
                    savedStates.Push(new List<string>(inForce));
                else if(op == "Q")
                    inForce = savedStates.Pop();
                else if(op is "W" or "gs")
                    inForce.Add(op);
                else if(op is "BT" or "Do")
                    painted.Add(op + ":" + string.Join(" ", inForce));
            }
            // Distinct collapses repeats, so several text objects under the same state still pass.
            // The order W then gs must hold, and the text after the Q must have neither.
            Assert.Equal(new[] { "BT:W gs", "Do:W gs", "BT:" }, painted.Distinct());
            Assert.StartsWith("Clipped text", page.Text);
            var scanner = saved.Structure.TokenScanner;
            // GS1 must still resolve through the saved page's resources and keep ca 0.5.
            DictionaryToken setting = page.Dictionary.Get<DictionaryToken>(NameToken.Resources, scanner).Get<DictionaryToken>(NameToken.ExtGState, scanner).Get<DictionaryToken>(NameToken.Create("GS1"), scanner);
            Assert.Equal(0.5, setting.Get<NumericToken>(NameToken.Create("ca"), scanner).Double);
        }

        [Fact]
        public void TextReadInACompositeFontKeepsItsFontCodesAndPositions() {
            // The ToUnicode map sends codes 1, 2 and 3 to H, i and U+0416. /W gives those CIDs
            // widths of 600, 500 and 400.
            const string toUnicode = "/CIDInit /ProcSet findresource begin 12 dict begin begincmap 1 begincodespacerange <0000> <FFFF> endcodespacerange\n"
                + "3 beginbfchar <0001> <0048> <0002> <0069> <0003> <0416> endbfchar endcmap CMapName currentdict /CMap defineresource pop end end";
            using var document = new PdfDocument(TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F2 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type0 /BaseFont /ABCDEF+Test /Encoding /Identity-H /DescendantFonts [6 0 R] /ToUnicode 7 0 R >>",
                TestFiles.Stream("BT /F2 10 Tf 72 700 Td [<00010002> -50 <0003>] TJ ET"),
                "<< /Type /Font /Subtype /CIDFontType2 /BaseFont /ABCDEF+Test /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /W [1 [600 500 400]] /FontDescriptor 8 0 R >>",
                TestFiles.Stream(toUnicode),
                "<< /Type /FontDescriptor /FontName /ABCDEF+Test /Flags 4 /FontBBox [0 -200 1000 800] /ItalicAngle 0 /Ascent 800 /Descent -200 /CapHeight 700 /StemV 80 >>"));
            // The adjustment does not break the line.
            var line = Assert.IsType<TextFragment>(Assert.Single(document.Pages[0].Elements));
            // The edit adds a second i and a z, and keeps H, i and U+0416, which the font's codes
            // cover.
            line.Text = "Hii\u0416z";
            using var saved = TestFiles.Saved(document);
            // The font is copied and the codes kept, the unchanged "Hi" with its positions; the font has no "z", which follows
            // the line's laid-out width.
            Assert.Equal(new[] { ("H", "ABCDEF+Test", 72.0), ("i", "ABCDEF+Test", 78.0), ("i", "ABCDEF+Test", 83.5), ("\u0416", "ABCDEF+Test", 88.5), ("z", "Helvetica", 92.0) },
                saved.GetPage(1).Letters.Select(l => (l.Value, l.FontName, Math.Round(l.StartBaseLine.X, 3))));
        }
    }
}
