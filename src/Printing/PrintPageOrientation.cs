namespace DevExpress.Docs.Pdf.Printing;

/// <summary>
/// Determines the available modes of orientation that can be applied to the size of PDF pages when they are printed.
/// </summary>
public enum PrintPageOrientation
{
    /// <summary>
    /// Specifies that PDF pages should be printed in the appropriate (portrait or landscape) orientation.
    /// </summary>
    Auto,

    /// <summary>
    /// Specifies that all PDF pages should be printed in portrait orientation.
    /// </summary>
    Portrait,

    /// <summary>
    /// Specifies that all PDF pages should be printed in landscape orientation.
    /// </summary>
    Landscape
}
