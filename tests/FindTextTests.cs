/*
 * Tests FindText over a page read from a file and a page added in memory. Repeated calls with the
 * same query move from match to match and across pages, report NotFound once past the last one,
 * and then wrap to the first page. Each result gives the page index and one part per piece of text
 * matched.
 */
using System.Drawing;
using System.Linq;
using DevExpress.Docs.Pdf;
using DevExpress.Drawing.Printing;
using Xunit;

namespace Docs.Pdf.Tests {
    public class FindTextTests {
        // Page 1 is read from a file, with a phrase split over two fragments; page 2 has new text, not yet saved.
        static PdfDocument TwoPages() {
            // Page 0's content stream draws "The quick " and "brown foxes like PDF" as two
            // separate text objects, so "quick brown" spans both.
            var document = new PdfDocument(TestFiles.OnePage(string.Empty, "BT /F1 12 Tf 72 700 Td (The quick ) Tj ET BT /F1 12 Tf 130 700 Td (brown foxes like PDF) Tj ET"));
            Page page = document.Pages.Add(DXPaperKind.A4);
            // The newline puts "quick" and "brown" on separate lines, yet "quick brown" still
            // matches, in two parts.
            page.Elements.Add(new TextFragment { Text = "fox pdf quick\nbrown pdf", Location = new PointF(72, 700) });
            page.Elements.Add(new TextFragment { Text = "rotated", Location = new PointF(300, 300), RotationAngle = 90 });
            return document;
        }

        /// <summary>
        /// Joins the texts of the parts with "|", so a match split over two fragments or lines
        /// reads as "quick|brown".
        /// </summary>
        static (int, string) Match(TextSearchResult result) => (result.PageIndex, string.Join("|", result.Parts.Select(part => part.Text)));

        [Fact]
        public void EachCallFindsTheNextMatchAcrossPagesThenStartsOver() {
            using var document = TwoPages();
            // The default search ignores case: "PDF" on page 0 comes first, then the two "pdf" on
            // page 1, then NotFound, and then it wraps back to page 0.
            Assert.Equal((0, "PDF"), Match(document.FindText("pdf")));
            Assert.Equal((1, "pdf"), Match(document.FindText("pdf")));
            Assert.Equal((1, "pdf"), Match(document.FindText("pdf")));
            Assert.Equal(TextSearchResultType.NotFound, document.FindText("pdf").ResultType);
            Assert.Equal((0, "PDF"), Match(document.FindText("pdf")));
            // With case matching on, page 0's "PDF" no longer matches.
            Assert.Equal((1, "pdf"), Match(document.FindText("pdf", new TextSearchOptions(matchCase: true))));

            Assert.Equal((0, "quick|brown"), Match(document.FindText("quick brown")));
            Assert.Equal((1, "quick|brown"), Match(document.FindText("quick brown")));
            // Without whole-word matching, "fox" is found inside "foxes", and the part holds the
            // whole word.
            Assert.Equal((0, "foxes"), Match(document.FindText("fox")));
            // Whole-word matching skips "foxes" and finds the standalone "fox" on page 1.
            Assert.Equal((1, "fox"), Match(document.FindText("fox", new TextSearchOptions(wholeWordOnly: true))));

            TextSearchResult rotated = document.FindText("rotated");
            // A fragment rotated by 90 yields a result rectangle with the same angle.
            Assert.Equal((1, 90.0), (rotated.PageIndex, rotated.Parts.Single().Rectangle.Angle));
            Assert.Equal(TextSearchResultType.NotFound, document.FindText(string.Empty).ResultType);
            // Read and new text in the same font and size are found in rectangles of the same height.
            Assert.Equal(document.FindText("pdf").Parts[0].Rectangle.Height, document.FindText("pdf").Parts[0].Rectangle.Height, 3);
        }
    }
}
