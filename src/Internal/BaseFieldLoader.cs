#pragma warning disable DX0117
using DevExpress.Pdf;
using DevExpress.Pdf.ContentGeneration;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Base class for loading form fields from PDF interactive form fields.
	/// </summary>
	internal class BaseFieldLoader {
		/// <summary>
		/// Creates a FormField instance from a PDF interactive form field.
		/// Override this method in derived classes to implement specific conversion logic.
		/// </summary>
		/// <param name="baseField">The PDF interactive form field to convert</param>
		/// <returns>A FormField instance or null if the field type is not supported</returns>
		public virtual FormField CreateFromBaseField(PdfInteractiveFormField baseField) {
			return null;
		}
	}
}
