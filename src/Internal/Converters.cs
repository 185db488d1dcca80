using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	// Convert: public to engine; ConvertBack: engine to public.
	internal class FormFieldButtonStyleConverter {
		public static FormFieldButtonStyleConverter Default { get; } = new FormFieldButtonStyleConverter();
		// Both enumerations list the same styles in the same order.
		public PdfAcroFormButtonStyle Convert(FormFieldButtonStyle value) => (PdfAcroFormButtonStyle)value;
		public FormFieldButtonStyle ConvertBack(PdfAcroFormButtonStyle value) => (FormFieldButtonStyle)value;
	}

	// Convert: engine to public; ConvertBack: public to engine.
	internal class TextRenderingModeConverter {
		public static TextRenderingModeConverter Default { get; } = new TextRenderingModeConverter();
		// Both enumerations number the eight modes of the Tr operator the same way.
		public TextRenderingMode Convert(PdfTextRenderingMode value) => (TextRenderingMode)value;
		public PdfTextRenderingMode ConvertBack(TextRenderingMode value) => (PdfTextRenderingMode)value;
	}
}
