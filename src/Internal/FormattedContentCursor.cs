#nullable enable
namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Current position of character
    /// </summary>
    public readonly struct FormattedContentCursor
    {
        /// <summary>
        /// Gets additional information about the current character <see cref="Symbol"/>.
        /// </summary>
        public SymbolInfo Symbol { get; }
        /// <summary>
        /// Gets the current text fragment index <see cref="Fragment"/>.
        /// </summary>
        public int Fragment { get; }
        /// <summary>
        /// Gets the current line index <see cref="Line"/>.
        /// </summary>
        public int Line { get; }
        /// <summary>
        /// Gets the current segment index <see cref="Segment"/>.
        /// </summary>
        public int Segment { get; }
        /// <summary>
        /// Gets the current glyph index <see cref="Glyph"/>.
        /// </summary>
        public int Glyph { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FormattedContentCursor"/> class.
        /// </summary>
        /// <param name="fragment">
        /// A <see cref="int"/> that specifies the fragment index.
        /// </param>
        public FormattedContentCursor(int fragment) : this(SymbolInfo.Empty(), fragment, line: -1, segment: -1, glyph: -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormattedContentCursor"/> class.
        /// </summary>
        /// <param name="info">
        /// A <see cref="SymbolInfo"/> that specifies any additional information about the current character.
        /// </param>
        /// <param name="fragment">
        /// A <see cref="int"/> that specifies the fragment index.
        /// </param>
        /// <param name="line">
        /// A <see cref="int"/> that specifies the line index.
        /// </param>
        /// <param name="segment">
        /// A <see cref="int"/> that specifies the segment index.
        /// </param>
        /// <param name="glyph">
        /// A <see cref="int"/> that specifies the glyph index.
        /// </param>
        public FormattedContentCursor(SymbolInfo info, int fragment = -1, int line = -1, int segment = -1, int glyph = -1)
        {
            // An index of -1 means "not yet entered". A fresh cursor has fragment -1, so the first
            // Next call moves to fragment 0.
            Symbol = info;
            Fragment = fragment;
            Line = line;
            Segment = segment;
            Glyph = glyph;
        }

        /// <summary>
        /// Return a new <see cref="FormattedContentCursor"/> object with an incremented fragment index.
        /// </summary>
        /// <returns>
        /// A <see cref="FormattedContentCursor"/> value.
        /// </returns>
        public FormattedContentCursor NextFragment()
        {
            // Moving to a new fragment resets line, segment and glyph to -1, and the symbol to
            // empty, so the segment walk restarts from the beginning of that fragment.
            return new FormattedContentCursor(Fragment + 1);
        }

        /// <summary>
        /// Return a new <see cref="FormattedContentCursor"/> object with an incremented segment index.
        /// </summary>
        /// <param name="offsetInSource">
        /// A <see cref="int"/> that specifies  where the current character is located in the source string.
        /// </param>
        /// <param name="line">
        /// A <see cref="int"/> that specifies the line index.
        /// </param>
        /// <param name="offsetX">
        /// A <see cref="float"/> that specifies the value of offset X.
        /// </param>
        /// <param name="offsetY">
        /// A <see cref="float"/> that specifies the value of offset Y.
        /// </param>
        /// <returns>
        /// A <see cref="FormattedContentCursor"/> value. 
        /// </returns>
        public FormattedContentCursor NextSegment(int offsetInSource, int line, float offsetX, float offsetY)
        {
            // The segment's source offset and its X and Y position are stored as an empty symbol.
            // The first NextGlyph then begins at that offset and position, and the glyph index
            // returns to -1.
            return new FormattedContentCursor(SymbolInfo.Empty(offsetInSource, offsetX, offsetY), Fragment, line, Segment + 1);
        }

        /// <summary>
        /// Return a new <see cref="FormattedContentCursor"/> object with an incremented glyph index.
        /// </summary>
        /// <param name="unicode">
        /// A <see cref="string"/> that specifies the unicode respective of character.
        /// </param>
        /// <param name="width">
        /// A <see cref="float"/> that specifies the size of character.
        /// </param>
        /// <param name="ascent">
        /// A <see cref="float"/> that specifies the value of Ascent for font.
        /// </param>
        /// <param name="descent">
        /// A <see cref="float"/> that specifies the value of Descent for font.
        /// </param>
        /// <returns>
        /// A <see cref="FormattedContentCursor"/> value.
        /// </returns>
        public FormattedContentCursor NextGlyph(string unicode, float width, float ascent, float descent)
        {
            // Glyphs are laid out end to end. For example, a previous glyph at 10 with size 5
            // places this glyph at 15.
            float newLocation = this.Symbol.Location + this.Symbol.Size;
            // The offset advances by the length of the previous character's text, so a
            // multi-character mapping such as a ligature is counted in full. A negative offset
            // restarts the count at 0.
            int newOffset = this.Symbol.Offset >= 0 ? this.Symbol.Offset + this.Symbol.Unicode.Length : 0;
            SymbolInfo newInfo = new SymbolInfo(unicode, newOffset, newLocation, this.Symbol.BaseLine, width, ascent, descent);
            return new FormattedContentCursor(newInfo, Fragment, Line, Segment, glyph: this.Glyph + 1);
        }
    }
}
