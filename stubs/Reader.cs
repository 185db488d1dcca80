// Stand-in for the outside PDF engine's reader: builds its document, in page space, from what PdfPig reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Geometry;
using UglyToad.PdfPig.Graphics;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Graphics.Operations.InlineImages;
using UglyToad.PdfPig.Graphics.Operations.SpecialGraphicsState;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Parser;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.PdfFonts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Util;
using UglyToad.PdfPig.XObjects;
using PigDocument = UglyToad.PdfPig.PdfDocument;
using ShadingOperation = UglyToad.PdfPig.Graphics.Operations.PaintShading;

namespace DevExpress.Pdf {
    public static class PdfDocumentReader {
        public static PdfDocument Read(Stream stream) {
            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            PigDocument source = PigDocument.Open(buffer.ToArray());
            var document = new PdfDocument { Source = source };
            document.DocumentCatalog.Source = source.Structure.TokenScanner;
            document.DocumentCatalog.SourceDictionary = source.Structure.Catalog.CatalogDictionary;
            try {
                foreach(var entry in source.Information.DocumentInformationDictionary.Data)
                    if(Text(entry.Value, source.Structure.TokenScanner) is string value)
                        document.Info[entry.Key] = value;
                source.AddPageFactory<PdfPage, PageFactory>();
                var pagesByAnnotation = new Dictionary<long, PdfPage>();
                var references = new List<IndirectReference>();
                CollectPages(source.Structure.Catalog.CatalogDictionary.Data["Pages"], source.Structure.TokenScanner, references);
                for(int number = 1; number <= source.NumberOfPages; number++) {
                    PdfPage page = source.GetPage<PdfPage>(number);
                    document.Pages.Add(page);
                    if(references.Count == source.NumberOfPages)
                        page.SourceReference = references[number - 1];
                    if(page.SourceDictionary.TryGet(NameToken.Annots, page.Source, out ArrayToken annotations))
                        foreach(IToken annotation in annotations.Data) {
                            if(annotation is IndirectReferenceToken reference)
                                pagesByAnnotation[reference.Data.ObjectNumber] = page;
                            if(DirectObjectFinder.TryGet(annotation, page.Source, out DictionaryToken _))
                                page.SourceAnnotations.Add(annotation);
                        }
                }
                new FormReader(source.Structure.TokenScanner, document, pagesByAnnotation).Read(source.Structure.Catalog.CatalogDictionary);
                // The widgets read are written with their fields; other annotations are kept as read.
                foreach(PdfPage page in document.Pages)
                    page.SourceAnnotations.RemoveAll(annotation => annotation is IndirectReferenceToken reference && page.Widgets.Any(widget => widget.ObjectNumber == reference.Data.ObjectNumber));
            } catch {
                source.Dispose();
                throw;
            }
            return document;
        }

        // The page tree's leaves, in order.
        static void CollectPages(IToken node, IPdfTokenScanner scanner, List<IndirectReference> pages) {
            if(DirectObjectFinder.Get<DictionaryToken>(node, scanner).TryGet(NameToken.Kids, scanner, out ArrayToken kids))
                foreach(IToken kid in kids.Data)
                    CollectPages(kid, scanner, pages);
            else if(node is IndirectReferenceToken reference)
                pages.Add(reference.Data);
        }

        // A literal or hex string, else null.
        internal static string Text(IToken token, IPdfTokenScanner scanner) {
            if(DirectObjectFinder.TryGet(token, scanner, out StringToken text))
                return text.Data;
            return DirectObjectFinder.TryGet(token, scanner, out HexToken hex) ? hex.Data : null;
        }

        internal static PdfRectangle ToRectangle(UglyToad.PdfPig.Core.PdfRectangle rectangle) => new PdfRectangle(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Top);

        internal static double[] Numbers(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner) {
            if(dictionary == null || !dictionary.TryGet(key, scanner, out ArrayToken array))
                return null;
            return array.Data.Select(token => DirectObjectFinder.Get<NumericToken>(token, scanner).Double).ToArray();
        }

        static PdfRectangle Box(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner) {
            double[] v = Numbers(dictionary, key, scanner);
            return v?.Length == 4 ? new PdfRectangle(v[0], v[1], v[2], v[3]) : null;
        }

        // Everything is read while PdfPig has the page's resources loaded.
        sealed class PageFactory : BasePageFactory<PdfPage> {
            public PageFactory(IPdfTokenScanner pdfScanner, IResourceStore resourceStore, ILookupFilterProvider filterProvider, IPageContentParser pageContentParser, ParsingOptions parsingOptions)
                : base(pdfScanner, resourceStore, filterProvider, pageContentParser, parsingOptions) { }

            protected override PdfPage ProcessPage(int pageNumber, DictionaryToken dictionary, NamedDestinations namedDestinations, MediaBox mediaBox, CropBox cropBox,
                UserSpaceUnit userSpaceUnit, PageRotationDegrees rotation, TransformationMatrix initialMatrix, IReadOnlyList<IGraphicsStateOperation> operations) {
                var page = new PdfPage(ToRectangle(mediaBox.Bounds)) {
                    CropBox = ToRectangle(cropBox.Bounds),
                    BleedBox = Box(dictionary, NameToken.BleedBox, PdfScanner),
                    TrimBox = Box(dictionary, NameToken.TrimBox, PdfScanner),
                    ArtBox = Box(dictionary, NameToken.ArtBox, PdfScanner),
                    Rotate = rotation.Value,
                    Source = PdfScanner,
                    SourceDictionary = dictionary
                };
                // Resources may be inherited from the page tree.
                for(DictionaryToken node = dictionary; node != null && page.SourceResources == null;) {
                    if(node.TryGet(NameToken.Resources, out IToken resources))
                        page.SourceResources = resources;
                    node = node.TryGet(NameToken.Parent, PdfScanner, out DictionaryToken parent) ? parent : null;
                }
                // An identity start matrix keeps PdfPig's crop-box shift and rotation out of page space.
                var processor = new ContentProcessor(pageNumber, ResourceStore, PdfScanner, PageContentParser, FilterProvider, cropBox, userSpaceUnit, rotation, ParsingOptions) {
                    PageResources = DirectObjectFinder.TryGet(page.SourceResources, PdfScanner, out DictionaryToken pageResources) ? pageResources : null
                };
                page.ContentElements = processor.Process(pageNumber, operations);
                page.KeepSourceContent = true;
                return page;
            }
        }

        sealed class ContentProcessor : BaseStreamProcessor<IList<IPdfPageContentElement>> {
            readonly List<IPdfPageContentElement> elements = new List<IPdfPageContentElement>();
            readonly StringBuilder painted = new StringBuilder();
            readonly Stack<PdfPageContentState> savedStates = new Stack<PdfPageContentState>();
            PdfPageContentState paintState = new PdfPageContentState();
            string clipping;
            readonly Dictionary<IFont, PdfFont> fonts = new Dictionary<IFont, PdfFont>();
            GraphicsState runState;
            PdfPageContentState runPaintState;
            PdfTransformationMatrix runMatrix;
            readonly List<byte> runCodes = new List<byte>();
            readonly List<double> runStarts = new List<double>();
            double runEnd;

            public ContentProcessor(int pageNumber, IResourceStore resourceStore, IPdfTokenScanner pdfScanner, IPageContentParser pageContentParser, ILookupFilterProvider filterProvider,
                CropBox cropBox, UserSpaceUnit userSpaceUnit, PageRotationDegrees rotation, ParsingOptions parsingOptions)
                : base(pageNumber, resourceStore, pdfScanner, pageContentParser, filterProvider, cropBox, userSpaceUnit, rotation, TransformationMatrix.Identity, parsingOptions) { }

            public DictionaryToken PageResources { get; init; }

            public override IList<IPdfPageContentElement> Process(int pageNumberCurrent, IReadOnlyList<IGraphicsStateOperation> operations) {
                CloneAllStates();
                ProcessOperations(operations);
                FlushRun();
                return elements;
            }

            // Markers are kept as written; path operators wait for the one that paints them. A clip or an ExtGState setting
            // stays in force until its graphics state is restored, and goes with each element painted meanwhile.
            protected override void ProcessOperations(IReadOnlyList<IGraphicsStateOperation> operations) {
                foreach(IGraphicsStateOperation operation in operations) {
                    string op = operation.Operator;
                    if(op is "BX" or "EX" or "BMC" or "BDC" or "EMC") {
                        FlushRun();
                        elements.Add(new PdfPageContentMarkerElement(op, Written(operation)));
                    } else if(op is "m" or "l" or "c" or "v" or "y" or "h" or "re" or "BI" or "ID")
                        painted.Append(Written(operation)).Append('\n');
                    else if(op is "W" or "W*")
                        clipping = op;
                    else if(operation is SetGraphicsStateParametersFromDictionary setting) {
                        // Setting the last setting again changes nothing.
                        var (content, matrix) = (Written(operation), Matrix(CurrentTransformationMatrix));
                        if(paintState.Operations.Count == 0 || paintState.Operations[^1].Content != content || Matrix(paintState.Operations[^1].Matrix) != Matrix(matrix))
                            paintState = paintState.With(content, matrix, Resource("ExtGState", setting.Name, () => ResourceStore.GetExtendedGraphicsStateDictionary(setting.Name)));
                    }
                    else if(op is "n" or "S" or "s" or "f" or "F" or "f*" or "B" or "B*" or "b" or "b*" or "sh" or "EI") {
                        if(clipping != null)
                            paintState = paintState.With(painted + clipping + " n", Matrix(CurrentTransformationMatrix));
                        if(op != "n") {
                            FlushRun();
                            // An inline image's operator does not write its data.
                            painted.Append(operation is EndInlineImage image ? Encoding.Latin1.GetString(image.ImageData.Span) + "\nEI" : Written(operation));
                            elements.Add(Painted(painted.ToString(), operation as ShadingOperation));
                        }
                        painted.Clear();
                        clipping = null;
                    }
                    operation.Run(this);
                }
            }

            public override void PushState() {
                base.PushState();
                savedStates.Push(paintState);
            }

            public override void PopState() {
                base.PopState();
                if(savedStates.Count > 0)
                    paintState = savedStates.Pop();
            }

            static PdfTransformationMatrix Matrix(TransformationMatrix m) => new PdfTransformationMatrix(m.A, m.B, m.C, m.D, m.E, m.F);

            static (double, double, double, double, double, double) Matrix(PdfTransformationMatrix m) => (m.A, m.B, m.C, m.D, m.E, m.F);

            static string Written(IGraphicsStateOperation operation) {
                using var written = new MemoryStream();
                operation.Write(written);
                return Encoding.Latin1.GetString(written.ToArray()).Trim();
            }

            // A named resource from the page's resources, else as PdfPig read it (a form's own).
            (string, string, IPdfTokenScanner, IToken) Resource(string kind, NameToken name, Func<IToken> read) =>
                (kind, name.Data, PdfScanner, PageResources != null && PageResources.TryGet(NameToken.Create(kind), PdfScanner, out DictionaryToken named) && named.TryGet(name, out IToken resource) ? resource : read());

            // A pattern colour is set in the content. A pattern or shading goes with its resource.
            PdfPageContentPathElement Painted(string content, ShadingOperation shading) {
                CurrentGraphicsState state = GetCurrentState();
                var resources = new List<(string, string, IPdfTokenScanner, IToken)>();
                string Use(string kind, NameToken name, Func<IToken> read) {
                    resources.Add(Resource(kind, name, read));
                    return "/" + name.Data;
                }
                string Pattern(IColor color, string space, string op) => color is PatternColor pattern && ResourceStore.GetPatterns().FirstOrDefault(pair => pair.Value == pattern).Key is NameToken name
                    ? $"/Pattern {space} {Use("Pattern", name, () => pattern.PatternDictionary)} {op}\n" : string.Empty;
                if(shading != null)
                    Use("Shading", shading.Name, () => ResourceStore.GetShading(shading.Name).ShadingDictionary);
                content = Pattern(state.CurrentNonStrokingColor, "cs", "scn") + Pattern(state.CurrentStrokingColor, "CS", "SCN") + content;
                return new PdfPageContentPathElement(content, Matrix(state.CurrentTransformationMatrix), new GraphicsState {
                    NonStrokingColor = ToColor(state.CurrentNonStrokingColor),
                    StrokingColor = ToColor(state.CurrentStrokingColor),
                    LineWidth = state.LineWidth,
                    LineCap = (int)state.CapStyle,
                    LineJoin = (int)state.JoinStyle,
                    MiterLimit = state.MiterLimit,
                    DashArray = state.LineDashPattern.Array?.ToArray(),
                    DashPhase = state.LineDashPattern.Phase
                }) { State = paintState, Resources = resources };
            }

            // A letter joins the run while its state and direction stay and it starts on the run's baseline near where the
            // last one ended, so kerning keeps a line one run; positions become the run's glyph offsets.
            public override void RenderGlyph(IFont font, CurrentGraphicsState currentState, double fontSize, double pointSize, int code, string unicode, long currentOffset,
                in TransformationMatrix renderingMatrix, in TransformationMatrix textMatrix, in TransformationMatrix transformationMatrix, CharacterBoundingBox characterBoundingBox) {
                TransformationMatrix m = textMatrix.Multiply(transformationMatrix);
                // The size takes the text space's vertical scale; the matrix keeps origin and direction.
                double scale = Math.Sqrt(m.C * m.C + m.D * m.D);
                if(scale == 0)
                    return;
                CurrentFontState fontState = currentState.FontState;
                if(!fonts.TryGetValue(font, out PdfFont pdfFont)) {
                    string name = font.Name?.Data ?? "Helvetica";
                    // A subset font's name starts with six letters and a plus sign.
                    if(name.Length > 7 && name[6] == '+')
                        name = name.Substring(7);
                    string type = font.GetType().Name;
                    fonts[font] = pdfFont = type == "Type0Font" ? new PdfType0Font(name) : type.Contains("TrueType") ? new PdfTrueTypeFont(name) : new PdfType1Font(name);
                    // The writer copies the font object from this file.
                    if(font.Details?.FontDictionaryReference is IndirectReference reference)
                        pdfFont.Source = (PdfScanner, new IndirectReferenceToken(reference));
                }
                double width = characterBoundingBox.Width;
                pdfFont.AddGlyph(code, unicode, width * 1000);
                var state = new GraphicsState {
                    Font = pdfFont,
                    FontSize = Math.Round(fontSize * scale, 4),
                    NonStrokingColor = ToColor(currentState.CurrentNonStrokingColor),
                    StrokingColor = ToColor(currentState.CurrentStrokingColor),
                    TextRenderingMode = (PdfTextRenderingMode)(int)fontState.TextRenderingMode,
                    CharacterSpacing = NonDefault(fontState.CharacterSpacing * scale, 0),
                    WordSpacing = NonDefault(fontState.WordSpacing * scale, 0),
                    HorizontalScaling = NonDefault(fontState.HorizontalScaling, 100),
                    TextRise = NonDefault(fontState.Rise * scale, 0),
                    TextLeading = NonDefault(fontState.Leading * scale, 0),
                    LineWidth = NonDefault(currentState.LineWidth, 1)
                };
                var matrix = new PdfTransformationMatrix(m.A / scale, m.B / scale, m.C / scale, m.D / scale, m.E, m.F);
                // The glyph's origin in the run's units.
                double x = 0;
                if(runState != null) {
                    PdfPoint local = runMatrix.Invert().Transform(m.E, m.F);
                    double size = state.FontSize.Value;
                    x = local.X;
                    if(!Continues(state, matrix) || Math.Abs(local.Y) > 0.01 * size || x - runEnd < -0.3 * size || x - runEnd > 0.15 * size) {
                        FlushRun();
                        x = 0;
                    }
                }
                if(runState == null) {
                    runState = state;
                    runMatrix = matrix;
                    runPaintState = paintState;
                }
                for(int i = pdfFont.CodeLength - 1; i >= 0; i--)
                    runCodes.Add((byte)(code >> 8 * i));
                runStarts.Add(x);
                runEnd = x + (width * fontSize + fontState.CharacterSpacing + (code == 32 && pdfFont.CodeLength == 1 ? fontState.WordSpacing : 0)) * fontState.HorizontalScaling / 100 * scale;
            }

            bool Continues(GraphicsState state, PdfTransformationMatrix matrix) {
                GraphicsState run = runState;
                return runPaintState == paintState && (run.Font, run.FontSize, run.TextRenderingMode, run.CharacterSpacing, run.WordSpacing, run.HorizontalScaling, run.TextRise, run.LineWidth)
                    == (state.Font, state.FontSize, state.TextRenderingMode, state.CharacterSpacing, state.WordSpacing, state.HorizontalScaling, state.TextRise, state.LineWidth)
                    && run.NonStrokingColor.Components.SequenceEqual(state.NonStrokingColor.Components) && run.StrokingColor.Components.SequenceEqual(state.StrokingColor.Components)
                    && Math.Abs(runMatrix.A - matrix.A) < 1e-6 && Math.Abs(runMatrix.B - matrix.B) < 1e-6 && Math.Abs(runMatrix.C - matrix.C) < 1e-6 && Math.Abs(runMatrix.D - matrix.D) < 1e-6;
            }

            // A glyph's offset reaches the next one's start; a two-byte code's stands on its first byte.
            void FlushRun() {
                if(runState != null && runCodes.Count > 0) {
                    var offsets = new double[runCodes.Count];
                    for(int i = 0; i < runStarts.Count; i++)
                        offsets[i * runState.Font.CodeLength] = (i + 1 < runStarts.Count ? runStarts[i + 1] : runEnd) - runStarts[i];
                    elements.Add(new PdfPageContentTextElement(PdfPageContentGlyphRun.Create(runState, runMatrix, runCodes.ToArray(), offsets)) { State = runPaintState });
                }
                runState = null;
                runCodes.Clear();
                runStarts.Clear();
            }

            static double? NonDefault(double value, double defaultValue) => Math.Abs(value - defaultValue) < 1e-9 ? null : Math.Round(value, 4);

            // A pattern has no colour of its own.
            static PdfColor ToColor(IColor color) {
                if(color is PatternColor)
                    return new PdfColor();
                var (r, g, b) = color?.ToRGBValues() ?? (0, 0, 0);
                return new PdfColor(r, g, b);
            }

            // Images in a device colour space, or an ICC-based one read as such, are kept.
            protected override void RenderXObjectImage(XObjectContentRecord xObjectContentRecord) {
                FlushRun();
                XObjectImage image = XObjectFactory.ReadImage(xObjectContentRecord, PdfScanner, FilterProvider, ResourceStore);
                if(ToPdfImage(image) is PdfImage pdfImage)
                    elements.Add(new PdfPageContentImageElement(pdfImage, Matrix(xObjectContentRecord.AppliedTransformation)) { State = paintState });
            }

            // A JPEG's picture is its own bytes; PdfPig makes others PNGs.
            PdfImage ToPdfImage(XObjectImage image) {
                ColorSpaceDetails details = image.ColorSpaceDetails;
                int components = details?.Type is ColorSpace.DeviceGray or ColorSpace.DeviceRGB or ColorSpace.DeviceCMYK or ColorSpace.ICCBased ? details.NumberOfColorComponents : 0;
                string colorSpace = components switch { 1 => "DeviceGray", 3 => "DeviceRGB", 4 => "DeviceCMYK", _ => null };
                if(colorSpace == null || image.IsImageMask)
                    return null;
                DictionaryToken dictionary = image.ImageDictionary;
                string filter = dictionary.TryGet(NameToken.Filter, PdfScanner, out NameToken name) ? name.Data
                    : dictionary.TryGet(NameToken.Filter, PdfScanner, out ArrayToken names) && names.Length == 1 ? DirectObjectFinder.Get<NameToken>(names[0], PdfScanner).Data : null;
                byte[] data = image.RawBytes.ToArray();
                string parameters = null;
                if(filter == null && dictionary.ContainsKey(NameToken.Filter)) {
                    // A filter chain is written back decoded.
                    if(!image.TryGetBytesAsMemory(out Memory<byte> decoded))
                        return null;
                    data = decoded.ToArray();
                } else if(dictionary.TryGet(NameToken.DecodeParms, PdfScanner, out DictionaryToken decodeParameters))
                    parameters = "<<" + string.Concat(decodeParameters.Data.Select(p => " /" + p.Key + " " + ((NumericToken)p.Value).Data.ToString(CultureInfo.InvariantCulture))) + " >>";
                var pdfImage = new PdfImage(image.WidthInSamples, image.HeightInSamples, image.BitsPerComponent, colorSpace, filter, parameters, data) {
                    SoftMask = image.MaskImage is XObjectImage mask ? ToPdfImage(mask) : null
                };
                if(filter == "DCTDecode")
                    pdfImage.Image = DXImage.FromStream(new MemoryStream(data));
                else if(image.TryGetPng(out byte[] png))
                    pdfImage.Image = DXImage.FromStream(new MemoryStream(png));
                return pdfImage;
            }

            // Paths, shadings and inline images are kept from their operators.
            protected override void RenderInlineImage(InlineImage inlineImage) { }
            public override void BeginSubpath() { }
            public override UglyToad.PdfPig.Core.PdfPoint? CloseSubpath() => null;
            public override void StrokePath(bool close) { }
            public override void FillPath(FillingRule fillingRule, bool close) { }
            public override void FillStrokePath(FillingRule fillingRule, bool close) { }
            public override void MoveTo(double x, double y) { }
            public override void BezierCurveTo(double x2, double y2, double x3, double y3) { }
            public override void BezierCurveTo(double x1, double y1, double x2, double y2, double x3, double y3) { }
            public override void LineTo(double x, double y) { }
            public override void Rectangle(double x, double y, double width, double height) { }
            public override void EndPath() { }
            public override void ClosePath() { }
            public override void ModifyClippingIntersect(FillingRule clippingRule) { }
            protected override void ClipToRectangle(UglyToad.PdfPig.Core.PdfRectangle rectangle, FillingRule clippingRule) { }
            public override void BeginMarkedContent(NameToken name, NameToken propertyDictionaryName, DictionaryToken properties) { }
            public override void EndMarkedContent() { }
            public override void PaintShading(NameToken shadingName) { }
        }
    }
}
