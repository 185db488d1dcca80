/*
 * Walks a list of text fragments glyph by glyph, formatting each fragment into line segments only
 * when the cursor reaches it. Each Next call moves to the next glyph of the current segment if
 * there is one. Otherwise it moves to the next segment, or to the next fragment and formats it,
 * and tries again. It returns false once all three are used up. The cursor is immutable and
 * replaced on every step, and its Symbol carries the running location, source offset and baseline.
 */
using System.Collections.Generic;
using DevExpress.Pdf.Native.Redaction;
using DevExpress.Utils;

#nullable enable
namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Iterator for formatted text content
    /// </summary>
    public class FormattedContentIterator
    {
        readonly IList<TextFragment> fragments;
        readonly TextFragmentFormatter fragmentFormatter;

        /// <summary>
        /// Gets or sets the glyph of page content.
        /// </summary>
        PdfPageContentGlyph Glyph { get; set; }

        /// <summary>
        /// Gets current text fragment.
        /// </summary>
        TextFragment? Fragment => cursor.Fragment >= 0 ? fragments[cursor.Fragment] : null;
        /// <summary>
        /// Gets current text segment.
        /// </summary>
        TextLineSegment? Segment => cursor.Fragment >= 0 && cursor.Segment >= 0 ? segments![cursor.Segment] : null;

        IReadOnlyList<TextLineSegment>? segments;
        FormattedContentCursor cursor;

        /// <summary>
        /// Gets the current position of character.
        /// </summary>
        public FormattedContentCursor Cursor => cursor;

        internal FormattedContentIterator(IList<TextFragment> fragments, TextFragmentFormatter fragmentFormatter)
        {
            Guard.ArgumentNotNull(fragments, nameof(fragments));
            Guard.ArgumentNotNull(fragmentFormatter, nameof(fragmentFormatter));
            this.fragments = fragments;
            this.fragmentFormatter = fragmentFormatter;
            // Fragment -1 means nothing has been visited yet, so the first Next moves to fragment
            // 0; with an empty list Next returns false at once.
            this.cursor = new FormattedContentCursor(-1);
        }

        /// <summary>
        /// Moves the iterator cursor to the next glyph.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the iterator moved to the next glyph; otherwise, <c>false</c>.
        /// </returns>
        public bool Next()
        {
            while (true)
            {
                if (HasNextGlyph())
                {
                    TextLineSegment segment = Segment!;
                    // Glyph is read before the cursor advances because the new cursor needs this
                    // glyph's character code and advance width.
                    this.Glyph = segment.Run.Glyphs[cursor.Glyph + 1];
                    cursor = cursor.NextGlyph(
                        unicode: segment.Run.GraphicsState.Font.GetCharacterUnicode(Glyph.CharCode),
                        width: (float)Glyph.Delta.X,
                        ascent: (float)segment.Ascent,
                        descent: (float)segment.Descent);
                    return true;
                }

                if (HasNextSegment())
                {
                    var nextSegment = segments![cursor.Segment + 1];
                    // The new cursor resets the glyph index to -1 and seeds its symbol with
                    // OffsetX as location and OffsetY as baseline. With OffsetX 10 and
                    // OffsetInSource 5, the first glyph gets location 10 and offset 5, and the
                    // next glyph gets 10 plus the first glyph's width.
                    cursor = cursor.NextSegment(
                        offsetInSource: nextSegment.OffsetInSource,
                        line: nextSegment.LineIndex,
                        offsetX: (float)nextSegment.OffsetX,
                        offsetY: (float)nextSegment.OffsetY);
                    continue;
                }

                if (HasNextFragment())
                {
                    cursor = cursor.NextFragment();
                    // Segments are replaced only here, so they always belong to the fragment under
                    // the cursor; a segment with no glyphs is simply passed over by the loop.
                    segments = fragmentFormatter.Format(Fragment!);
                    continue;
                }
                break;
            }

            return false;
        }

        bool HasNextFragment() => cursor.Fragment + 1 < fragments.Count;

        bool HasNextSegment() => cursor.Fragment >= 0
                                   && segments is not null
                                   && cursor.Segment + 1 < segments!.Count;

        bool HasNextGlyph() => Segment is not null
                                        ? cursor.Glyph + 1 < Segment.Run.Glyphs.Count
                                        : false;
    }
}
