namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Data about text segment to search
    /// </summary>
    public class WordSegmentData
    {
        /// <summary>
        /// Gets text of the segment.
        /// </summary>
        public string Text => TextFragment.Text.Substring(Offset, Length);
        /// <summary>
        /// Gets or sets the offset of the segment.
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Gets or sets the length of the segment.
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// Gets or sets the line index of the segment.
        /// </summary>
        public int LineIndex { get; set; }
        /// <summary>
        /// Gets or sets the location of the segment.
        /// </summary>
        public double Location { get; set; }
        /// <summary>
        /// Gets or sets the offset of the location of the segment.
        /// </summary>
        public double LocationOffset { get; set; }
        /// <summary>
        /// Gets or sets the baseline of the segment.
        /// </summary>
        public double BaseLine { get; set; }
        /// <summary>
        /// Gets or sets the offset of the baseline of the segment.
        /// </summary>
        public double BaseLineOffset { get; set; }
        /// <summary>
        /// Gets or sets the descent of the segment.
        /// </summary>
        public double Descent { get; set; }
        /// <summary>
        /// Gets or sets the ascent of the segment.
        /// </summary>
        public double Ascent { get; set; }
        /// <summary>
        /// Gets or sets the size of the segment.
        /// </summary>
        public double Size { get; set; }
        /// <summary>
        /// Gets or sets the text fragment containing the segment.
        /// </summary>
        public TextFragment TextFragment { get; set; } = null!;
    }
}
