/*
 * Formats one text fragment into a read-only list of line segments.
 */
using System.Collections.Generic;
using DevExpress.Pdf.Drawing;

namespace DevExpress.Docs.Pdf.Internal
{
    interface ITextFragmentFormatter {
        IReadOnlyList<TextLineSegment> Format(TextFragment textFragment);
    }
}
