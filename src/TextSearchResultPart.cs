/*
 * One piece of a search match: a span inside one TextFragment's text, with the rectangle it
 * covers.
 */
namespace DevExpress.Docs.Pdf {
    public class TextSearchResultPart {
        string text;
        public string Text { 
            get
            {
                if (text == null)
                    text = TextFragment.Text.Substring(Offset, Length);
                return text;
            }
        }
        public OrientedRectangle Rectangle { get; private set; }
        public TextFragment TextFragment { get; }
        public int Offset { get; }
        public int Length { get; private set; }
        public TextSearchResultPart(int offset, int length, OrientedRectangle rectangle, TextFragment textFragment) {
            Offset = offset;
            Length = length;
            Rectangle = rectangle;
            TextFragment = textFragment;
        }
    }
}
