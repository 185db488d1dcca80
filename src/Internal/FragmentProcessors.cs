/*
 * Turns public page fragments back into engine content elements when a document is written, and
 * turns pictures into PDF image objects. A formatter lays text out into glyph-run segments, and
 * each segment may be followed by underline and strikeout bars, drawn as filled rectangles in the
 * run's own matrix. Images are placed by a matrix built from their location, rotation, skew and
 * bounds, and the engine image is built once per fragment and cached on it. Unrecognized content
 * passes through unchanged, and the context hands out fonts as they are.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;
using StbImageSharp;

namespace DevExpress.Docs.Pdf.Internal {
    // Text read from a page keeps the clips and ExtGState settings its run was painted in.
    internal class TextFragmentProcessor : IPdfObjectProcessor<TextFragment> {
        public IList<IPdfPageContentElement> Process(TextFragment shape, IDocumentProcessingContext documentProcessingContext) {
            var formatter = new TextFragmentFormatter(documentProcessingContext.FontProvider, documentProcessingContext.WidthProvider, documentProcessingContext);
            var elements = new List<IPdfPageContentElement>();
            // Fragments created in code have no engine element, so their state is null; fragments
            // read from a page pass on their original state.
            PdfPageContentState state = shape.InternalElement?.State;
            foreach(TextLineSegment segment in formatter.Format(shape)) {
                elements.Add(new PdfPageContentTextElement(segment.Run) { State = state });
                // The metrics give the underline position, the underline thickness and the
                // x-height in thousandths of an em, which CreateLine scales by the font size.
                PdfFontMetricsMetadata metrics = segment.Run.GraphicsState.Font.GetValidatedMetrics(documentProcessingContext.WidthProvider);
                if(shape.Underline)
                    elements.Add(CreateLine(segment.Run, metrics.UnderlinePosition, metrics.UnderlineThickness, shape.UnderlineColor, state));
                if(shape.Strikeout)
                    elements.Add(CreateLine(segment.Run, metrics.XHeight / 2, metrics.UnderlineThickness, shape.StrikeoutColor, state));
            }
            return elements;
        }

        // A bar centred at the given height (1/1000 em), in the run's matrix so that it turns and skews with the text.
        static PdfPageContentPathElement CreateLine(PdfPageContentGlyphRun run, double position, double thickness, Color color, PdfPageContentState state) {
            // Example: font size 14, thickness 50 and position -100 give height 0.7 and bottom
            // -1.4 - 0.35 = -1.75, plus any text rise; a missing font size counts as 1.
            double fontSize = run.GraphicsState.FontSize ?? 1, height = thickness / 1000 * fontSize;
            double bottom = position / 1000 * fontSize - height / 2 + (run.GraphicsState.TextRise ?? 0);
            // The bar's width is the sum of the glyphs' horizontal advances, so it spans the whole
            // run, and the invariant culture keeps the decimal point a dot in the PDF operators.
            string content = FormattableString.Invariant($"0 {bottom:0.####} {run.Glyphs.Sum(glyph => glyph.Delta.X):0.####} {height:0.####} re f");
            // Colour channels are scaled from 0–255 to 0–1, and the colour's alpha is not used.
            return new PdfPageContentPathElement(content, run.Matrix, new GraphicsState { NonStrokingColor = new PdfColor(color.R / 255.0, color.G / 255.0, color.B / 255.0) }) { State = state };
        }
    }

    // At Location, or at Bounds' corner when Location is empty; an image read from a page keeps its clips and ExtGState settings.
    internal class ImageFragmentProcessor : IPdfObjectProcessor<ImageFragment> {
        public IList<IPdfPageContentElement> Process(ImageFragment shape, IDocumentProcessingContext documentProcessingContext) {
            PdfXObject image = documentProcessingContext.GetImage(shape);
            if(image == null)
                return new List<IPdfPageContentElement>();
            PointF origin = shape.Location.IsEmpty ? shape.Bounds.Location : shape.Location;
            PdfTransformationMatrix matrix = TextFragmentFormatter.BuildTransformationMatrix(origin.X, origin.Y, shape.RotationAngle, shape.SkewX, shape.SkewY, shape.Bounds.Width, shape.Bounds.Height);
            return new List<IPdfPageContentElement> { new PdfPageContentImageElement(image, matrix) { State = shape.InternalElement?.State } };
        }
    }

    internal class UnknownFragmentProcessor : IPdfObjectProcessor<UnknownFragment> {
        public IList<IPdfPageContentElement> Process(UnknownFragment shape, IDocumentProcessingContext documentProcessingContext) {
            return new List<IPdfPageContentElement> { shape.Element };
        }
    }

    // The engine copies a read font from its file, so any font is used as it is.
    internal class DocumentProcessingContext : IDocumentProcessingContext {
        public DocumentProcessingContext(IPdfExportFontProvider fontProvider, PdfProcessingBackend backend) {
            FontProvider = fontProvider;
            WidthProvider = backend;
        }
        public IPdfExportFontProvider FontProvider { get; }
        public IPdfRenderingFontInfoProvider WidthProvider { get; }
        public PdfFont GetFont(PdfFont sourceFont) => sourceFont;
        public PdfXObject GetImage(ImageFragment sourceFragment) {
            // The engine image is built only once; later calls reuse the cached one.
            if(sourceFragment.InternalImage == null && sourceFragment.Image != null)
                sourceFragment.InternalImage = CreateImage(sourceFragment.Image);
            return sourceFragment.InternalImage;
        }

        // A JPEG goes in as it is; other pictures as 8-bit Flate data, their alpha as a soft mask.
        static PdfImage CreateImage(DXImage image) {
            byte[] data = image.Data;
            // The data must start with the JPEG start-of-image marker before its segments are
            // walked.
            if(data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8) {
                // The frame header (SOFn, but not DHT, JPG or DAC).
                for(int i = 2; i + 9 < data.Length;) {
                    byte marker = data[i + 1];
                    if(marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new PdfImage(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6], 8, ColorSpace(data[i + 9]), "DCTDecode", null, data) { Image = image };
                    // Example: an APP0 segment at i = 2 with length 16 moves i to 20, the next
                    // marker.
                    i += 2 + (data[i + 2] << 8 | data[i + 3]);
                }
            }
            ImageResult picture;
            try {
                // Data that is not a JPEG, or a JPEG in which the walk found no frame header, is
                // decoded to raw pixels.
                picture = ImageResult.FromMemory(data);
            } catch(Exception e) {
                throw new NotSupportedException("The image cannot be placed on a page: it is not a JPEG, and it cannot be decoded as a PNG or another known picture format.", e);
            }
            // The component count is taken as bytes per pixel: one or two channels give grey, and
            // three or four give RGB.
            int channels = (int)picture.Comp, colors = channels < 3 ? 1 : 3, pixels = picture.Width * picture.Height;
            var color = new byte[pixels * colors];
            var alpha = new byte[pixels];
            for(int i = 0; i < pixels; i++) {
                // Example: for RGBA, pixel 5 copies bytes 20–22 into color at 15, and its alpha is
                // byte 23.
                Array.Copy(picture.Data, i * channels, color, i * colors, colors);
                // Grey with alpha and RGB with alpha have the alpha last.
                alpha[i] = channels % 2 == 0 ? picture.Data[i * channels + channels - 1] : (byte)255;
            }
            return new PdfImage(picture.Width, picture.Height, 8, ColorSpace(colors), "FlateDecode", null, Deflate(color)) {
                Image = image,
                SoftMask = Array.Exists(alpha, value => value != 255) ? new PdfImage(picture.Width, picture.Height, 8, "DeviceGray", "FlateDecode", null, Deflate(alpha)) : null
            };
        }

        static byte[] Deflate(byte[] data) {
            // The zlib stream must be disposed before ToArray so that its final block and checksum
            // reach the buffer.
            using var output = new MemoryStream();
            using(var zlib = new ZLibStream(output, CompressionLevel.Optimal))
                zlib.Write(data);
            return output.ToArray();
        }

        /// <summary>
        /// Only the component counts 1 and 4 get their own spaces; any other count is written as
        /// RGB.
        /// </summary>
        static string ColorSpace(int components) => components switch { 1 => "DeviceGray", 4 => "DeviceCMYK", _ => "DeviceRGB" };
    }
}
