// Stand-in for the outside PDF engine's fonts: standard 14 fonts in WinAnsi with PdfPig's metrics, and fonts read from a file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DevExpress.Drawing;
using DevExpress.Drawing.Internal;
using DevExpress.Drawing.Internal.Fonts;
using DevExpress.Pdf.Native;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.Encodings;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DevExpress.Pdf {
    // Unicode code point -> code; a two-byte font's encoding is this base class.
    public class PdfEncoding {
        internal readonly Dictionary<int, int> Codes = new Dictionary<int, int>();
    }

    public class PdfSimpleFontEncoding : PdfEncoding {
        public bool TryGetCharCode(int unicode, out byte code) {
            bool found = Codes.TryGetValue(unicode, out int value);
            code = (byte)value;
            return found;
        }
    }

    // Per code, its Unicode text and width in 1/1000 em. A read font keeps its codes and its file's font object.
    public abstract class PdfFont {
        static readonly ConcurrentDictionary<string, PdfFont> standardFonts = new ConcurrentDictionary<string, PdfFont>();
        readonly Dictionary<int, string> unicodes = new Dictionary<int, string>();
        readonly Dictionary<int, double> widths = new Dictionary<int, double>();
        readonly PdfEncoding encoding;
        PdfFontMetricsMetadata metrics;
        protected PdfFont(string baseFont, PdfEncoding encoding = null) {
            BaseFont = baseFont;
            this.encoding = encoding ?? new PdfSimpleFontEncoding();
        }
        public string BaseFont { get; }
        // Gives the metrics, and stands for a font that is not copied.
        internal string Standard14Name => PdfExportFontProvider.GetStandard14Name(BaseFont, DXFontStyle.Regular);
        internal (IPdfTokenScanner Scanner, IToken Font)? Source { get; set; }
        // Bytes per code.
        internal virtual int CodeLength => 1;
        public PdfEncoding ActualEncoding => encoding;
        /// <summary>
        /// The provider is ignored, and the metrics always come from the Standard 14 font that the
        /// base font's name maps to. A font read from a file gets Helvetica, Times, Courier or
        /// ZapfDingbats figures, not those of its own font descriptor, which the library reads.
        /// </summary>
        public PdfFontMetricsMetadata GetValidatedMetrics(IPdfRenderingFontInfoProvider provider) => metrics ??= new PdfFontMetricsMetadata(Standard14.GetAdobeFontMetrics(Standard14Name));
        public string GetCharacterUnicode(int charCode) => unicodes.TryGetValue(charCode, out string unicode) ? unicode : string.Empty;
        internal double GetWidth(int code) => widths.TryGetValue(code, out double width) ? width : 0;
        internal bool TryGetCode(int unicode, out int code) => encoding.Codes.TryGetValue(unicode, out code);
        internal void AddGlyph(int code, string unicode, double width) {
            unicodes[code] = unicode;
            widths[code] = width;
            if(!string.IsNullOrEmpty(unicode) && (unicode.Length == 1 || unicode.Length == 2 && char.IsSurrogatePair(unicode, 0)))
                encoding.Codes.TryAdd(char.ConvertToUtf32(unicode, 0), code);
        }
        // Standard 14 fonts are shared: nothing changes them once made.
        internal static PdfFont GetStandard14Font(string name) => standardFonts.GetOrAdd(name, CreateStandard14);
        static PdfFont CreateStandard14(string name) {
            var font = new PdfType1Font(name);
            var afm = Standard14.GetAdobeFontMetrics(name);
            foreach(var pair in WinAnsiEncoding.Instance.CodeToNameMap) {
                string unicode = GlyphList.AdobeGlyphList.NameToUnicode(pair.Value);
                if(unicode != null && afm.CharacterMetrics.TryGetValue(pair.Value, out var metric))
                    font.AddGlyph(pair.Key, unicode, metric.Width.X);
            }
            return font;
        }
    }

    // Font programs are not read: a read font is copied with its file's font object.
    public class PdfType1Font : PdfFont {
        public PdfType1Font(string baseFont) : base(baseFont) { }
        public byte[] OpenTypeFontFileData => null;
        public byte[] CompactFontFileData => null;
        public byte[] FontFileData => null;
    }

    public class PdfTrueTypeFont : PdfFont {
        public PdfTrueTypeFont(string baseFont) : base(baseFont) { }
        public byte[] OpenTypeFontFileData => null;
        public byte[] FontFileData => null;
    }

    // A composite font: two-byte codes.
    public class PdfType0Font : PdfFont {
        internal PdfType0Font(string baseFont) : base(baseFont, new PdfEncoding()) { }
        internal override int CodeLength => 2;
    }

    // CIDFonts are read only within their Type0 font.
    public class PdfCIDType0Font : PdfFont {
        PdfCIDType0Font() : base(null) { }
        public byte[] OpenTypeFontFileData => null;
        public byte[] CompactFontFileData => null;
        public byte[] FontFileData => null;
    }

    public class PdfCIDType2Font : PdfFont {
        PdfCIDType2Font() : base(null) { }
        public byte[] OpenTypeFontFileData => null;
        public byte[] FontFileData => null;
    }
}

namespace DevExpress.Pdf.Native {
    using UglyToad.PdfPig.Fonts.AdobeFontMetrics;

    public interface IPdfRenderingFontInfoProvider { }

    public interface IPdfExportFontProvider {
        PdfExportFont GetExportFont(string fontFamily, DXFontStyle fontStyle);
    }

    // Mono names map to Courier, serif names to Times, the rest to Helvetica.
    public class PdfExportFontProvider : IPdfExportFontProvider {
        readonly Dictionary<string, PdfExportFont> fonts = new Dictionary<string, PdfExportFont>();
        public PdfExportFont GetExportFont(string fontFamily, DXFontStyle fontStyle) {
            string name = GetStandard14Name(fontFamily, fontStyle);
            if(!fonts.TryGetValue(name, out PdfExportFont font))
                fonts[name] = font = new PdfExportFont(PdfFont.GetStandard14Font(name));
            return font;
        }
        internal static string GetStandard14Name(string fontFamily, DXFontStyle fontStyle) {
            string name = (fontFamily ?? string.Empty).ToLowerInvariant();
            // A subset font's name starts with six letters and a plus sign.
            if(name.Length > 7 && name[6] == '+')
                name = name.Substring(7);
            bool bold = fontStyle.HasFlag(DXFontStyle.Bold) || name.Contains("bold") || name.Contains("black");
            bool italic = fontStyle.HasFlag(DXFontStyle.Italic) || name.Contains("italic") || name.Contains("oblique");
            string styled = bold || italic ? "-" + (bold ? "Bold" : string.Empty) + (italic ? "Oblique" : string.Empty) : string.Empty;
            if(name.Contains("zapf") || name.Contains("dingbat"))
                return "ZapfDingbats";
            if(name.Contains("courier") || name.Contains("mono"))
                return "Courier" + styled;
            if(name.Contains("times") || name.Contains("serif") && !name.Contains("sans"))
                return bold || italic ? "Times-" + styled.Replace("Oblique", "Italic").Substring(1) : "Times-Roman";
            return "Helvetica" + styled;
        }
    }

    public class PdfExportFont {
        internal PdfExportFont(PdfFont font) {
            Font = font;
        }
        public PdfFont Font { get; }
        public PdfFontMetricsMetadata Metrics => Font.GetValidatedMetrics(null);
        // Standard 14 fonts are not embedded: there is no subset.
        public void UpdateFont() { }
    }

    public class PdfExportFontInfo {
        public PdfExportFontInfo(PdfExportFont font, float fontSize, DXFontDecorations decorations) {
            ExportFont = font;
            FontSize = fontSize;
            Decorations = decorations;
        }
        public PdfExportFont ExportFont { get; }
        public float FontSize { get; }
        public DXFontDecorations Decorations { get; }
        /// <summary>
        /// This does nothing here. The library instead records the text so that its characters are
        /// kept when the font is subset for embedding.
        /// </summary>
        public void RegisterSubset(string text) { }
    }

    // In 1/1000 em; lines are spaced by the font's bounding box height.
    public class PdfFontMetricsMetadata {
        readonly double lineSpacing;
        internal PdfFontMetricsMetadata(AdobeFontMetrics metrics) {
            Ascent = metrics.Ascender;
            Descent = metrics.Descender;
            XHeight = metrics.XHeight;
            UnderlinePosition = metrics.UnderlinePosition;
            UnderlineThickness = metrics.UnderlineThickness;
            lineSpacing = metrics.BoundingBox.Height / 1000;
        }
        public double Ascent { get; }
        public double Descent { get; }
        public double XHeight { get; }
        public double UnderlinePosition { get; }
        public double UnderlineThickness { get; }
        public double GetLineSpacing(double fontSize) => lineSpacing * fontSize;
    }

    public class PdfDocumentFontShaper : IDisposable {
        readonly PdfFont font;
        /// <summary>
        /// The font data and options are ignored, so no shaping happens. IsFallbackNeeded only
        /// looks up the font's map from Unicode to codes, while the library's shaper works from the
        /// font program.
        /// </summary>
        public PdfDocumentFontShaper(byte[] fontData, object options, PdfFont font) {
            this.font = font;
        }
        // A character needs another font when this font has no code for it.
        public bool IsFallbackNeeded(char ch) => !font.TryGetCode(ch, out _);
        public void Dispose() { }
    }
}

namespace DevExpress.Pdf.ContentGeneration {
    using DevExpress.Pdf.Native;

    public class PdfDocumentLineFormatterFont : IDXLineFormatterFont {
        readonly PdfFont font;
        readonly float fontSize;
        public PdfDocumentLineFormatterFont(PdfFont font, float fontSize, IPdfRenderingFontInfoProvider provider) {
            this.font = font;
            this.fontSize = fontSize;
            PdfFontMetricsMetadata metrics = font.GetValidatedMetrics(provider);
            Ascent = (float)(metrics.Ascent / 1000 * fontSize);
            Descent = (float)(metrics.Descent / 1000 * fontSize);
        }
        public float Ascent { get; }
        public float Descent { get; }
        // The glyph index is the character's code.
        public DXGlyph GetGlyph(int unicode) {
            if(!font.TryGetCode(unicode, out int code))
                return default;
            return new DXGlyph((ushort)code, (float)(font.GetWidth(code) / 1000 * fontSize));
        }
    }

    public class PdfLineFormatterFont : PdfDocumentLineFormatterFont {
        public PdfLineFormatterFont(PdfExportFontInfo fontInfo) : base(fontInfo.ExportFont.Font, fontInfo.FontSize, null) { }
    }
}
