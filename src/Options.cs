using System.Security.Cryptography.X509Certificates;

namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// By default saving updates the producer, the modification date and a missing creation date.
    /// </summary>
    public class SaveOptions {
        public bool DisableMetadataUpdate { get; set; }
        public bool DisableModDateUpdate { get; set; }
        public bool DisableCreationDateUpdate { get; set; }
    }
    /// <summary>
    /// The certificate signs; reason, location and contact info are optional.
    /// </summary>
    public class SignatureOptions {
        public X509Certificate2 Certificate { get; set; }
        public string Reason { get; set; }
        public string Location { get; set; }
        public string ContactInfo { get; set; }
    }
}
