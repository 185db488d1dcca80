namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// Enumerates the options available for displaying and coloring text glyph outlines.
    /// </summary>
    public enum TextRenderingMode {
        /// <summary>
        /// Fill text using a solid color.
        /// </summary>
        Fill = 0,
        /// <summary>
        /// Stroke text using a solid color.
        /// </summary>
        Stroke = 1,
        /// <summary>
        /// Fill and stroke text with a solid color.
        /// </summary>
        FillAndStroke = 2,
        /// <summary>
        /// Neither fill nor stroke text, making it invisible to the user.
        /// </summary>
        Invisible = 3,
        /// <summary>
        /// Fill text using a solid color and adds it to the path as a clipping boundary.
        /// </summary>
        FillAndClip = 4,
        /// <summary>
        /// Stroke the text using a solid color and adds it to the path as a clipping boundary.
        /// </summary>
        StrokeAndClip = 5,
        /// <summary>
        /// Fill and stroke the text using a solid color and adds it to the current path as a clipping boundary.
        /// </summary>
        FillStrokeAndClip = 6,
        /// <summary>
        /// Add the text to the current path as a clipping boundary without filling or stroking it.
        /// </summary>
        Clip = 7,
    }
}
