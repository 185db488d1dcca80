#nullable enable
namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Information about character of text
    /// </summary>
    public readonly struct SymbolInfo
    {
        /// <summary>
        /// Gets unicode <see cref="string"/> respective of character.
        /// </summary>
        public string Unicode { get; }
        /// <summary>
        /// Gets <see cref="int"/> which indicates where the current character is located in the source string.
        /// </summary>
        public int Offset { get; }
        /// <summary>
        /// Gets <see cref="float"/> coordinates of start position character.
        /// </summary>
        public float Location { get; }
        /// <summary>
        /// Gets <see cref="float"/> size of character.
        /// </summary>
        public float Size { get; }
        /// <summary>
        /// Gets <see cref="float"/> value of Ascent for font.
        /// </summary>
        public float Ascent { get; }
        /// <summary>
        /// Gets <see cref="float"/> value of Descent for font.
        /// </summary>
        public float Descent { get; }
        /// <summary>
        /// Gets <see cref="float"/> coordinate of BaseLine for character.
        /// </summary>
        public float BaseLine { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolInfo"/> class.
        /// </summary>
        /// <param name="unicode">
        /// A <see cref="string"/> that specifies unicode <see cref="string"/> respective of character.
        /// </param>
        /// <param name="offset">
        /// A <see cref="int"/> that specifies where the current character is located in the source string.
        /// </param>
        /// <param name="location">
        /// A <see cref="float"/> that specifies coordinates of start position character.
        /// </param>
        /// <param name="baseLine">
        /// A <see cref="float"/> that specifies coordinates of BaseLine for character.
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
        public SymbolInfo(string unicode, int offset = -1, float location = 0, float baseLine = 0, float width = 0, float ascent = 0, float descent = 0)
        {
            // Offset is -1 when the character is not tied to a position in the source string;
            // NextGlyph treats a negative offset as the start of the text.
            Unicode = unicode;
            BaseLine = baseLine;
            Offset = offset;
            Location = location;
            Size = width;
            Ascent = ascent;
            Descent = descent;
        }

        /// <summary>
        /// Gets an empty <see cref="SymbolInfo"/> object.
        /// </summary>
        /// <param name="offset">
        /// A <see cref="int"/> that specifies  where the current character is located in the source string.
        /// </param>
        /// <param name="location">
        /// A <see cref="float"/> value that specifies coordinates of start position character.
        /// </param>
        /// <param name="baseLine">
        /// A <see cref="float"/> value that specifies coordinates of BaseLine for character.
        /// </param>
        public static SymbolInfo Empty(int offset = -1, float location = 0, float baseLine = 0)
        {
            // An empty symbol has no text and zero size, so the next glyph starts exactly at this
            // location. For example, a segment at X 12 makes its first glyph start at 12.
            return new SymbolInfo(string.Empty, offset, location, baseLine, 0, 0, 0);
        }
    }
}
