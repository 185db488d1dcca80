#pragma warning disable DX0117
using System.Collections.Generic;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Loads BMC and BDC operators (Begin Marked Content and Begin Marked Content with Properties) and creates a corresponding unknown fragment.
	/// Marked content elements are used for associating content with logical structures, accessibility information, or other metadata.
	/// </summary>
	internal class BeginMarkedContentElementLoader : IPageElementLoader<IPdfPageContentElement> {
		public IList<PageFragment> LoadElements(IPdfPageContentElement element, PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements) {
			return new List<PageFragment> { new UnknownFragment { Element = element } };
		}
	}
}
