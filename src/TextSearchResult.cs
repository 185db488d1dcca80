/*
 * Outcome of a text search, built only through Found or NotFound since the constructor is private;
 * it carries the matched text, the page index and the parts.
 */
using System.Collections.Generic;

namespace DevExpress.Docs.Pdf {
    public class TextSearchResult {
        public static TextSearchResult Found(string text, int pageIndex, IReadOnlyList<TextSearchResultPart> parts) {
            return new TextSearchResult(TextSearchResultType.Found, text, pageIndex, parts);
        }
        public static TextSearchResult NotFound() {
            // A miss still returns usable values: empty text, page index -1 and an empty part
            // list, so callers can iterate Parts without a null check.
            return new TextSearchResult(TextSearchResultType.NotFound, string.Empty, -1, new List<TextSearchResultPart>());
        }
        TextSearchResult(TextSearchResultType resultType, string text, int pageIndex, IReadOnlyList<TextSearchResultPart> parts) {
            ResultType = resultType;
            Text = text;
            PageIndex = pageIndex;
            Parts = parts;
        }
        public TextSearchResultType ResultType { get; private set; }
        public string Text { get; private set; }
        public int PageIndex { get; private set; }
        public IReadOnlyList<TextSearchResultPart> Parts { get; private set; }
    }
}
