// Stand-in for the outside PDF engine's page content: glyph runs, images, paths and section markers with their graphics state.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Drawing;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DevExpress.Pdf {
    public enum PdfTextRenderingMode { Fill = 0, Stroke = 1, FillAndStroke = 2, Invisible = 3, FillAndClip = 4, StrokeAndClip = 5, FillAndStrokeAndClip = 6, Clip = 7 }

    public class PdfXObject { }

    // An image XObject as stored in a file.
    public class PdfImage : PdfXObject {
        public PdfImage(int width, int height, int bitsPerComponent, string colorSpace, string filter, string decodeParameters, byte[] data) {
            Width = width;
            Height = height;
            BitsPerComponent = bitsPerComponent;
            ColorSpace = colorSpace;
            Filter = filter;
            DecodeParameters = decodeParameters;
            Data = data;
        }
        public int Width { get; }
        public int Height { get; }
        public int BitsPerComponent { get; }
        public string ColorSpace { get; }
        public string Filter { get; }
        // In PDF syntax.
        public string DecodeParameters { get; }
        public byte[] Data { get; }
        // The picture as a PNG or JPEG, when one is known.
        public DXImage Image { get; set; }
        // 8-bit grey opacity of the same size.
        public PdfImage SoftMask { get; set; }
    }
}

namespace DevExpress.Pdf.Drawing {
    using DevExpress.Pdf.Native;

    public class PdfProcessingBackend : IPdfRenderingFontInfoProvider { }
}

namespace DevExpress.Pdf.Native {
    public class GraphicsState {
        public PdfFont Font { get; set; }
        public double? FontSize { get; set; }
        public PdfColorSpace NonStrokingColorSpace { get; set; }
        public PdfColor NonStrokingColor { get; set; }
        public PdfColorSpace StrokingColorSpace { get; set; }
        public PdfColor StrokingColor { get; set; }
        public PdfTextRenderingMode TextRenderingMode { get; set; }
        public double? LineWidth { get; set; }
        public int? LineCap { get; set; }
        public int? LineJoin { get; set; }
        public double? MiterLimit { get; set; }
        // No dash array is a solid line.
        public double[] DashArray { get; set; }
        public double DashPhase { get; set; }
        public double? CharacterSpacing { get; set; }
        public double? WordSpacing { get; set; }
        public double? HorizontalScaling { get; set; }
        public double? TextRise { get; set; }
        public double? TextLeading { get; set; }
    }
}

namespace DevExpress.Pdf.Native.Redaction {
    public interface IPdfPageContentElement { }

    // The clips and ExtGState settings in force where an element was painted, in order, each as written with the
    // transformation it was set in, and the ExtGState resources they name, as read.
    public sealed class PdfPageContentState {
        internal IReadOnlyList<(string Content, PdfTransformationMatrix Matrix)> Operations { get; private init; } = new List<(string, PdfTransformationMatrix)>();
        internal IReadOnlyList<(string Kind, string Name, IPdfTokenScanner Source, IToken Resource)> Resources { get; private init; } = new List<(string, string, IPdfTokenScanner, IToken)>();
        internal PdfPageContentState With(string content, PdfTransformationMatrix matrix, (string, string, IPdfTokenScanner, IToken)? resource = null) => new PdfPageContentState {
            Operations = Operations.Append((content, matrix)).ToList(),
            Resources = resource is { } named ? Resources.Append(named).ToList() : Resources
        };
    }

    // A text run, image or path keeps the state it was painted in; a new one has none.
    public abstract class PdfPageContentPaintedElement : IPdfPageContentElement {
        public PdfPageContentState State { get; init; }
    }

    public class PdfPageContentTextElement : PdfPageContentPaintedElement {
        public PdfPageContentTextElement(PdfPageContentGlyphRun glyphRun) {
            GlyphRun = glyphRun;
        }
        public PdfPageContentGlyphRun GlyphRun { get; }
    }

    // The matrix maps the unit square onto the page.
    public class PdfPageContentImageElement : PdfPageContentPaintedElement {
        public PdfPageContentImageElement(PdfXObject image, PdfTransformationMatrix matrix) {
            Image = image;
            Matrix = matrix;
        }
        public PdfXObject Image { get; }
        public PdfTransformationMatrix Matrix { get; }
    }

    // A section marker (BX, EX, BMC, BDC or EMC) as written.
    public class PdfPageContentMarkerElement : IPdfPageContentElement {
        public PdfPageContentMarkerElement(string op, string content) {
            Operator = op;
            Content = content;
        }
        public string Operator { get; }
        public string Content { get; }
    }

    // A painted path, shading or inline image as written, with the transformation and state it was painted in.
    public class PdfPageContentPathElement : PdfPageContentPaintedElement {
        public PdfPageContentPathElement(string content, PdfTransformationMatrix matrix, GraphicsState graphicsState) {
            Content = content;
            Matrix = matrix;
            GraphicsState = graphicsState;
        }
        public string Content { get; }
        public PdfTransformationMatrix Matrix { get; }
        public GraphicsState GraphicsState { get; }
        // The patterns and shadings it names, as read.
        internal IReadOnlyList<(string Kind, string Name, IPdfTokenScanner Source, IToken Resource)> Resources { get; init; } = new List<(string, string, IPdfTokenScanner, IToken)>();
    }

    public class PdfPageContentGlyph {
        public PdfPageContentGlyph(int charCode, PdfPoint delta) {
            CharCode = charCode;
            Delta = delta;
        }
        public int CharCode { get; }
        // The advance to the next glyph.
        public PdfPoint Delta { get; }
    }

    public class PdfPageContentGlyphRun {
        PdfPageContentGlyphRun(GraphicsState graphicsState, PdfTransformationMatrix matrix, IReadOnlyList<PdfPageContentGlyph> glyphs) {
            GraphicsState = graphicsState;
            Matrix = matrix;
            Glyphs = glyphs;
        }
        public GraphicsState GraphicsState { get; }
        // Origin and direction; the size stays in the graphics state.
        public PdfTransformationMatrix Matrix { get; }
        public IReadOnlyList<PdfPageContentGlyph> Glyphs { get; }
        // Given offsets stand one per byte, and a glyph's advance is its bytes' sum; else the font gives it.
        public static PdfPageContentGlyphRun Create(GraphicsState graphicsState, PdfTransformationMatrix matrix, byte[] text, double[] glyphOffsets = null) {
            int length = graphicsState.Font.CodeLength;
            var glyphs = new List<PdfPageContentGlyph>(text.Length / length);
            for(int i = 0; i + length <= text.Length; i += length) {
                int code = length == 2 ? text[i] << 8 | text[i + 1] : text[i];
                double advance = glyphOffsets != null && i < glyphOffsets.Length
                    ? glyphOffsets.Skip(i).Take(length).Sum()
                    : Advance(graphicsState, graphicsState.Font, code);
                glyphs.Add(new PdfPageContentGlyph(code, new PdfPoint(advance, 0)));
            }
            return new PdfPageContentGlyphRun(graphicsState, matrix, glyphs);
        }

        // A code's advance in the given font, from its width and the text state.
        internal static double Advance(GraphicsState state, PdfFont font, int code) =>
            (font.GetWidth(code) / 1000 * (state.FontSize ?? 1) + (state.CharacterSpacing ?? 0) + (code == 32 && font.CodeLength == 1 ? state.WordSpacing ?? 0 : 0)) * ((state.HorizontalScaling ?? 100) / 100);
    }
}
