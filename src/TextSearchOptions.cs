/*
 * Immutable search flags for case matching and whole-word matching, both off unless passed to the
 * constructor.
 */
namespace DevExpress.Docs.Pdf {
    public class TextSearchOptions {
        public TextSearchOptions(bool matchCase = false, bool wholeWordOnly = false) {
            MatchCase = matchCase;
            WholeWordOnly = wholeWordOnly;
        }
        public bool MatchCase { get; }
        public bool WholeWordOnly { get; }
    }
}
