/*
 * Implements IPageElementLoader for one page by handing the stored page and processing backend to
 * PageElementLoader.LoadPageElements each time LoadElements is called.
 */
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using System.Collections.Generic;

namespace DevExpress.Docs.Pdf.Internal {
    public class PageElementLoaderImplementation : IPageElementLoader {
        private readonly PdfPage page;
        private readonly PdfProcessingBackend backend;

        public PageElementLoaderImplementation(PdfProcessingBackend backend, PdfPage page) {
            this.backend = backend;
            this.page = page;
        }

        public List<PageFragment> LoadElements() {
            return PageElementLoader.LoadPageElements(page, backend);
        }
    }
}
