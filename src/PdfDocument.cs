/*
 * Wraps an engine document and keeps the public pages and form fields in step with it. Reading a
 * file first turns its form fields into public fields, and then turns each page's widget
 * annotations into widgets bound to those fields. The document listens to its field and widget
 * collections, and removes the engine field or annotation when a public one is removed. Writing
 * rebuilds the content of pages whose elements were loaded, hands the fields to a field processor,
 * and then saves or signs the engine pages. Text search keeps its position between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Docs.Pdf.DocumentFields;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Docs.Pdf.Localization;
using DevExpress.Docs.Pdf.Printing;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// A PDF document: its pages and form fields. Once disposed, it refuses every operation.
    /// </summary>
    public class PdfDocument : IDisposable, ICollectionChangeListener<FormField>, ICollectionChangeListener<BaseWidget> {
        /// <summary>
        /// The map is keyed by engine field type; a type missing from it makes the lookup in the
        /// reading constructor throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<PdfFormFieldType, BaseFieldLoader> fieldLoaders = new Dictionary<PdfFormFieldType, BaseFieldLoader> {
            [PdfFormFieldType.Text] = new TextBoxFieldLoader(),
            [PdfFormFieldType.CheckBox] = new CheckBoxFieldLoader(),
            [PdfFormFieldType.RadioGroup] = new RadioGroupFieldLoader(),
            [PdfFormFieldType.ListBox] = new ListBoxFieldLoader(),
            [PdfFormFieldType.ComboBox] = new ComboBoxFieldLoader(),
            [PdfFormFieldType.Signature] = new SignatureFieldLoader()
        };
        readonly DevExpress.Pdf.PdfDocument document;
        readonly PdfProcessingBackend backend = new PdfProcessingBackend();
        readonly IPdfExportFontProvider fontProvider = new PdfExportFontProvider();
        readonly PdfDocumentStateBase documentState = new PdfDocumentStateBase();
        readonly WidgetFactory widgetFactory = new WidgetFactory();
        /// <summary>
        /// These fields hold the search state: the scanner for the current page, that page's index,
        /// and the text and options the search was started with.
        /// </summary>
        PageTextScanner scanner;
        int scannedPageIndex;
        string searchText;
        TextSearchOptions searchOptions;
        bool disposed;

        public PdfDocument() : this(new DevExpress.Pdf.PdfDocument()) { }
        // Fields are loaded first, so each page's widgets find their fields.
        public PdfDocument(Stream stream) : this(PdfDocumentReader.Read(stream)) {
            // A file without a form has no fields to load.
            foreach(PdfInteractiveFormField baseField in document.DocumentCatalog.InteractiveForm?.Fields ?? new List<PdfInteractiveFormField>()) {
                FormField field = fieldLoaders[baseField.Type].CreateFromBaseField(baseField);
                if(field != null)
                    Fields.AddField(field, baseField);
            }
            foreach(PdfPage page in document.Pages) {
                // Each engine page gets a public page, and the document listens to its widgets, so
                // removing a widget also removes its annotation.
                WidgetCollection widgets = Pages.Add(page).Widgets;
                widgets.AddListener(this);
                foreach(PdfWidgetAnnotation annotation in page.Widgets) {
                    BaseWidget widget = widgetFactory.CreateWidget(annotation, this);
                    if(widget != null)
                        widgets.AddWidget(widget, annotation);
                }
            }
        }
        PdfDocument(DevExpress.Pdf.PdfDocument document) {
            this.document = document;
            Pages = new PageCollection(document, backend);
            // The document listens to its fields from the start, so removing a field also takes it
            // out of the engine document.
            Fields.AddListener(this);
        }

        public PageCollection Pages { get; }
        public FormFieldCollection Fields { get; } = new FormFieldCollection();

        public void Save(Stream stream, SaveOptions options = null) {
            // Null options means the defaults, which update the producer and the dates.
            Write(stream, SaveOptionsConverter.Convert(options ?? new SaveOptions()), null);
        }

        public void Sign(Stream stream, SignatureOptions options) {
            // Signing writes with default engine save options, so no SaveOptions apply.
            Write(stream, new PdfSaveOptions(), SignatureOptionsConverter.Convert(options));
        }

        public void Print(PrintOptions options) {
            CheckNotDisposed();
            // Unlike Write, printing does not rebuild page content from loaded fragments.
            PdfPrinter.Print(Pages.Models.Select(model => (PdfPage)model.InnerObject).ToList(), PrintOptionsConverter.Convert(options));
        }

        /// <summary>
        /// Each call returns the next match. Past the last page it returns NotFound and starts over.
        /// </summary>
        public TextSearchResult FindText(string text, TextSearchOptions options = null) {
            CheckNotDisposed();
            options ??= new TextSearchOptions();
            // MatchCase is compared first: on the first call searchOptions is null, that
            // comparison is already true, and WholeWordOnly is never read from null. A new options
            // object with the same flags continues the search.
            if(text != searchText || options.MatchCase != searchOptions?.MatchCase || options.WholeWordOnly != searchOptions.WholeWordOnly) {
                scanner = null;
                scannedPageIndex = 0;
                searchText = text;
                searchOptions = options;
            }
            for(; scannedPageIndex < Pages.Count; scannedPageIndex++) {
                // The scanner is kept across calls, so its page continues after the last match; it
                // is replaced only when its page has no more matches.
                scanner ??= new PageTextScanner(backend, fontProvider, Pages[scannedPageIndex], scannedPageIndex, text, options);
                TextSearchResult result = scanner.Next();
                if(result.ResultType == TextSearchResultType.Found)
                    return result;
                scanner = null;
            }
            // Example: with one match on each of two pages, successive calls give page 1, page 2,
            // NotFound, and then page 1 again.
            scannedPageIndex = 0;
            return TextSearchResult.NotFound();
        }

        public void Dispose() {
            // A second Dispose does nothing.
            if(disposed)
                return;
            disposed = true;
            document.Dispose();
        }

        // Pages whose elements were loaded get their content from their fragments; the others keep theirs as read.
        void Write(Stream stream, PdfSaveOptions saveOptions, PdfSignature signature) {
            CheckNotDisposed();
            var context = new DocumentProcessingContext(fontProvider, backend);
            var textProcessor = new TextFragmentProcessor();
            var imageProcessor = new ImageFragmentProcessor();
            var unknownProcessor = new UnknownFragmentProcessor();
            foreach(PageModel model in Pages.Models) {
                // Each write attaches the document to every page's widgets, including pages added
                // after the document was created.
                model.PublicObject.Widgets.AddListener(this);
                if(!model.PublicObject.ElementsLoaded)
                    continue;
                ((PdfPage)model.InnerObject).ContentElements = model.PublicObject.Elements.SelectMany(fragment => fragment switch {
                    TextFragment text => textProcessor.Process(text, context),
                    ImageFragment image => imageProcessor.Process(image, context),
                    UnknownFragment unknown => unknownProcessor.Process(unknown, context),
                    _ => new List<IPdfPageContentElement>()
                }).ToList();
            }
            // Fields are processed after the page content and before the write, so the file
            // carries their current state.
            new FormFieldProcessor(this, documentState).ProcessFields(Fields, document);
            PdfDocumentWriter.Write(stream, document, Pages.Models.Select(model => (PdfPage)model.InnerObject).ToList(), saveOptions, signature);
        }

        void CheckNotDisposed() {
            if(disposed)
                throw new InvalidOperationException(PdfLocalizer.GetString(PdfStringId.MsgUnavailableOperation));
        }

        void ICollectionChangeListener<FormField>.OnItemInserted(int index, FormField item) { }

        // The collection still maps the field here.
        void ICollectionChangeListener<FormField>.OnItemRemoved(int index, FormField item) {
            // A field with no mapped engine field leaves the engine document untouched.
            if(!Fields.TryGetBaseField(item, out PdfInteractiveFormField baseField))
                return;
            document.DocumentCatalog.InteractiveForm?.Fields.Remove(baseField);
            // Each of the field's widget annotations is also taken off its page.
            foreach(PdfWidgetAnnotation widget in baseField.Widgets)
                widget.Page.Widgets.Remove(widget);
        }

        void ICollectionChangeListener<BaseWidget>.OnItemInserted(int index, BaseWidget item) { }

        void ICollectionChangeListener<BaseWidget>.OnItemRemoved(int index, BaseWidget item) {
            // Every page is searched because the widget's page is not known here; each mapping
            // found is removed from both its page and its field.
            foreach(PageModel model in Pages.Models) {
                if(model.PublicObject.Widgets.TryGetBaseWidget(item, out PdfWidgetAnnotation widget)) {
                    widget.Page.Widgets.Remove(widget);
                    widget.InteractiveFormField.Widgets.Remove(widget);
                }
            }
        }
    }
}
