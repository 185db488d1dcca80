/*
 * Lays out a text fragment as positioned lines of PDF glyph runs. Format first lays out the text
 * with the fragment's internal font, up to the first character that font's shaper reports as
 * needing fallback. It then lays out the rest with an export font looked up by name and style,
 * continuing from the last internal-font line. Both paths build a graphics state, split the text
 * with DXLineFormatter, turn each line into character codes in ProcessGlyphs, and place the line
 * with CreateTextMatrix. Each emitted line becomes a TextLineSegment.
 */
#pragma warning disable DX0117
extern alias DevExpressPdf;
using DevExpress.Drawing;
using DevExpress.Drawing.Internal;
using DevExpress.Drawing.Internal.Fonts;
using DevExpress.Pdf;
using DevExpress.Pdf.ContentGeneration;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;
using DevExpressPdf::DevExpress.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.Docs.Pdf.Internal {
	public class TextFragmentFormatter {
		/// <summary>
		/// Divisor that maps 0–255 color channels to the 0–1 range used by PDF colors.
		/// </summary>
		const double ColorToDouble = 255;

		/// <summary>
		/// Returns true as soon as any character falls in one of the inclusive code-point ranges
		/// below, and false for text with none, including empty text. A true result makes the
		/// formatting paths set the right-to-left direction flag.
		/// </summary>
		static bool IsRightToLeftText(string text) {
			foreach(char ch in text) {
				if(ch >= '\u0590' && ch <= '\u05ff')
					return true;
				if(ch >= '\ufb1d' && ch <= '\ufb4f')
					return true;
				if(ch >= '\u0600' && ch <= '\u06ff')
					return true;
				if(ch >= '\u0750' && ch <= '\u077f')
					return true;
				if(ch >= '\ufb50' && ch <= '\ufdff')
					return true;
				if(ch >= '\ufe70' && ch <= '\ufeff')
					return true;
				if(ch >= '\u0700' && ch <= '\u074f')
					return true;
				if(ch >= '\u0780' && ch <= '\u07bf')
					return true;
			}
			return false;
		}

		/// <summary>
		/// Supplies the font used for text that the internal font does not cover.
		/// </summary>
		readonly IPdfExportFontProvider fontProvider;
		readonly IPdfRenderingFontInfoProvider widthProvider;
		/// <summary>
		/// Optional; when null, the fragment's internal font is used as it is.
		/// </summary>
		readonly IDocumentProcessingContext documentProcessingContext;

		public TextFragmentFormatter(IPdfExportFontProvider fontProvider, IPdfRenderingFontInfoProvider widthProvider, IDocumentProcessingContext documentProcessingContext = null) {
			this.fontProvider = fontProvider;
			this.widthProvider = widthProvider;
			this.documentProcessingContext = documentProcessingContext;
		}

		/// <summary>
		/// Returns an empty list for null or empty text. The base matrix has no translation,
		/// because the fragment location is added per line in CreateTextMatrix.
		/// </summary>
		public IReadOnlyList<TextLineSegment> Format(TextFragment fragment) {
			var formattedFragment = new List<TextLineSegment>();
			string text = fragment.Text;
			if(string.IsNullOrEmpty(text))
				return formattedFragment;
			double fontSize = fragment.Font.Size;
			PdfTransformationMatrix baseTransform = BuildTransformationMatrix(0, 0, fragment.RotationAngle, fragment.SkewX, fragment.SkewY, fragment.ScaleX, fragment.ScaleY);
			formattedFragment = FormatWithInternalFont(fragment, fragment.Text, fontSize, baseTransform);
			// When the internal font produced no lines, an all-zero segment is used, so the export
			// path starts at text offset 0, at x 0 and y 0, with line index 0.
			var lastElement = formattedFragment.Count > 0 ? formattedFragment[formattedFragment.Count - 1] : new TextLineSegment(0, 0, 0, 0, 0, 0, 0, 0, default);
			// If the internal lines stop before the text ends, the remainder continues the last
			// line. That line's width becomes the starting x, and its y and line index are reused.
			// Example: a last line covering offsets 0–9 of a 15-character text with width 42 sends
			// characters 10–14 to start at x 42.
			if(lastElement != null && lastElement.OffsetInSource + lastElement.Length < text.Length) {
				List<TextLineSegment> remained = FormatWithExportFont(lastElement.Size, lastElement.OffsetY, lastElement.LineIndex, lastElement.OffsetInSource + lastElement.Length, fragment, fontProvider, GetFontStyle(fragment), fontSize, baseTransform);
				formattedFragment.AddRange(remained);
			}
			return formattedFragment;
		}

		/// <summary>
		/// Returns no lines when no export font exists for the fragment's font name and style. Only
		/// the first line starts at offsetX, and each emitted line moves down by the export font's
		/// line spacing.
		/// </summary>
		List<TextLineSegment> FormatWithExportFont(double offsetX, double offsetY, int lineIndex, int offsetInText, TextFragment textFragment, IPdfExportFontProvider fontManager, DXFontStyle fontStyle, double fontSize, PdfTransformationMatrix baseTransform) {
			string tail = textFragment.Text.Substring(offsetInText);
			var lines = new List<TextLineSegment>();
			PdfExportFont exportFont = fontManager.GetExportFont(textFragment.Font.Name, fontStyle);
			if(exportFont == null)
				return lines;
			GraphicsState graphicsState = SetupGraphicsState(textFragment, exportFont.Font, fontSize);
			PdfExportFontInfo fontInfo = SetupFontInfo(exportFont, graphicsState, fontStyle, tail);

			PdfFontMetricsMetadata metrics = exportFont.Font.GetValidatedMetrics(null);
			double lineSpacing = exportFont.Metrics.GetLineSpacing(fontInfo.FontSize);

			DXStringFormat stringFormat = DXStringFormat.CreateGenericTypographic();
			if(IsRightToLeftText(tail))
				stringFormat.FormatFlags |= DXStringFormatFlags.DirectionRightToLeft;

			PdfLineFormatterFont lineFormatterFont = new PdfLineFormatterFont(fontInfo);
			var formattedLines = DXLineFormatter.FormatLines(tail, options: new(), font: lineFormatterFont, format: stringFormat, kerningMode: DXKerningMode.Normal);
			if(formattedLines != null && formattedLines.Count > 0) {
				double offset = offsetY;
				bool isFirstLine = true;
				// The font and size are set again from the font info, and UpdateFont runs before
				// the loop reads ActualEncoding.
				graphicsState.Font = exportFont.Font;
				graphicsState.FontSize = fontInfo.FontSize;
				exportFont.UpdateFont();
				foreach(DXTextLine line in formattedLines) {
					var codeBytes = ProcessGlyphs(line, exportFont.Font.ActualEncoding, out int startIndex, out int endIndex);
					// Lines that yield no codes advance neither the line index nor the vertical
					// offset.
					if(codeBytes.Length == 0)
						continue;
					double lineWidth = line.GetWidth();
					double x = isFirstLine ? offsetX : 0;
					PdfTransformationMatrix textPosition = CreateTextMatrix(baseTransform, textFragment.Location, x, offset);
					var run = PdfPageContentGlyphRun.Create(graphicsState, textPosition, codeBytes);
					// Metrics are in thousandths of the em; like the internal path's, they are scaled
					// to the font size, e.g. ascent 800 at 10 points becomes 8.
					lines.Add(new TextLineSegment(startIndex, endIndex - startIndex + 1, lineIndex++, x, offset, metrics.Descent * fontInfo.FontSize / 1000, metrics.Ascent * fontInfo.FontSize / 1000, lineWidth, run));
					offset -= lineSpacing;
					isFirstLine = false;
				}
			}
			return lines;
		}

		/// <summary>
		/// Returns no lines when there is no internal font, so Format sends the whole text to the
		/// export path. Only the text before the first character that needs fallback is laid out
		/// here.
		/// </summary>
		List<TextLineSegment> FormatWithInternalFont(TextFragment textFragment, string text, double fontSize, PdfTransformationMatrix baseTransform) {
			PdfFont sourceFont = textFragment.InternalFont;
			PdfFont font = EnsureFontInTargetDocument(sourceFont);
			var fontData = GetFontData(font);
			if(font == null)
				return new List<TextLineSegment>();
			using PdfDocumentFontShaper shaper = new(fontData, null, font);
			// Example: if only the fourth character needs fallback, splitIndex is 3 and firstPart
			// holds the first three characters.
			int splitIndex = GetSplitIndex(shaper, text);
			string firstPart = splitIndex >= 0 ? text.Substring(0, splitIndex) : text;
			string secondPart = splitIndex >= 0 ? text.Substring(splitIndex) : null;
			return FormatWithInternalFont(textFragment, font, firstPart, secondPart, fontSize, baseTransform);
		}

		/// <summary>
		/// Returns the source font unchanged when it is null or no processing context was given;
		/// otherwise it returns the font the context gives for it.
		/// </summary>
		PdfFont EnsureFontInTargetDocument(PdfFont sourceFont) {
			if(sourceFont == null || documentProcessingContext == null)
				return sourceFont;
			return documentProcessingContext.GetFont(sourceFont);
		}

		List<TextLineSegment> FormatWithInternalFont(TextFragment textFragment, PdfFont internalFont, string firstPart, string secondPart, double fontSize, PdfTransformationMatrix baseTransform) {
			var lines = new List<TextLineSegment>();
			IDXLineFormatterFont currentFont = new PdfDocumentLineFormatterFont(internalFont, (float)fontSize, widthProvider);
			GraphicsState graphicsState = SetupGraphicsState(textFragment, internalFont, fontSize);
			PdfFontMetricsMetadata metrics = internalFont.GetValidatedMetrics(widthProvider);
			double lineSpacing = metrics.GetLineSpacing(fontSize);

			DXStringFormat stringFormat = DXStringFormat.CreateGenericTypographic();
			// Trailing spaces count toward line width, which matters because Format starts any
			// export-font remainder at the last line's width.
			stringFormat.FormatFlags |= DXStringFormatFlags.MeasureTrailingSpaces;
			if(IsRightToLeftText(firstPart))
				stringFormat.FormatFlags |= DXStringFormatFlags.DirectionRightToLeft;

			var formattedLines = DXLineFormatter.FormatLines(firstPart, default, currentFont, stringFormat);
			if(formattedLines != null && formattedLines.Count > 0) {
				int lineNumber = 0;
				bool twoBytes = IsTwoByteFont(internalFont);
				double offsetY = 0;
				double[] glyphOffsets = GetGlyphOffsets(textFragment, twoBytes);
				graphicsState.Font = internalFont;
				graphicsState.FontSize = fontSize;
				foreach(DXTextLine line in formattedLines) {
					double lineWidth = line.GetWidth();
					var codeBytes = ProcessGlyphs(line, internalFont.ActualEncoding, out int startIndex, out int endIndex);
					// Skipped lines still advance lineNumber, so line indices can have gaps, while
					// offsetY moves only for emitted lines.
					if(codeBytes.Length != 0) {
						PdfTransformationMatrix textPosition = CreateTextMatrix(baseTransform, textFragment.Location, 0, offsetY);
						var run = PdfPageContentGlyphRun.Create(graphicsState, textPosition, codeBytes, glyphOffsets);
						// Stored glyph offsets go only to the first emitted run, so later runs are
						// created without them.
						glyphOffsets = null;
						lines.Add(new TextLineSegment(startIndex, endIndex - startIndex + 1, lineNumber, 0, offsetY, currentFont.Descent, currentFont.Ascent, lineWidth, run));
						offsetY -= lineSpacing;
					}
					lineNumber++;
				}
			}
			return lines;
		}

		static DXFontStyle GetFontStyle(TextFragment textFragment) {
			// Starts from the font's own style, so a bold or italic font picks its bold or italic face.
			DXFontStyle fontStyle = textFragment.Font.Style;
			if(textFragment.Strikeout)
				fontStyle |= DXFontStyle.Strikeout;
			if(textFragment.Underline)
				fontStyle |= DXFontStyle.Underline;
			return fontStyle;
		}

		/// <summary>
		/// The line offset is passed through the base matrix so that line steps follow the
		/// fragment's scale, skew and rotation; the fragment location is then added. Example: with
		/// scaleX 2 and no rotation or skew, offset (10, -12) becomes (20, -12), and location (100,
		/// 700) gives (120, 688).
		/// </summary>
		static PdfTransformationMatrix CreateTextMatrix(PdfTransformationMatrix baseTransform, PointF location, double offsetX, double offsetY) {
			PdfPoint transformedPoint = baseTransform.Transform(offsetX, offsetY);
			double finalX = location.X + transformedPoint.X;
			double finalY = location.Y + transformedPoint.Y;
			return PdfTransformationMatrix.Translate(baseTransform, finalX, finalY);
		}

		/// <summary>
		/// Returns -1 when there is no shaper or no character needs fallback. CR, LF and the
		/// paragraph separator are never tested.
		/// </summary>
		static int GetSplitIndex(PdfDocumentFontShaper internalShaper, string text) {
			int splitIndex = -1;
			if(internalShaper != null) {
				for(int i = 0; i < text.Length; i++) {
					char ch = text[i];
					if(ch is '\r' or '\n' or '\u2029')
						continue;
					if(internalShaper.IsFallbackNeeded(ch)) {
						splitIndex = i;
						break;
					}
				}
			}
			return splitIndex;
		}

		/// <summary>
		/// Keeps stored offsets only for the unchanged leading part of the text. Identical text
		/// returns them all, while a difference at index 0, or text that extends the default text,
		/// gives null. Example: with default "Hello" and text "Help", the first difference is at 3,
		/// so three offsets are copied, or six for a two-byte font.
		/// </summary>
		static double[] GetGlyphOffsets(TextFragment textFragment, bool twoBytes) {
			if(string.Equals(textFragment.DefaultText, textFragment.Text))
				return textFragment.GlyphRunOffsets;
			int minLength = Math.Min(textFragment.DefaultText.Length, textFragment.Text.Length);
			int index = minLength;
			for(int i = 0; i < minLength; i++) {
				if(textFragment.DefaultText[i] != textFragment.Text[i]) {
					index = i;
					break;
				}
			}
			if(index == 0)
				return null;
			if(index < textFragment.DefaultText.Length) {
				var glyphOffsets = new double[index * (twoBytes ? 2 : 1)];
				Array.Copy(textFragment.GlyphRunOffsets, 0, glyphOffsets, 0, index * (twoBytes ? 2 : 1));
				return glyphOffsets;
			}
			return null;
		}

		/// <summary>
		/// Composes scale, skew and rotation through Multiply, then translates by x and y. Skew
		/// angles become tangents, so 45 degrees on X gives a c entry of about 1.
		/// </summary>
		internal static PdfTransformationMatrix BuildTransformationMatrix(double x, double y, double rotationDegrees, double skewXDegrees, double skewYDegrees, double scaleX, double scaleY) {
			PdfTransformationMatrix matrix = PdfTransformationMatrix.CreateScale(scaleX, scaleY);
			if(skewXDegrees != 0 || skewYDegrees != 0) {
				double skewXRadians = skewXDegrees * Math.PI / 180.0;
				double skewYRadians = skewYDegrees * Math.PI / 180.0;
				double skewXTangent = Math.Tan(skewXRadians);
				double skewYTangent = Math.Tan(skewYRadians);
				var skew = new PdfTransformationMatrix(1, skewYTangent, skewXTangent, 1, 0, 0);
				matrix = PdfTransformationMatrix.Multiply(matrix, skew);
			}
			if(rotationDegrees != 0) {
				matrix = PdfTransformationMatrix.Multiply(matrix, PdfTransformationMatrix.CreateRotate(rotationDegrees));
			}
			matrix = PdfTransformationMatrix.Translate(matrix, x, y);
			return matrix;
		}

		/// <summary>
		/// Fill and stroke both use DeviceRGB with the fragment color scaled to the 0–1 range; for
		/// example, a channel of 51 becomes 0.2. The rendering mode defaults to Fill, and optional
		/// text parameters are copied only when the fragment sets them.
		/// </summary>
		static GraphicsState SetupGraphicsState(TextFragment textFragment, PdfFont font, double fontSize) {
			var graphicsState = new GraphicsState {
				Font = font,
				FontSize = fontSize,
			};
			graphicsState.NonStrokingColorSpace = new PdfDeviceColorSpace(PdfDeviceColorSpaceKind.DeviceRGB);
			graphicsState.NonStrokingColor = new PdfColor(textFragment.Color.R / ColorToDouble, textFragment.Color.G / ColorToDouble, textFragment.Color.B / ColorToDouble);
			graphicsState.StrokingColorSpace = new PdfDeviceColorSpace(PdfDeviceColorSpaceKind.DeviceRGB);
			graphicsState.StrokingColor = new PdfColor(textFragment.Color.R / ColorToDouble, textFragment.Color.G / ColorToDouble, textFragment.Color.B / ColorToDouble);
			graphicsState.TextRenderingMode = textFragment.TextRenderingMode.HasValue ? TextRenderingModeConverter.Default.ConvertBack(textFragment.TextRenderingMode.Value) : PdfTextRenderingMode.Fill;
			if(textFragment.LineWidth != null)
				graphicsState.LineWidth = textFragment.LineWidth;
			if(textFragment.CharacterSpacing != null)
				graphicsState.CharacterSpacing = textFragment.CharacterSpacing;
			if(textFragment.WordSpacing != null)
				graphicsState.WordSpacing = textFragment.WordSpacing;
			if(textFragment.HorizontalScaling != null)
				graphicsState.HorizontalScaling = textFragment.HorizontalScaling;
			if(textFragment.TextRise != null)
				graphicsState.TextRise = textFragment.TextRise;
			if(textFragment.TextLeading != null)
				graphicsState.TextLeading = textFragment.TextLeading;
			return graphicsState;
		}

		/// <summary>
		/// A true result doubles the copied offset count in GetGlyphOffsets.
		/// </summary>
		static bool IsTwoByteFont(PdfFont font) {
			return font is PdfType0Font || font is PdfCIDType0Font || font is PdfCIDType2Font;
		}

		/// <summary>
		/// Prefers OpenType data, then compact font data where that font kind has it, then the
		/// plain font file. Other font kinds and a null font give null.
		/// </summary>
		static byte[] GetFontData(PdfFont pdfFont) {
			if(pdfFont is PdfTrueTypeFont trueTypeFont) {
				return trueTypeFont.OpenTypeFontFileData ?? trueTypeFont.FontFileData;
			}
			if(pdfFont is PdfType1Font type1Font) {
				return type1Font.OpenTypeFontFileData ?? type1Font.CompactFontFileData ?? type1Font.FontFileData;
			}
			if(pdfFont is PdfCIDType0Font cidType0Font) {
				return cidType0Font.OpenTypeFontFileData ?? cidType0Font.CompactFontFileData ?? cidType0Font.FontFileData;
			}
			if(pdfFont is PdfCIDType2Font cidType2Font) {
				return cidType2Font.OpenTypeFontFileData ?? cidType2Font.FontFileData;
			}
			return null;
		}

#pragma warning restore DX0113 // Type is marked as a preview feature.
		/// <summary>
		/// A missing font size in the graphics state falls back to 1, and null text is registered
		/// as empty.
		/// </summary>
		static PdfExportFontInfo SetupFontInfo(PdfExportFont exportFont, GraphicsState graphicsState, DXFontStyle fontStyle, string text) {
			DXFontDecorations decoration = DXFontDecorations.None;
			if((fontStyle & DXFontStyle.Underline) != 0)
				decoration |= DXFontDecorations.Underline;
			if((fontStyle & DXFontStyle.Strikeout) != 0)
				decoration |= DXFontDecorations.Strikeout;
			var info = new PdfExportFontInfo(exportFont, (float)graphicsState.FontSize.GetValueOrDefault(1), decoration);
			info.RegisterSubset(text ?? string.Empty);
			return info;
		}

		/// <summary>
		/// Reports the first and last source indices covered by the line's clusters, or -1 for both
		/// when there are none. Simple encodings get one byte per character, using the full code
		/// point for a surrogate pair, and characters without a code are dropped. An empty result
		/// makes both callers skip the line.
		/// </summary>
		static byte[] ProcessGlyphs(DXTextLine line, PdfEncoding encoding, out int startIndex, out int endIndex) {
			var codeBytes = new List<byte>();
			startIndex = -1;
			endIndex = -1;
			foreach(DXClusterRun run in line) {
				foreach(DXCluster cluster in run.Clusters) {
					if(startIndex == -1) {
						startIndex = cluster.Text.BaseStartIndex;
					}
					endIndex = cluster.Text.BaseStartIndex + cluster.Text.BaseLength - 1;

					if(encoding is PdfSimpleFontEncoding simpleEnc) {
						string clusterText = cluster.Text.GetText();
						for(int idx = 0; idx < clusterText.Length; idx++) {
							int effectiveChar = clusterText[idx];
							if(char.IsHighSurrogate(clusterText[idx])) {
								effectiveChar = char.ConvertToUtf32(clusterText, idx);
							}
							if(simpleEnc.TryGetCharCode(effectiveChar, out byte simpleCode)) {
								codeBytes.Add(simpleCode);
							}
						}
					} else {
						// For multi-byte encodings, embed glyph indices directly into the content stream.
						foreach(DXGlyph glyph in cluster.Glyphs) {
							// Glyph index 0 is dropped; other indices are written high byte first,
							// so 0x0123 gives 0x01 and then 0x23.
							ushort glyphIndex = glyph.Index;
							if(glyphIndex != 0) {
								codeBytes.Add((byte)(glyphIndex >> 8));
								codeBytes.Add((byte)(glyphIndex & 0xFF));
							}
						}
					}
				}
			}
			return codeBytes.ToArray();
		}
	}
}
