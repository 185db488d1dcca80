/*
 * Turns a page's engine content elements into public fragments the first time a page's elements
 * are read. Text runs and images become editable fragments that keep their engine element.
 * Compatibility sections and marked-content sections go to their own loaders, and everything else
 * is wrapped unchanged. The values read from each element's matrix and graphics state are the ones
 * the fragment processors use to write the content back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;

namespace DevExpress.Docs.Pdf.Internal {
	internal static class PageElementLoader {
		static readonly TextElementLoader textLoader = new TextElementLoader();
		static readonly ImageElementLoader imageLoader = new ImageElementLoader();
		static readonly BeginCompatibilityGroupElementLoader compatibilityGroupLoader = new BeginCompatibilityGroupElementLoader();
		static readonly BeginMarkedContentElementLoader markedContentLoader = new BeginMarkedContentElementLoader();

		public static List<PageFragment> LoadPageElements(PdfPage page, PdfProcessingBackend backend) {
			var fragments = new List<PageFragment>();
			// Elements are read in content order, which keeps the page's painting order; each
			// element may yield several fragments.
			foreach(IPdfPageContentElement element in page.ContentElements)
				fragments.AddRange(LoadElement(element, backend, page.ContentElements));
			return fragments;
		}

		internal static IList<PageFragment> LoadElement(IPdfPageContentElement element, PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements) {
			return element switch {
				PdfPageContentTextElement text => textLoader.LoadElements(text, backend, allElements),
				PdfPageContentImageElement image => imageLoader.LoadElements(image, backend, allElements),
				PdfPageContentMarkerElement { Operator: "BX" } => compatibilityGroupLoader.LoadElements(element, backend, allElements),
				PdfPageContentMarkerElement { Operator: "BMC" or "BDC" } => markedContentLoader.LoadElements(element, backend, allElements),
				// Section ends, paths, shadings and inline images are kept as they are.
				_ => new List<PageFragment> { new UnknownFragment { Element = element } }
			};
		}
	}

	// The glyph advances are kept so unchanged text keeps its positions.
	internal class TextElementLoader : IPageElementLoader<PdfPageContentTextElement> {
		public IList<PageFragment> LoadElements(PdfPageContentTextElement element, PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements) {
			PdfPageContentGlyphRun run = element.GlyphRun;
			GraphicsState state = run.GraphicsState;
			PdfTransformationMatrix matrix = run.Matrix;
			// Each glyph's character code is mapped through the font to Unicode, and the pieces
			// are joined into one string.
			string text = string.Concat(run.Glyphs.Select(glyph => state.Font.GetCharacterUnicode(glyph.CharCode)));
			var fragment = new TextFragment {
				Text = text,
				DefaultText = text,
				Font = new DXFont(state.Font.BaseFont, (float)state.FontSize.GetValueOrDefault(1)),
				Color = PdfColorsConverter.ConvertToColor(state.NonStrokingColor),
				Location = new PointF((float)matrix.E, (float)matrix.F),
				RotationAngle = GetRotationAngle(matrix),
				ScaleX = Math.Sqrt(matrix.A * matrix.A + matrix.B * matrix.B),
				ScaleY = Math.Sqrt(matrix.C * matrix.C + matrix.D * matrix.D),
				TextRenderingMode = TextRenderingModeConverter.Default.Convert(state.TextRenderingMode),
				LineWidth = state.LineWidth,
				CharacterSpacing = state.CharacterSpacing,
				WordSpacing = state.WordSpacing,
				HorizontalScaling = state.HorizontalScaling,
				TextRise = state.TextRise,
				TextLeading = state.TextLeading,
				InternalFont = state.Font,
				InternalElement = element,
				// A two-byte font's offsets stand one per byte, the glyph's on its first.
				GlyphRunOffsets = run.Glyphs.SelectMany(glyph => state.Font is PdfType0Font ? new[] { glyph.Delta.X, 0 } : new[] { glyph.Delta.X }).ToArray()
			};
			return new List<PageFragment> { fragment };
		}

		// Counter-clockwise, in degrees from -180 to 180.
		internal static double GetRotationAngle(PdfTransformationMatrix matrix) {
			// Example: A = 0 and B = 1 give 90, and A = -1 and B = 0 give 180.
			return Math.Atan2(matrix.B, matrix.A) * 180 / Math.PI;
		}
	}

	// Bounds has the image's size at its location, before rotation.
	internal class ImageElementLoader : IPageElementLoader<PdfPageContentImageElement> {
		public IList<PageFragment> LoadElements(PdfPageContentImageElement element, PdfProcessingBackend backend, IList<IPdfPageContentElement> allElements) {
			PdfTransformationMatrix matrix = element.Matrix;
			var location = new PointF((float)matrix.E, (float)matrix.F);
			// An image is painted in a unit square mapped by the matrix, so the column lengths are
			// the painted width and height; A = 200 and D = 100 give a 200 by 100 box.
			var size = new SizeF((float)Math.Sqrt(matrix.A * matrix.A + matrix.B * matrix.B), (float)Math.Sqrt(matrix.C * matrix.C + matrix.D * matrix.D));
			// An XObject that is not a PdfImage gives null for both Image and InternalImage.
			var image = element.Image as PdfImage;
			// Image is set first: setting it drops the engine image.
			var fragment = new ImageFragment {
				Image = image?.Image,
				InternalImage = image,
				InternalElement = element,
				Bounds = new RectangleF(location, size),
				Location = location,
				RotationAngle = TextElementLoader.GetRotationAngle(matrix)
			};
			return new List<PageFragment> { fragment };
		}
	}
}
