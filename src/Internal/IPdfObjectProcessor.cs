/*
 * Turns one page fragment into page content elements, using the processing context for fonts and
 * images.
 */
using System.Collections.Generic;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal
{
    internal interface IPdfObjectProcessor<in T> where T : PageFragment
    {
        IList<IPdfPageContentElement> Process(T shape, IDocumentProcessingContext documentProcessingContext);
    }
}
