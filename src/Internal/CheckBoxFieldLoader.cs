#pragma warning disable DX0117
using System;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Specialized loader for converting PDF button form fields to CheckBoxField instances.
	/// Handles checkbox-specific properties like checked state and on-state values.
	/// </summary>
	internal class CheckBoxFieldLoader : BaseFieldLoader {
		/// <summary>
		/// Creates a CheckBoxField instance from a PDF button form field (checkbox).
		/// </summary>
		/// <param name="baseField">The PDF interactive form field to convert</param>
		/// <returns>A CheckBoxField instance or null if the field is not a checkbox</returns>
		public override FormField CreateFromBaseField(PdfInteractiveFormField baseField) {
			// Only check-box fields are accepted; radio groups have a loader of their own.
			if(baseField is not PdfButtonFormField pdfButton || pdfButton.Type != PdfFormFieldType.CheckBox)
				return null;
			var checkboxField = new CheckBoxField(baseField.Name);
			MapFromBaseField(checkboxField, pdfButton);
			return checkboxField;
		}
		void MapFromBaseField(CheckBoxField field, PdfButtonFormField baseField) {
			field.Name = baseField.Name;
			field.ReadOnly = baseField.Flags.HasFlag(PdfInteractiveFormFieldFlags.ReadOnly);
			field.Required = baseField.Flags.HasFlag(PdfInteractiveFormFieldFlags.Required);
			field.AlternateName = baseField.AlternateName;
			// Defaults the on-state name to "Yes" when the field gives none.
			field.OnStateValue = baseField.OnState ?? "Yes";

			string state = baseField.State;
			// Only a missing state or "Off" means unchecked; any other state name counts as
			// checked.
			field.Checked = state != null && state != "Off";
		}
	}
}
