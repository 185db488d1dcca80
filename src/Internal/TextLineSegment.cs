/*
 * Holds the fixed result of formatting one line: its source range, line index, offsets, vertical
 * metrics, width, and glyph run.
 */
#pragma warning disable DX0117
using DevExpress.Pdf;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal {
	public class TextLineSegment {
		internal TextLineSegment(int offsetInSource, int length, int lineIndex, double offsetX, double offsetY, double descent, double ascent, double size, PdfPageContentGlyphRun run) {
			OffsetInSource = offsetInSource;
			Length = length;
			LineIndex = lineIndex;
			Descent = descent;
			Ascent = ascent;
			OffsetX = offsetX;
			OffsetY = offsetY;
			Size = size;
			Run = run;
		}
		public int OffsetInSource { get; }
		public int Length { get; }
		public int LineIndex { get; }
		public double OffsetX { get; }
		public double OffsetY { get; }
		public double Descent { get; }
		public double Ascent { get; }
		/// <summary>
		/// Line width; Format uses it as the starting x for an export-font remainder.
		/// </summary>
		public double Size { get; }
		internal PdfPageContentGlyphRun Run { get; }
	}
}
