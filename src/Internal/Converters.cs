using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Convert gives the engine's style for a public one; ConvertBack gives the public style for the engine's, as the
	/// widget loaders use it.
	/// </summary>
	internal class FormFieldButtonStyleConverter {
		public static FormFieldButtonStyleConverter Default { get; } = new FormFieldButtonStyleConverter();
		// Both enumerations list the same styles in the same order.
		public PdfAcroFormButtonStyle Convert(FormFieldButtonStyle value) => (PdfAcroFormButtonStyle)value;
		public FormFieldButtonStyle ConvertBack(PdfAcroFormButtonStyle value) => (FormFieldButtonStyle)value;
	}

	/// <summary>
	/// Convert gives the public mode for the engine's; ConvertBack gives the engine's mode for a public one, as the
	/// formatter uses it.
	/// </summary>
	internal class TextRenderingModeConverter {
		public static TextRenderingModeConverter Default { get; } = new TextRenderingModeConverter();
		// Both enumerations number the eight modes of the Tr operator the same way.
		public TextRenderingMode Convert(PdfTextRenderingMode value) => (TextRenderingMode)value;
		public PdfTextRenderingMode ConvertBack(TextRenderingMode value) => (PdfTextRenderingMode)value;
	}
}
