#pragma warning disable DX0117
using System;
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Specialized loader for converting PDF widget annotations to CheckBoxWidget instances.
	/// Handles checkbox widget-specific properties like button style and value strings.
	/// </summary>
	internal class CheckBoxWidgetLoader : BaseWidgetLoader {
		/// <summary>
		/// Creates a CheckBoxWidget instance from a PDF widget annotation.
		/// </summary>
		/// <param name="widgetAnnotation">The PDF widget annotation to convert</param>
		/// <param name="formField">The associated form field</param>
		/// <returns>A CheckBoxWidget instance or null if the widget is not a checkbox</returns>
		public override BaseWidget CreateFromWidgetAnnotation(PdfWidgetAnnotation widgetAnnotation, FormField formField) {
			// Widgets without a field or with a field other than a check box are skipped.
			if(widgetAnnotation?.InteractiveFormField == null)
				return null;
			if(widgetAnnotation.InteractiveFormField.Type != PdfFormFieldType.CheckBox)
				return null;

			var widget = new CheckBoxWidget(formField);

			// Populate all common properties from base widget
			PopulateCommonProperties(widget, widgetAnnotation, formField, widgetAnnotation.Rect);

			// Populate checkbox-specific properties
			PopulateCheckBoxProperties(widget, formField, widgetAnnotation);

			return widget;
		}

		static void PopulateCheckBoxProperties(CheckBoxWidget widget, FormField field, PdfWidgetAnnotation widgetAnnotation) {
			// Without a form field the button style is left at its default.
			if(field == null)
				return;

			// Set checkbox-specific properties
			widget.ButtonStyle = widgetAnnotation.ButtonStyle.HasValue ? FormFieldButtonStyleConverter.Default.ConvertBack(widgetAnnotation.ButtonStyle.Value) : FormFieldButtonStyle.Check;
		}
	}
}
