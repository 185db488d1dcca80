namespace DevExpress.Docs.Pdf.Printing;

/// <summary>
/// Determines the available modes of scalability that can be applied to the size of PDF pages when they are printed.
/// </summary>
public enum PrintScaleMode
{
    /// <summary>
    /// Specifies that PDF pages should be scaled to fit the printable area.
    /// </summary>
    Fit,

    /// <summary>
    /// Specifies that PDF pages should be scaled to their actual size.
    /// </summary>
    ActualSize,

    /// <summary>
    /// Specifies that PDF pages should be scaled by the value specified by the <see cref="PrintOptions.Scale"/> property.
    /// </summary>
    CustomScale
}
