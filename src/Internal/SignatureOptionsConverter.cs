using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Provides methods to convert <see cref="SignatureOptions"/> to <see cref="PdfSignature"/>
    /// </summary>
    public static class SignatureOptionsConverter
    {
        /// <summary>
        /// Converts <see cref="SignatureOptions"/> to <see cref="PdfSignature"/>.
        /// </summary>
        /// <param name="source">
        /// A <see cref="SignatureOptions"/> to be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PdfSignature"/>.
        /// </returns>
        public static PdfSignature Convert(SignatureOptions source)
        {
            // The certificate is passed to the constructor; reason, location and contact info are
            // optional and are copied as given, null included.
            PdfSignature settings = new PdfSignature(source.Certificate);
            settings.Reason = source.Reason;
            settings.Location = source.Location;
            settings.ContactInfo = source.ContactInfo;

            return settings;
        }
    }
}
