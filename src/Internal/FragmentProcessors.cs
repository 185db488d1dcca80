using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal {
    /// <summary>
    /// Writes a text fragment as the glyph runs its formatter lays out, each followed by its underline and strike-out.
    /// </summary>
    internal class TextFragmentProcessor : IPdfObjectProcessor<TextFragment> {
        public IList<IPdfPageContentElement> Process(TextFragment shape, IDocumentProcessingContext documentProcessingContext) {
            var formatter = new TextFragmentFormatter(documentProcessingContext.FontProvider, documentProcessingContext.WidthProvider, documentProcessingContext);
            var elements = new List<IPdfPageContentElement>();
            foreach(TextLineSegment segment in formatter.Format(shape)) {
                elements.Add(new PdfPageContentTextElement(segment.Run));
                PdfFontMetricsMetadata metrics = segment.Run.GraphicsState.Font.GetValidatedMetrics(documentProcessingContext.WidthProvider);
                if(shape.Underline)
                    elements.Add(CreateLine(segment.Run, metrics.UnderlinePosition, metrics.UnderlineThickness, shape.UnderlineColor));
                if(shape.Strikeout)
                    elements.Add(CreateLine(segment.Run, metrics.XHeight / 2, metrics.UnderlineThickness, shape.StrikeoutColor));
            }
            return elements;
        }

        /// <summary>
        /// A filled bar as long as the run, centred at the given height above the baseline (in 1/1000 em), drawn in the
        /// run's own text matrix so that it turns, scales and skews with the text.
        /// </summary>
        static PdfPageContentPathElement CreateLine(PdfPageContentGlyphRun run, double position, double thickness, Color color) {
            double fontSize = run.GraphicsState.FontSize ?? 1, height = thickness / 1000 * fontSize;
            double bottom = position / 1000 * fontSize - height / 2 + (run.GraphicsState.TextRise ?? 0);
            string content = FormattableString.Invariant($"0 {bottom:0.####} {run.Glyphs.Sum(glyph => glyph.Delta.X):0.####} {height:0.####} re f");
            return new PdfPageContentPathElement(content, run.Matrix, new GraphicsState { NonStrokingColor = new PdfColor(color.R / 255.0, color.G / 255.0, color.B / 255.0) });
        }
    }

    /// <summary>
    /// Places the image on Bounds' size, turned and skewed as the fragment says, at Location, or at Bounds' corner
    /// when Location is empty.
    /// </summary>
    internal class ImageFragmentProcessor : IPdfObjectProcessor<ImageFragment> {
        public IList<IPdfPageContentElement> Process(ImageFragment shape, IDocumentProcessingContext documentProcessingContext) {
            PdfXObject image = documentProcessingContext.GetImage(shape);
            if(image == null)
                return new List<IPdfPageContentElement>();
            PointF origin = shape.Location.IsEmpty ? shape.Bounds.Location : shape.Location;
            PdfTransformationMatrix matrix = TextFragmentFormatter.BuildTransformationMatrix(origin.X, origin.Y, shape.RotationAngle, shape.SkewX, shape.SkewY, shape.Bounds.Width, shape.Bounds.Height);
            return new List<IPdfPageContentElement> { new PdfPageContentImageElement(image, matrix) };
        }
    }

    internal class UnknownFragmentProcessor : IPdfObjectProcessor<UnknownFragment> {
        public IList<IPdfPageContentElement> Process(UnknownFragment shape, IDocumentProcessingContext documentProcessingContext) {
            return new List<IPdfPageContentElement> { shape.Element };
        }
    }

    /// <summary>
    /// The engine writes every font as a standard 14 font, so a font from any document can be used as it is. An image
    /// is made once from the fragment's picture and kept in the fragment.
    /// </summary>
    internal class DocumentProcessingContext : IDocumentProcessingContext {
        public DocumentProcessingContext(IPdfExportFontProvider fontProvider, PdfProcessingBackend backend) {
            FontProvider = fontProvider;
            WidthProvider = backend;
        }
        public IPdfExportFontProvider FontProvider { get; }
        public IPdfRenderingFontInfoProvider WidthProvider { get; }
        public PdfFont GetFont(PdfFont sourceFont) => sourceFont;
        public PdfXObject GetImage(ImageFragment sourceFragment) {
            if(sourceFragment.InternalImage == null && sourceFragment.Image != null)
                sourceFragment.InternalImage = CreateImage(sourceFragment.Image);
            return sourceFragment.InternalImage;
        }

        /// <summary>
        /// A JPEG goes in as it is, with the DCT filter. A PNG's compressed data goes in with the Flate filter and PNG
        /// predictors; only 8-bit grey or RGB PNGs without interlacing can be taken this way.
        /// </summary>
        static PdfImage CreateImage(DXImage image) {
            byte[] data = image.Data;
            if(data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8) {
                // The frame header (SOFn, but not DHT, JPG or DAC) holds precision, height, width and components.
                for(int i = 2; i + 9 < data.Length;) {
                    byte marker = data[i + 1];
                    if(marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new PdfImage(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6], 8, ColorSpace(data[i + 9]), "DCTDecode", null, data) { Image = image };
                    i += 2 + (data[i + 2] << 8 | data[i + 3]);
                }
            }
            if(data.Length > 8 && Encoding.ASCII.GetString(data, 1, 3) == "PNG") {
                using var compressed = new MemoryStream();
                int width = 0, height = 0, colors = 0;
                for(int i = 8; i + 8 <= data.Length;) {
                    int length = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(i));
                    string type = Encoding.ASCII.GetString(data, i + 4, 4);
                    if(type == "IHDR") {
                        width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(i + 8));
                        height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(i + 12));
                        byte depth = data[i + 16], colorType = data[i + 17], interlace = data[i + 20];
                        if(depth != 8 || interlace != 0 || colorType != 0 && colorType != 2)
                            throw new NotSupportedException("Only 8-bit grey or RGB PNG images without interlacing can be placed on a page.");
                        colors = colorType == 2 ? 3 : 1;
                    } else if(type == "IDAT")
                        compressed.Write(data, i + 8, length);
                    i += 12 + length;
                }
                return new PdfImage(width, height, 8, ColorSpace(colors), "FlateDecode", $"<< /Predictor 15 /Colors {colors} /BitsPerComponent 8 /Columns {width} >>", compressed.ToArray()) { Image = image };
            }
            throw new NotSupportedException("Only JPEG and PNG images can be placed on a page.");
        }

        static string ColorSpace(int components) => components switch { 1 => "DeviceGray", 4 => "DeviceCMYK", _ => "DeviceRGB" };
    }
}
