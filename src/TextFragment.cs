/*
 * A page fragment carrying a text run and how it is drawn: font, color, position, scale, rotation,
 * skew, underline and strikeout, plus optional text-state values. Internal members hold the native
 * font, content element and glyph run offsets.
 */
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Native.Redaction;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    public class TextFragment : PageFragment {
        static readonly DXFont defaultFont = new DXFont("Arial", 12);
        static readonly Color defaultColor = Color.Black;
        public string Text { get; set; }
        internal string DefaultText { get; set; }
        /// <summary>
        /// Every fragment starts with the same shared DXFont instance, Arial 12, not a copy of it.
        /// </summary>
        public DXFont Font { get; set; } = defaultFont;
        public Color Color { get; set; } = defaultColor;
        public PointF Location { get; set; }
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        public double RotationAngle { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        /// <summary>
        /// These nullable values can be left empty, unlike the scale fields, which start at 1.
        /// </summary>
        public double? LineWidth { get; set; }
        public double? CharacterSpacing { get; set; }
        public double? WordSpacing { get; set; }
        public double? HorizontalScaling { get; set; }
        public double? TextRise { get; set; }
        public double? TextLeading { get; set; }
        public TextRenderingMode? TextRenderingMode { get; set; }
        public bool Underline { get; set; }
        public Color UnderlineColor { get; set; } = defaultColor;
        public bool Strikeout { get; set; }
        public Color StrikeoutColor { get; set; } = defaultColor;
        internal PdfFont InternalFont { get; set; }
        internal PdfPageContentTextElement InternalElement { get; set; }
        internal double[] GlyphRunOffsets { get; set; }
    }
}
