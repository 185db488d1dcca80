#pragma warning disable DX0117
using System;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	/// <summary>
	/// Base class for loading widgets from PDF widget annotations.
	/// </summary>
	internal abstract class BaseWidgetLoader {
		/// <summary>
		/// Creates a BaseWidget instance from a PDF widget annotation.
		/// Override this method in derived classes to implement specific conversion logic.
		/// </summary>
		/// <param name="widgetAnnotation">The PDF widget annotation to convert</param>
		/// <param name="formField">The associated form field</param>
		/// <returns>A BaseWidget instance or null if the widget type is not supported</returns>
		public virtual BaseWidget CreateFromWidgetAnnotation(PdfWidgetAnnotation widgetAnnotation, FormField formField) {
			return null;
		}

		protected static void PopulateCommonProperties(BaseWidget widget, PdfWidgetAnnotation widgetAnnotation, FormField formField, PdfRectangle rect) {
			// Widgets without a field, or whose field has no name, get one built from the annotation's object number.
			widget.FieldName = formField?.Name ?? $"Widget_{widgetAnnotation.ObjectNumber}";
			widget.ReadOnly = widgetAnnotation.Flags.HasFlag(PdfAnnotationFlags.ReadOnly);
			widget.Visible = !widgetAnnotation.Flags.HasFlag(PdfAnnotationFlags.Hidden);
			widget.Print = widgetAnnotation.Flags.HasFlag(PdfAnnotationFlags.Print);
			// Bounds keep PDF coordinates, so Y is the bottom edge, not the top.
			widget.Bounds = new RectangleF((float)rect.Left, (float)rect.Bottom, (float)rect.Width, (float)rect.Height);
			widget.RotationAngle = widgetAnnotation.AppearanceCharacteristics?.RotationAngle ?? 0;
			widget.ToolTip = widgetAnnotation.InteractiveFormField?.AlternateName;

			// Set colors from appearance characteristics
			if(widgetAnnotation.AppearanceCharacteristics != null) {
				widget.BackgroundColor = PdfColorsConverter.ConvertToColor(widgetAnnotation.AppearanceCharacteristics.BackgroundColor);
				widget.BorderColor = PdfColorsConverter.ConvertToColor(widgetAnnotation.AppearanceCharacteristics.BorderColor);
			}

			widget.BorderWidth = widgetAnnotation.BorderWidth;

			if(widgetAnnotation.BorderStyle != null) {
				widget.BorderStyle = ConvertBorderStyle(widgetAnnotation.BorderStyle.StyleName);
			}

			// Set text alignment and font properties from form field
			if(widgetAnnotation.InteractiveFormField != null) {
				widget.TextAlignment = ConvertTextJustification(widgetAnnotation.InteractiveFormField.TextJustification);

				// Set font properties from text state
				var textState = widgetAnnotation.InteractiveFormField.TextState;
				if(textState != null) {
					widget.FontSize = textState.FontSize;
					widget.ForeColor = PdfColorsConverter.ConvertToColor(textState.FontColor);
					widget.FontFamily = textState.GetFontName() ?? string.Empty;
					widget.FontStyle = GetFontStyle(textState);
				}
			}
		}

		static FormFieldTextAlignment ConvertTextJustification(PdfTextJustification justification) {
			return justification switch {
				PdfTextJustification.Center => FormFieldTextAlignment.Center,
				PdfTextJustification.Right => FormFieldTextAlignment.Far,
				_ => FormFieldTextAlignment.Near
			};
		}

		static DXFontStyle GetFontStyle(PdfAppearanceTextParameters textState) {
			bool isBold = textState.GetFontBold();
			bool isItalic = textState.GetFontItalic();
			if(isBold)
				return isItalic ? DXFontStyle.Bold | DXFontStyle.Italic : DXFontStyle.Bold;
			if(isItalic)
				return DXFontStyle.Italic;
			return DXFontStyle.Regular;
		}

		static FormFieldBorderStyle ConvertBorderStyle(string styleName) {
			return styleName switch {
				"D" => FormFieldBorderStyle.Dashed,
				"B" => FormFieldBorderStyle.Beveled,
				"I" => FormFieldBorderStyle.Inset,
				_ => FormFieldBorderStyle.Solid
			};
		}
	}
}
