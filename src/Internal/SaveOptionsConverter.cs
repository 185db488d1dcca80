using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Provides methods to convert <see cref="SaveOptions"/> to <see cref="PdfSaveOptions"/>
    /// </summary>
    public static class SaveOptionsConverter
    {
        /// <summary>
        /// Converts <see cref="SaveOptions"/> to <see cref="PdfSaveOptions"/>.
        /// </summary>
        /// <param name="source">
        /// A <see cref="SaveOptions"/> to be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PdfSaveOptions"/>.
        /// </returns>
        public static PdfSaveOptions Convert(SaveOptions source)
        {
            // Only the three disable flags are carried over; every other PdfSaveOptions member
            // keeps its default value.
            return new PdfSaveOptions
            {
                DisableMetadataUpdate = source.DisableMetadataUpdate,
                DisableModDateUpdate = source.DisableModDateUpdate,
                DisableCreationDateUpdate = source.DisableCreationDateUpdate,
            };
        }
    }
}
