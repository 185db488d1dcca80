namespace DevExpress.Docs.Pdf
{
    /// <summary>
    /// Specifies possible actions for paths.
    /// </summary>
    public enum PathShapeAction
    {
        /// <summary>
        /// Indicates that a path should be filled.
        /// </summary>
        Fill = 0,
        /// <summary>
        /// Indicates that a path should be stroke.
        /// </summary>
        Stroke = 1,
        /// <summary>
        /// Indicates that a path should be stroke and filled.
        /// </summary>
        FillAndStroke = 2
    }
}
