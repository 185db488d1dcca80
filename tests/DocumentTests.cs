/*
 * Tests that build or load a document through the Docs.Pdf API, edit it, save it with
 * TestFiles.Saved, and read the result back with PdfPig to check page boxes, annotations, catalog
 * and page entries, form fields, bookmarks and Info entries. The object bodies given to
 * TestFiles.Pdf are referred to as objects 1, 2, 3 and so on, in the order listed. The last test
 * needs no file: it checks how PageModel keeps a Page and an engine page in step.
 */
using System.Drawing;
using System.Linq;
using DevExpress.Docs.Pdf;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Drawing.Printing;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Parser.Parts;
using PdfDocument = DevExpress.Docs.Pdf.PdfDocument;
using UglyToad.PdfPig.Tokens;
using Xunit;
using EnginePage = DevExpress.Pdf.PdfPage;
using EngineRectangle = DevExpress.Pdf.PdfRectangle;

namespace Docs.Pdf.Tests {
    public class DocumentTests {
        /// <summary>
        /// Only the media box is set, with its origin at zero, so every other box on the returned
        /// page starts empty.
        /// </summary>
        static Page NewPage(float width, float height) => new Page(null) { MediaBox = new RectangleF(0, 0, width, height) };

        [Fact]
        public void SavedFileHasThePagesInOrderWithTheirBoxes() {
            using var document = new PdfDocument();
            document.Pages.Add(DXPaperKind.Letter);
            document.Pages.Add(300, 400);
            document.Pages.Insert(0, NewPage(595, 842));
            // The list is now [595x842, Letter, 300x400], so removing index 1 drops the Letter
            // page.
            document.Pages.RemoveAt(1);
            // Replacing index 1 leaves exactly two pages: 595x842, then 420x595.
            document.Pages[1] = NewPage(420, 595);
            document.Pages[0].CropBox = new RectangleF(10, 20, 500, 700);

            using var saved = TestFiles.Saved(document);
            Assert.Equal(2, saved.NumberOfPages);
            var first = saved.GetPage(1);
            Assert.Equal((0, 0, 595, 842), (first.MediaBox.Bounds.Left, first.MediaBox.Bounds.Bottom, first.MediaBox.Bounds.Right, first.MediaBox.Bounds.Top));
            // RectangleF holds x, y, width and height, so the saved box ends at 10+500=510 and
            // 20+700=720.
            Assert.Equal((10, 20, 510, 720), (first.CropBox.Bounds.Left, first.CropBox.Bounds.Bottom, first.CropBox.Bounds.Right, first.CropBox.Bounds.Top));
            Assert.Equal((420, 595), (saved.GetPage(2).MediaBox.Bounds.Width, saved.GetPage(2).MediaBox.Bounds.Height));
        }

        [Fact]
        public void AnnotationsThatAreNotWidgetsAreSavedWithTheirPage() {
            // Objects 4, 5 and 6 are the link, the text note and its popup, and all three are
            // listed in the page's /Annots.
            using var document = new PdfDocument(TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Annots [4 0 R 5 0 R 6 0 R] /Contents 7 0 R >>",
                "<< /Type /Annot /Subtype /Link /Rect [72 700 172 720] /P 3 0 R /A << /S /URI /URI (https://example.org/) >> >>",
                "<< /Type /Annot /Subtype /Text /Rect [72 600 92 620] /Contents (A note) /Popup 6 0 R >>",
                "<< /Type /Annot /Subtype /Popup /Rect [100 550 250 650] /Parent 5 0 R >>",
                TestFiles.Stream("0 0 m 10 10 l S")));
            // Loading the page's elements leaves its annotations as they are.
            document.FindText("note");
            using var saved = TestFiles.Saved(document);
            var annotations = saved.GetPage(1).GetAnnotations().ToList();
            // The order and rectangles must match the input, and only the note has a Contents
            // string.
            Assert.Equal(new[] { ("Link", 72.0, 700.0, null), ("Text", 72.0, 600.0, "A note"), ("Popup", 100.0, 550.0, null) }, annotations.Select(a => (a.Type.ToString(), a.Rectangle.Left, a.Rectangle.Bottom, a.Content)));
            // The link's page is the saved page, and the note and its popup name each other.
            var scanner = saved.Structure.TokenScanner;
            // This casts, so it throws if the entry is a direct object rather than a reference.
            long Number(IToken token) => ((IndirectReferenceToken)token).Data.ObjectNumber;
            var pages = saved.Structure.Catalog.CatalogDictionary.Get<DictionaryToken>(NameToken.Pages, scanner).Get<ArrayToken>(NameToken.Kids, scanner);
            var references = saved.GetPage(1).Dictionary.Get<ArrayToken>(NameToken.Annots, scanner).Data.Select(Number).ToList();
            // Objects can get new numbers when saved, so the expected numbers come from the saved
            // /Kids and /Annots rather than from the input.
            Assert.Equal((Number(pages.Data[0]), references[2], references[1]),
                (Number(annotations[0].AnnotationDictionary.Data["P"]), Number(annotations[1].AnnotationDictionary.Data["Popup"]), Number(annotations[2].AnnotationDictionary.Data["Parent"])));
        }

        [Fact]
        public void SavingKeepsTheCatalogAndPageEntriesAndTheFieldsNotRead() {
            // Object 7 is a top-level button, object 8 is a group whose kids 10 and 11 sit on page
            // 3, and object 9 is the second page, which is the target of bookmark Two.
            using var document = new PdfDocument(TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R /PageMode /UseOutlines /Outlines 4 0 R /AcroForm << /Fields [7 0 R 8 0 R] >> >>",
                "<< /Type /Pages /Kids [3 0 R 9 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Tabs /R /Annots [7 0 R 10 0 R 11 0 R] >>",
                "<< /First 5 0 R /Last 6 0 R /Count 2 >>",
                "<< /Title (One) /Parent 4 0 R /Next 6 0 R /Dest [3 0 R /Fit] >>",
                "<< /Title (Two) /Parent 4 0 R /Prev 5 0 R /Dest [9 0 R /Fit] >>",
                "<< /Type /Annot /Subtype /Widget /FT /Btn /Ff 65536 /T (press) /Rect [72 700 172 730] /P 3 0 R >>",
                "<< /T (group) /Kids [10 0 R 11 0 R] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>",
                "<< /Type /Annot /Subtype /Widget /FT /Btn /Ff 65536 /T (inner) /Parent 8 0 R /Rect [72 600 172 630] /P 3 0 R >>",
                "<< /Type /Annot /Subtype /Widget /FT /Tx /T (text) /Parent 8 0 R /Rect [72 500 172 530] /P 3 0 R >>"));
            // Removes page 9, the page that bookmark Two points to.
            document.Pages.RemoveAt(1);
            using var saved = TestFiles.Saved(document);
            var scanner = saved.Structure.TokenScanner;
            DictionaryToken catalog = saved.Structure.Catalog.CatalogDictionary;
            Assert.Equal("UseOutlines", catalog.Get<NameToken>(NameToken.Create("PageMode"), scanner).Data);
            // The first bookmark leads to the saved page; the second's page is gone.
            Assert.True(saved.TryGetBookmarks(out var bookmarks));
            // A page number of 0 marks the bookmark whose target page was removed.
            Assert.Equal(new[] { ("One", 1), ("Two", 0) }, bookmarks.GetNodes().OfType<DocumentBookmarkNode>().Select(node => (node.Title, node.PageNumber)));
            Assert.Equal("R", saved.GetPage(1).Dictionary.Get<NameToken>(NameToken.Create("Tabs"), scanner).Data);
            DictionaryToken Field(IToken token) => DirectObjectFinder.Get<DictionaryToken>(token, scanner);
            string Name(IToken token) => Field(token).Get<StringToken>(NameToken.T, scanner).Data;
            var fields = catalog.Get<DictionaryToken>(NameToken.AcroForm, scanner).Get<ArrayToken>(NameToken.Fields, scanner).Data;
            // The saved field order is expected to be group then press, which is the reverse of
            // the input /Fields [7 8].
            Assert.Equal(new[] { "group", "press" }, fields.Select(Name));
            var kids = Field(fields[0]).Get<ArrayToken>(NameToken.Kids, scanner).Data;
            // The kids are likewise expected in the reverse of their input order [10 11].
            Assert.Equal(new[] { "text", "inner" }, kids.Select(Name));
            // The button kept under the group names the group as saved, and both buttons stay on the page.
            Assert.Equal(fields[0], Field(kids[1]).Data["Parent"]);
            var annotations = saved.GetPage(1).Dictionary.Get<ArrayToken>(NameToken.Annots, scanner).Data;
            // The page keeps exactly its three widgets: press, inner and text.
            Assert.Equal(3, annotations.Count);
            Assert.Contains(fields[1], annotations);
            Assert.Contains(kids[1], annotations);
        }

        [Fact]
        public void SaveOptionsDecideWhichInfoEntriesAreWritten() {
            using var document = new PdfDocument();
            document.Pages.Add(DXPaperKind.A4);
            // With all three updates off, the first save of a new document writes no Producer,
            // CreationDate or ModDate.
            var nothing = new SaveOptions { DisableMetadataUpdate = true, DisableModDateUpdate = true, DisableCreationDateUpdate = true };
            using(var saved = TestFiles.Saved(document, nothing))
                Assert.Equal((null, null, null), (saved.Information.Producer, saved.Information.CreationDate, saved.Information.ModifiedDate));
            // Keeps the creation date from the default save, so the final save can be checked
            // against it.
            string created;
            // With default options, the save writes the producer name and both dates.
            using(var saved = TestFiles.Saved(document)) {
                Assert.Equal("Docs.Pdf", saved.Information.Producer);
                Assert.NotNull(saved.Information.ModifiedDate);
                created = saved.Information.CreationDate;
                Assert.NotNull(created);
            }
            // Values the document has stay when their update is off.
            using(var saved = TestFiles.Saved(document, nothing))
                Assert.Equal(("Docs.Pdf", created), (saved.Information.Producer, saved.Information.CreationDate));
        }

        [Fact]
        public void PageModelFillsEmptyBoxesFromTheEnginePageAndPushesTheOthers() {
            var native = new EnginePage(new EngineRectangle(0, 0, 200, 300));
            var page = new Page(null) { CropBox = new RectangleF(10, 10, 100, 100) };
            // The constructor works in both directions: the page's empty MediaBox is filled from
            // the engine page (200x300), and the CropBox already set on the page is pushed to the
            // engine page.
            var model = new PageModel(page, native);
            Assert.Equal(new RectangleF(0, 0, 200, 300), page.MediaBox);
            // The crop rectangle (10, 10, 100, 100) becomes an engine box whose top is 10+100=110.
            Assert.Equal((10, 110), (native.CropBox.Left, native.CropBox.Top));
            // The engine's bleed box defaults to the crop box just pushed.
            Assert.Equal(page.CropBox, page.BleedBox);
            page.MediaBox = new RectangleF(0, 0, 50, 60);
            // The model is told which property changed, and it then pushes that box to the engine
            // page.
            model.OnChange(page, nameof(Page.MediaBox));
            Assert.Equal((50, 60), (native.MediaBox.Width, native.MediaBox.Height));
        }
    }
}
