// Stand-in for the outside PDF engine's writer: our own small PDF writer for its document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DevExpress.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Util;

namespace DevExpress.Pdf {
    // Pages copied as read keep their content streams; the others are written from their content elements.
    public sealed class PdfDocumentWriter {
        const int SignatureSize = 8192;
        readonly MemoryStream output = new MemoryStream();
        readonly Dictionary<int, long> offsets = new Dictionary<int, long>();
        readonly Dictionary<(IPdfTokenScanner, IndirectReference), int> copies = new Dictionary<(IPdfTokenScanner, IndirectReference), int>();
        readonly Dictionary<string, int> fonts = new Dictionary<string, int>();
        readonly Dictionary<PdfXObject, int> images = new Dictionary<PdfXObject, int>();
        readonly Dictionary<string, int> fieldFonts = new Dictionary<string, int>();
        int objectCount;

        PdfDocumentWriter() { }

        public static void Write(Stream stream, PdfDocument document, IList<PdfPage> pages, PdfSaveOptions options, PdfSignature signature) {
            if(signature != null && pages.Count == 0)
                throw new InvalidOperationException("A document without pages cannot be signed.");
            new PdfDocumentWriter().WriteDocument(stream, document, pages, options, signature);
        }

        int Allocate() => ++objectCount;

        void Raw(string text) => output.Write(Encoding.Latin1.GetBytes(text));

        void Object(int number, string body) {
            offsets[number] = output.Position;
            Raw($"{number} 0 obj\n{body}\nendobj\n");
        }

        void Stream(int number, string dictionary, byte[] data) {
            offsets[number] = output.Position;
            Raw($"{number} 0 obj\n<<{dictionary} /Length {data.Length} >>\nstream\n");
            output.Write(data);
            Raw("\nendstream\nendobj\n");
        }

        void WriteDocument(Stream stream, PdfDocument document, IList<PdfPage> pages, PdfSaveOptions options, PdfSignature signature) {
            Raw("%PDF-1.7\n%\u00e2\u00e3\u00cf\u00d3\n");
            int catalog = Allocate(), pageTree = Allocate();
            var pageNumbers = pages.ToDictionary(page => page, page => Allocate());
            var widgetNumbers = new Dictionary<PdfWidgetAnnotation, int>();
            foreach(PdfWidgetAnnotation widget in pages.SelectMany(page => page.Widgets))
                widgetNumbers[widget] = Allocate();
            List<PdfInteractiveFormField> fields = document.DocumentCatalog.InteractiveForm?.Fields ?? new List<PdfInteractiveFormField>();
            var keptFields = document.DocumentCatalog.InteractiveForm?.SourceFields ?? new List<(PdfInteractiveFormField, IPdfTokenScanner, IToken)>();
            var fieldNumbers = new Dictionary<PdfInteractiveFormField, int>();
            foreach(PdfInteractiveFormField field in fields.Concat(keptFields.Select(kept => kept.Parent)))
                for(PdfInteractiveFormField node = field; node != null && !fieldNumbers.ContainsKey(node); node = node.Parent)
                    fieldNumbers[node] = Allocate();
            int signatureField = signature != null ? Allocate() : 0;

            foreach(PdfPage page in pages.Where(page => page.SourceReference != null))
                copies.TryAdd((page.Source, page.SourceReference.Value), pageNumbers[page]);
            // A field kept as read names its parents as written.
            foreach(var (parent, source, _) in keptFields)
                for(PdfInteractiveFormField node = parent; node?.SourceReference != null; node = node.Parent)
                    copies.TryAdd((source, node.SourceReference.Value), fieldNumbers[node]);

            foreach(PdfPage page in pages) {
                string annotations = string.Join(" ", page.Widgets.Select(widget => $"{widgetNumbers[widget]} 0 R").Concat(page.SourceAnnotations.Select(annotation => Copy(page.Source, annotation))));
                if(page == pages[0] && signature != null)
                    annotations += $" {signatureField} 0 R";
                Object(pageNumbers[page], $"<< /Type /Page /Parent {pageTree} 0 R /MediaBox {Box(page.MediaBox)} /CropBox {Box(page.CropBox)} /BleedBox {Box(page.BleedBox)} /TrimBox {Box(page.TrimBox)} /ArtBox {Box(page.ArtBox)}"
                    + (page.Rotate != 0 ? $" /Rotate {page.Rotate}" : string.Empty) + WritePageContent(page) + (annotations.Length > 0 ? $" /Annots [{annotations.Trim()}]" : string.Empty)
                    + Others(page.Source, page.SourceDictionary, "Type", "Parent", "MediaBox", "CropBox", "BleedBox", "TrimBox", "ArtBox", "Rotate", "Resources", "Contents", "Annots") + " >>");
            }
            foreach(var pair in fieldNumbers)
                WriteField(pair.Key, pair.Value, fieldNumbers, widgetNumbers, pageNumbers, keptFields);
            foreach(var pair in widgetNumbers.Where(pair => !fieldNumbers.ContainsKey(pair.Key.InteractiveFormField)))
                Object(pair.Value, "<<" + WidgetEntries(pair.Key, pageNumbers[pair.Key.Page]) + " >>");
            var topFields = fieldNumbers.Keys.Where(field => field.Parent == null).Select(field => $"{fieldNumbers[field]} 0 R")
                .Concat(keptFields.Where(kept => kept.Parent == null).Select(kept => Copy(kept.Source, kept.Field))).ToList();
            (long byteRange, long contents) signaturePlace = default;
            if(signature != null) {
                string name = "Signature1";
                for(int i = 2; fieldNumbers.Keys.Any(field => field.Name == name); i++)
                    name = "Signature" + i;
                int value = Allocate();
                Object(signatureField, $"<< /Type /Annot /Subtype /Widget /FT /Sig /T {String(name)} /V {value} 0 R /Rect [0 0 0 0] /F 132 /P {pageNumbers[pages[0]]} 0 R >>");
                signaturePlace = WriteSignatureValue(value, signature);
                topFields.Add($"{signatureField} 0 R");
            }
            string form = string.Empty;
            if(topFields.Count > 0) {
                int acroForm = Allocate();
                string fieldResources = string.Concat(fieldFonts.Select(pair => $" /{pair.Key} {pair.Value} 0 R"));
                Object(acroForm, $"<< /Fields [{string.Join(" ", topFields)}] /NeedAppearances true /DA (/Helv 0 Tf 0 g) /DR << /Font <<{fieldResources} /Helv {Font("Helvetica")} 0 R >> >>"
                    + (signature != null ? " /SigFlags 3" : string.Empty) + " >>");
                form = $" /AcroForm {acroForm} 0 R";
            }
            Object(pageTree, $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select(page => $"{pageNumbers[page]} 0 R"))}] /Count {pages.Count} >>");
            Object(catalog, $"<< /Type /Catalog /Pages {pageTree} 0 R{form}" + Others(document.DocumentCatalog.Source, document.DocumentCatalog.SourceDictionary, "Type", "Pages", "AcroForm") + " >>");
            int info = WriteInfo(document, options);

            long xref = output.Position;
            var table = new StringBuilder($"xref\n0 {objectCount + 1}\n0000000000 65535 f \n");
            for(int number = 1; number <= objectCount; number++)
                table.Append(offsets.TryGetValue(number, out long offset) ? $"{offset:D10} 00000 n \n" : "0000000000 65535 f \n");
            Raw(table.ToString());
            Raw($"trailer\n<< /Size {objectCount + 1} /Root {catalog} 0 R /Info {info} 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            byte[] bytes = output.ToArray();
            if(signature != null)
                Sign(bytes, signaturePlace.byteRange, signaturePlace.contents, signature.Certificate);
            stream.Write(bytes);
        }

        // A value the document has stays when its update is off.
        int WriteInfo(PdfDocument document, PdfSaveOptions options) {
            string now = Date(DateTimeOffset.Now);
            if(!options.DisableMetadataUpdate)
                document.Info["Producer"] = "Docs.Pdf";
            if(!options.DisableModDateUpdate)
                document.Info["ModDate"] = now;
            if(!options.DisableCreationDateUpdate && !document.Info.ContainsKey("CreationDate"))
                document.Info["CreationDate"] = now;
            int info = Allocate();
            Object(info, "<<" + string.Concat(document.Info.Select(pair => $" {Name(pair.Key)} {String(pair.Value)}")) + " >>");
            return info;
        }

        static string Date(DateTimeOffset date) => date.ToString("'D:'yyyyMMddHHmmss", CultureInfo.InvariantCulture) + (date.Offset < TimeSpan.Zero ? "-" : "+") + date.Offset.ToString("hh\\'mm\\'", CultureInfo.InvariantCulture);

        // The page's resources and contents entries.
        string WritePageContent(PdfPage page) {
            if(page.KeepSourceContent && page.Source != null) {
                string resources = page.SourceResources != null ? Copy(page.Source, page.SourceResources) : "<< >>";
                return $" /Resources {resources}" + (page.SourceDictionary.TryGet(NameToken.Contents, out IToken source) ? $" /Contents {Copy(page.Source, source)}" : string.Empty);
            }
            var resourceEntries = new Dictionary<string, Dictionary<string, string>> { ["Font"] = new(), ["XObject"] = new(), ["Shading"] = new(), ["Pattern"] = new(), ["ExtGState"] = new() };
            // Marked-content sections may name property lists.
            string properties = DirectObjectFinder.TryGet(page.SourceResources, page.Source, out DictionaryToken sourceResources)
                && sourceResources.TryGet(NameToken.Properties, out IToken propertyLists) ? $" /Properties {Copy(page.Source, propertyLists)}" : string.Empty;
            var content = new StringBuilder();
            foreach(IPdfPageContentElement element in page.ContentElements) {
                if(element is PdfPageContentMarkerElement marker) {
                    content.Append(marker.Content).Append('\n');
                    continue;
                }
                // Each clip and ExtGState setting, then the element, in its own transformation.
                var current = new PdfTransformationMatrix();
                content.Append("q\n");
                PdfPageContentState paintState = (element as PdfPageContentPaintedElement)?.State ?? new PdfPageContentState();
                foreach(var (operation, matrix) in paintState.Operations) {
                    content.Append($"{Matrix(Relative(matrix, current))} cm {operation}\n");
                    current = matrix;
                }
                foreach(var (kind, resourceName, source, resource) in paintState.Resources.Concat((element as PdfPageContentPathElement)?.Resources ?? []))
                    resourceEntries[kind][resourceName] = Copy(source, resource);
                switch(element) {
                    case PdfPageContentTextElement text:
                        if(paintState.Operations.Count > 0)
                            content.Append($"{Matrix(current.Invert())} cm\n");
                        WriteRun(content, text.GlyphRun, resourceEntries["Font"]);
                        break;
                    case PdfPageContentImageElement image when image.Image is PdfImage pdfImage:
                        string name = "SIm" + (resourceEntries["XObject"].Count + 1);
                        resourceEntries["XObject"][name] = $"{Image(pdfImage)} 0 R";
                        content.Append($"{Matrix(Relative(image.Matrix, current))} cm /{name} Do\n");
                        break;
                    case PdfPageContentPathElement path:
                        content.Append($"{Matrix(Relative(path.Matrix, current))} cm\n");
                        State(content, path.GraphicsState);
                        content.Append(path.Content).Append('\n');
                        break;
                }
                content.Append("Q\n");
            }
            int contents = Allocate();
            Stream(contents, string.Empty, Encoding.Latin1.GetBytes(content.ToString()));
            string resourceText = string.Concat(resourceEntries.Where(pair => pair.Value.Count > 0)
                .Select(pair => $" {Name(pair.Key)} <<" + string.Concat(pair.Value.Select(entry => $" {Name(entry.Key)} {entry.Value}")) + " >>"));
            return $" /Resources <<{resourceText}{properties} >> /Contents {contents} 0 R";
        }

        // A read font is copied once and its codes written as read; other runs are re-encoded to a standard 14 font in
        // WinAnsi. TJ adjustments keep the run's advances.
        void WriteRun(StringBuilder content, PdfPageContentGlyphRun run, Dictionary<string, string> fontResources) {
            GraphicsState state = run.GraphicsState;
            PdfFont font = state.Font, written = font.Source != null ? font : PdfFont.GetStandard14Font(font.Standard14Name);
            string reference = font.Source is var (scanner, fontObject) ? Copy(scanner, fontObject) : $"{Font(font.Standard14Name)} 0 R";
            string resource = fontResources.FirstOrDefault(pair => pair.Value == reference).Key;
            if(resource == null)
                fontResources[resource = "SF" + (fontResources.Count + 1)] = reference;
            double size = state.FontSize ?? 1, scale = (state.HorizontalScaling ?? 100) / 100;
            State(content, state);
            content.Append($"BT\n/{resource} {Number(size)} Tf\n");
            Operator(content, state.CharacterSpacing, "Tc");
            Operator(content, state.WordSpacing, "Tw");
            Operator(content, state.HorizontalScaling, "Tz");
            Operator(content, state.TextRise, "Ts");
            Operator(content, state.TextLeading, "TL");
            if(state.TextRenderingMode != PdfTextRenderingMode.Fill)
                content.Append($"{(int)state.TextRenderingMode} Tr\n");
            content.Append($"{Matrix(run.Matrix)} Tm\n[<");
            double pending = 0;
            foreach(PdfPageContentGlyph glyph in run.Glyphs) {
                string unicode = font.GetCharacterUnicode(glyph.CharCode);
                int code = glyph.CharCode;
                double shift = glyph.Delta.X * 1000 / (size * scale);
                if(written == font || unicode.Length > 0 && written.TryGetCode(char.ConvertToUtf32(unicode, 0), out code)) {
                    if(Math.Abs(pending) > 0.01)
                        content.Append($"> {Number(pending)} <");
                    content.Append(code.ToString(written.CodeLength == 2 ? "X4" : "X2"));
                    pending = PdfPageContentGlyphRun.Advance(state, written, code) * 1000 / (size * scale) - shift;
                } else
                    pending -= shift;
            }
            content.Append(">] TJ\nET\n");
        }

        static void Operator(StringBuilder content, double? value, string op) {
            if(value != null)
                content.Append($"{Number(value.Value)} {op}\n");
        }

        // What the state leaves unset stays as it is.
        static void State(StringBuilder content, GraphicsState state) {
            content.Append(Color(state.NonStrokingColor, "g", "rg", "k")).Append(Color(state.StrokingColor, "G", "RG", "K"));
            Operator(content, state.LineWidth, "w");
            Operator(content, state.LineCap, "J");
            Operator(content, state.LineJoin, "j");
            Operator(content, state.MiterLimit, "M");
            if(state.DashArray?.Length > 0)
                content.Append($"[{string.Join(" ", state.DashArray.Select(Number))}] {Number(state.DashPhase)} d\n");
        }

        static string Color(PdfColor color, string gray, string rgb, string cmyk) {
            double[] c = color?.Components ?? Array.Empty<double>();
            string op = c.Length switch { 1 => gray, 3 => rgb, 4 => cmyk, _ => null };
            return op == null ? string.Empty : string.Join(" ", c.Select(Number)) + $" {op}\n";
        }

        int Font(string standardName) {
            if(!fonts.TryGetValue(standardName, out int number)) {
                fonts[standardName] = number = Allocate();
                string encoding = standardName is "Symbol" or "ZapfDingbats" ? string.Empty : " /Encoding /WinAnsiEncoding";
                Object(number, $"<< /Type /Font /Subtype /Type1 /BaseFont /{standardName}{encoding} >>");
            }
            return number;
        }

        int Image(PdfImage image) {
            if(!images.TryGetValue(image, out int number)) {
                string mask = image.SoftMask != null ? $" /SMask {Image(image.SoftMask)} 0 R" : string.Empty;
                images[image] = number = Allocate();
                Stream(number, $" /Type /XObject /Subtype /Image /Width {image.Width} /Height {image.Height} /BitsPerComponent {image.BitsPerComponent} /ColorSpace /{image.ColorSpace}"
                    + (image.Filter != null ? $" /Filter /{image.Filter}" : string.Empty) + (image.DecodeParameters != null ? $" /DecodeParms {image.DecodeParameters}" : string.Empty) + mask, image.Data);
            }
            return number;
        }

        string WidgetEntries(PdfWidgetAnnotation widget, int page) {
            var text = new StringBuilder($" /Type /Annot /Subtype /Widget /Rect {Box(widget.Rect)} /F {(int)widget.Flags} /P {page} 0 R");
            PdfWidgetAppearanceCharacteristics characteristics = widget.AppearanceCharacteristics;
            string caption = FormReader.Captions.FirstOrDefault(pair => pair.Value == widget.ButtonStyle).Key;
            text.Append(" /MK <<");
            if(characteristics != null)
                text.Append($" /R {characteristics.RotationAngle}" + ColorArray(" /BG", characteristics.BackgroundColor) + ColorArray(" /BC", characteristics.BorderColor));
            text.Append((caption != null ? $" /CA {String(caption)}" : string.Empty) + " >>");
            text.Append($" /BS << /W {Number(widget.BorderWidth)}" + (widget.BorderStyle != null ? $" /S {Name(widget.BorderStyle.StyleName)}" : string.Empty) + " >>");
            if(widget.InteractiveFormField is PdfButtonFormField button && widget.OnState != null) {
                // A button widget is on when its field's state is its on state.
                int on = Allocate(), off = Allocate();
                text.Append($" /AS {Name(button.State == widget.OnState ? widget.OnState : "Off")} /AP << /N << {Name(widget.OnState)} {on} 0 R /Off {off} 0 R >> >>");
                double width = widget.Rect.Width, height = widget.Rect.Height, size = Math.Min(width, height) * 0.8;
                string box = $" /Type /XObject /Subtype /Form /BBox [0 0 {Number(width)} {Number(height)}]";
                Stream(on, box + $" /Resources << /Font << /ZaDb {Font("ZapfDingbats")} 0 R >> >>",
                    Encoding.Latin1.GetBytes($"q 0 g BT /ZaDb {Number(size)} Tf {Number((width - size * 0.75) / 2)} {Number((height - size * 0.7) / 2)} Td ({caption ?? (button.Type == PdfFormFieldType.RadioGroup ? "l" : "4")}) Tj ET Q"));
                Stream(off, box, Array.Empty<byte>());
            }
            return text.ToString();
        }

        void WriteField(PdfInteractiveFormField field, int number, Dictionary<PdfInteractiveFormField, int> fieldNumbers, Dictionary<PdfWidgetAnnotation, int> widgetNumbers, Dictionary<PdfPage, int> pageNumbers,
            List<(PdfInteractiveFormField Parent, IPdfTokenScanner Source, IToken Field)> keptFields) {
            string name = field.Parent != null && field.Name.StartsWith(field.Parent.Name + ".") ? field.Name.Substring(field.Parent.Name.Length + 1) : field.Name;
            var text = new StringBuilder($"<< /T {String(name)}");
            if(field.Parent != null)
                text.Append($" /Parent {fieldNumbers[field.Parent]} 0 R");
            var widgets = field.Widgets.Where(widgetNumbers.ContainsKey).ToList();
            var kids = fieldNumbers.Keys.Where(child => child.Parent == field).Select(child => $"{fieldNumbers[child]} 0 R").Concat(widgets.Select(widget => $"{widgetNumbers[widget]} 0 R"))
                .Concat(keptFields.Where(kept => kept.Parent == field).Select(kept => Copy(kept.Source, kept.Field))).ToList();
            if(kids.Count > 0)
                text.Append($" /Kids [{string.Join(" ", kids)}]");
            foreach(PdfWidgetAnnotation widget in widgets)
                Object(widgetNumbers[widget], "<<" + WidgetEntries(widget, pageNumbers[widget.Page]) + $" /Parent {number} 0 R >>");
            if(field.Widgets.Count > 0 || field.Parent == null && kids.Count == 0) {
                // A terminal field: its type sets its type's flag bits.
                var flags = field.Flags | field.Type switch {
                    PdfFormFieldType.RadioGroup => PdfInteractiveFormFieldFlags.Radio,
                    PdfFormFieldType.ComboBox => PdfInteractiveFormFieldFlags.Combo,
                    _ => PdfInteractiveFormFieldFlags.None
                };
                string type = field.Type switch { PdfFormFieldType.Text => "Tx", PdfFormFieldType.Signature => "Sig", PdfFormFieldType.ListBox or PdfFormFieldType.ComboBox => "Ch", _ => "Btn" };
                text.Append($" /FT /{type} /Ff {(int)flags}" + (field.AlternateName != null ? $" /TU {String(field.AlternateName)}" : string.Empty) + $" /Q {(int)field.TextJustification}");
                if(field.TextState != null) {
                    string standardName = PdfExportFontProvider.GetStandard14Name(field.TextState.FontName, DXFontStyle.Regular);
                    string resource = standardName.Replace("-", string.Empty);
                    fieldFonts[resource] = Font(standardName);
                    text.Append($" /DA {String($"/{resource} {Number(field.TextState.FontSize)} Tf " + Color(field.TextState.FontColor, "g", "rg", "k").Trim())}");
                }
                switch(field) {
                    case PdfTextFormField textField when textField.Text != null:
                        text.Append($" /V {String(textField.Text)}");
                        break;
                    case PdfButtonFormField button:
                        text.Append($" /V {Name(button.State ?? "Off")}");
                        break;
                    case PdfChoiceFormField choice:
                        text.Append(" /Opt [" + string.Join(" ", choice.Options.Select(option => option.ExportValue == option.Text ? String(option.Text) : $"[{String(option.ExportValue)} {String(option.Text)}]")) + "]");
                        if(choice.SelectedValues.Count == 1)
                            text.Append($" /V {String(choice.SelectedValues[0])}");
                        else if(choice.SelectedValues.Count > 1)
                            text.Append(" /V [" + string.Join(" ", choice.SelectedValues.Select(String)) + "]");
                        break;
                }
            }
            Object(number, text.Append(" >>").ToString());
        }

        (long byteRange, long contents) WriteSignatureValue(int number, PdfSignature signature) {
            offsets[number] = output.Position;
            Raw($"{number} 0 obj\n<< /Type /Sig /Filter /Adobe.PPKLite /SubFilter /adbe.pkcs7.detached /ByteRange ");
            long byteRange = output.Position;
            Raw($"[0 0 0 0]{new string(' ', 30)} /Contents ");
            long contents = output.Position;
            Raw($"<{new string('0', SignatureSize * 2)}>");
            foreach(var (key, value) in new[] { ("Reason", signature.Reason), ("Location", signature.Location), ("ContactInfo", signature.ContactInfo) })
                if(value != null)
                    Raw($" /{key} {String(value)}");
            Raw($" /M {String(Date(DateTimeOffset.Now))} >>\nendobj\n");
            return (byteRange, contents);
        }

        // A detached CMS signature over the file but its Contents.
        static void Sign(byte[] bytes, long byteRangeOffset, long contentsOffset, X509Certificate2 certificate) {
            long contentsEnd = contentsOffset + SignatureSize * 2 + 2;
            string byteRange = $"[0 {contentsOffset} {contentsEnd} {bytes.Length - contentsEnd}]".PadRight(39);
            Encoding.Latin1.GetBytes(byteRange).CopyTo(bytes, byteRangeOffset);
            byte[] signed = bytes.Take((int)contentsOffset).Concat(bytes.Skip((int)contentsEnd)).ToArray();
            var cms = new SignedCms(new ContentInfo(signed), detached: true);
            cms.ComputeSignature(new CmsSigner(certificate) { IncludeOption = X509IncludeOption.EndCertOnly });
            byte[] signature = cms.Encode();
            if(signature.Length > SignatureSize)
                throw new InvalidOperationException("The signature does not fit in its placeholder.");
            Encoding.Latin1.GetBytes(Convert.ToHexString(signature)).CopyTo(bytes, contentsOffset + 1);
        }

        // An indirect object is copied once; a read page that is written is named by its new number.
        string Copy(IPdfTokenScanner source, IToken token) {
            switch(token) {
                case IndirectReferenceToken reference:
                    if(!copies.TryGetValue((source, reference.Data), out int number)) {
                        IToken data = source.Get(reference.Data)?.Data;
                        // A page that is not written is not copied.
                        if(data is DictionaryToken node && node.GetNameOrDefault(NameToken.Type)?.Data is "Page" or "Pages")
                            return "null";
                        copies[(source, reference.Data)] = number = Allocate();
                        if(data is StreamToken stream)
                            Stream(number, Others(source, stream.StreamDictionary, "Length"), stream.Data.ToArray());
                        else
                            Object(number, Copy(source, data));
                    }
                    return $"{number} 0 R";
                case NameToken name:
                    return Name(name.Data);
                case NumericToken numeric:
                    return Number(numeric.Data);
                case StringToken text:
                    return String(text.Data);
                case HexToken hex:
                    return $"<{Convert.ToHexString(hex.Bytes)}>";
                case BooleanToken boolean:
                    return boolean.Data ? "true" : "false";
                case ArrayToken array:
                    return "[" + string.Join(" ", array.Data.Select(item => Copy(source, item))) + "]";
                case DictionaryToken dictionary:
                    return "<<" + Others(source, dictionary) + " >>";
                default:
                    return "null";
            }
        }

        // A read dictionary's entries but those written apart, copied as read (all of them when none is named).
        string Others(IPdfTokenScanner source, DictionaryToken dictionary, params string[] written) =>
            dictionary == null ? string.Empty : string.Concat(dictionary.Data.Where(pair => !written.Contains(pair.Key)).Select(pair => $" {Name(pair.Key)} {Copy(source, pair.Value)}"));

        static string Box(PdfRectangle r) => $"[{Number(r.Left)} {Number(r.Bottom)} {Number(r.Right)} {Number(r.Top)}]";

        // The matrix that, set with cm on from, gives m.
        static PdfTransformationMatrix Relative(PdfTransformationMatrix m, PdfTransformationMatrix from) => PdfTransformationMatrix.Multiply(m, from.Invert());

        static string Matrix(PdfTransformationMatrix m) => string.Join(" ", new[] { m.A, m.B, m.C, m.D, m.E, m.F }.Select(Number));

        static string ColorArray(string key, PdfColor color) => color == null ? string.Empty : $"{key} [{string.Join(" ", color.Components.Select(Number))}]";

        static string Number(double value) {
            string text = Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }

        static string Name(string name) {
            var text = new StringBuilder("/");
            foreach(byte b in Encoding.UTF8.GetBytes(name))
                text.Append(b < 33 || b > 126 || "#()<>[]{}/%".IndexOf((char)b) >= 0 ? $"#{b:X2}" : ((char)b).ToString());
            return text.ToString();
        }

        // Latin-1 text as a literal; other text as UTF-16BE.
        static string String(string text) {
            if(text.Any(c => c > 255))
                return "<FEFF" + Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes(text)) + ">";
            var literal = new StringBuilder("(");
            foreach(char c in text)
                literal.Append(c is '(' or ')' or '\\' ? "\\" + c : c < 32 ? $"\\{Convert.ToString(c, 8).PadLeft(3, '0')}" : c.ToString());
            return literal.Append(')').ToString();
        }
    }
}
