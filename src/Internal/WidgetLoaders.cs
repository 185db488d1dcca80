/*
 * Builds public widgets from a read page's widget annotations. The shared base checks that the
 * annotation's field has the loader's type and lets the subclass create a widget bound to the
 * already loaded public field. It then fills in the common properties from the annotation's
 * rectangle. A null annotation, an annotation without a field, or a field of another type gives
 * null, which the document's reading constructor skips.
 */
#pragma warning disable DX0117
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	// Each loader takes only widgets whose field has its own type.
	internal abstract class TypedWidgetLoader : BaseWidgetLoader {
		readonly PdfFormFieldType type;
		protected TypedWidgetLoader(PdfFormFieldType type) {
			this.type = type;
		}
		public override BaseWidget CreateFromWidgetAnnotation(PdfWidgetAnnotation widgetAnnotation, FormField formField) {
			if(widgetAnnotation?.InteractiveFormField?.Type != type)
				return null;
			// The subclass builds the widget first, so the common properties are set on the
			// concrete widget.
			BaseWidget widget = CreateWidget(widgetAnnotation, formField);
			PopulateCommonProperties(widget, widgetAnnotation, formField, widgetAnnotation.Rect);
			return widget;
		}
		protected abstract BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField);
	}

	internal class TextBoxWidgetLoader : TypedWidgetLoader {
		public TextBoxWidgetLoader() : base(PdfFormFieldType.Text) { }
		protected override BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField) => new TextBoxWidget(formField);
	}

	internal class RadioGroupItemWidgetLoader : TypedWidgetLoader {
		public RadioGroupItemWidgetLoader() : base(PdfFormFieldType.RadioGroup) { }
		protected override BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField) {
			// The item's value is its widget's on state; without a button style it is drawn as a circle.
			return new RadioGroupItemWidget(formField as RadioGroupField, widgetAnnotation.OnState ?? string.Empty, default) {
				ButtonStyle = widgetAnnotation.ButtonStyle.HasValue ? FormFieldButtonStyleConverter.Default.ConvertBack(widgetAnnotation.ButtonStyle.Value) : FormFieldButtonStyle.Circle
			};
		}
	}

	internal class ListBoxWidgetLoader : TypedWidgetLoader {
		public ListBoxWidgetLoader() : base(PdfFormFieldType.ListBox) { }
		protected override BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField) => new ListBoxWidget(formField);
	}

	internal class ComboBoxWidgetLoader : TypedWidgetLoader {
		public ComboBoxWidgetLoader() : base(PdfFormFieldType.ComboBox) { }
		protected override BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField) {
			// Editable comes from the Edit flag on the engine field, not on the annotation.
			return new ComboBoxWidget(formField) { Editable = widgetAnnotation.InteractiveFormField.Flags.HasFlag(PdfInteractiveFormFieldFlags.Edit) };
		}
	}

	internal class SignatureWidgetLoader : TypedWidgetLoader {
		public SignatureWidgetLoader() : base(PdfFormFieldType.Signature) { }
		protected override BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, FormField formField) => new SignatureWidget(formField);
	}
}
