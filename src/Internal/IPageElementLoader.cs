using System.Collections.Generic;
using DevExpress.Pdf.Native.Redaction;


namespace DevExpress.Docs.Pdf.Internal; 

/// <summary>
/// Provides the interface to load the formatted elements of the page.
/// </summary>
public interface IPageElementLoader {
    /// <summary>
    /// Loads the formatted elements of the page.
    /// </summary>
    /// <returns>
    /// The list of the formatted page fragments.
    /// </returns>
    List<PageFragment> LoadElements();
}

/// <summary>
/// Loads fragments for one element and receives all of the page's elements for context.
/// </summary>
interface IPageElementLoader<in T> where T : IPdfPageContentElement {
    IList<PageFragment> LoadElements(T element, DevExpress.Pdf.Drawing.PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements);
}
