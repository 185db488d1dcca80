namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// Enumeration that provides a document access mode.
    /// </summary>
    public enum DocumentAccessMode {
        /// <summary>
        /// Unencrypted mode (no restrictions).
        /// </summary>
        Unencrypted = 0,
        /// <summary>
        /// Owner mode (document can be accessed based on specified permissions flags).
        /// </summary>
        Owner = 1,
        /// <summary>
        /// User mode (document can be accessed based on specified permissions flags).
        /// </summary>
        User = 2
    }
}
