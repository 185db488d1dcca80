namespace DevExpress.Docs.Pdf
{
    /// <summary>
    /// Provides a successful search indication.
    /// </summary>
    public enum TextSearchResultType
    {
        /// <summary>
        /// Specifies that the text has been found.
        /// </summary>
        Found,
        /// <summary>
        /// Specifies that the text has not been found.
        /// </summary>
        NotFound       
    }
}
