using System.Collections.Generic;
using DevExpress.Docs.Pdf.Internal;

namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Cache for page Text scanner
    /// </summary>
    public class PageTextScannerCache
    {
        /// <summary>
        /// Gets list of <see cref="WordData"/>.
        /// </summary>
        public IList<WordData> Words { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageTextScannerCache"/> class.
        /// </summary>
        public PageTextScannerCache(IList<WordData> words)
        {
            // The list is stored as given, not copied; the scanner's positions index into it.
            this.Words = words;
        }
    }
}
