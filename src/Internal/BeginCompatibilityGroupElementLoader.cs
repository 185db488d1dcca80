#pragma warning disable DX0117
using System.Collections.Generic;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Loads BX operator (Begin Compatibility Group) and creates a corresponding unknown fragment.
	/// Compatibility groups mark content that supports fallback in older PDF viewers.
	/// </summary>
	internal class BeginCompatibilityGroupElementLoader : IPageElementLoader<IPdfPageContentElement> {
		public IList<PageFragment> LoadElements(IPdfPageContentElement element, PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements) {
			return new List<PageFragment> { new UnknownFragment { Element = element } };
		}
	}
}
