using System.Collections.Generic;

#nullable enable
namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Data about text word.
    /// </summary>
    public class WordData
    {
        /// <summary>
        /// Gets or sets text of the part.
        /// </summary>
        public string? Text { get; set; }
        /// <summary>
        /// Gets or sets the segments of the word.
        /// </summary>
        public IList<WordSegmentData>? Segments { get; set; }

    }
}
