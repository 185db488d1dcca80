/*
 * Turns the engine's form fields, as read from a file, into the public field classes. A shared
 * base checks the engine field's type, lets a subclass build the field with its value, and then
 * copies the read-only and required flags and the alternate name onto it. A null field or a field
 * of another type gives null, which the document's reading constructor skips. The list box and
 * combo box loaders share one mapping of options to choice items.
 */
#pragma warning disable DX0117
using System.Collections.Generic;
using System.Linq;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal {
	// Each loader takes only engine fields of its own type.
	internal abstract class TypedFieldLoader : BaseFieldLoader {
		readonly PdfFormFieldType type;
		protected TypedFieldLoader(PdfFormFieldType type) {
			this.type = type;
		}
		public override FormField CreateFromBaseField(PdfInteractiveFormField baseField) {
			// The check is null-conditional, so a null engine field compares as not equal and also
			// returns null.
			if(baseField?.Type != type)
				return null;
			FormField field = CreateField(baseField);
			field.ReadOnly = baseField.Flags.HasFlag(PdfInteractiveFormFieldFlags.ReadOnly);
			field.Required = baseField.Flags.HasFlag(PdfInteractiveFormFieldFlags.Required);
			field.AlternateName = baseField.AlternateName;
			return field;
		}
		protected abstract FormField CreateField(PdfInteractiveFormField baseField);
	}

	internal class TextBoxFieldLoader : TypedFieldLoader {
		public TextBoxFieldLoader() : base(PdfFormFieldType.Text) { }
		protected override FormField CreateField(PdfInteractiveFormField baseField) {
			// An engine field that is not a text field leaves Text null.
			return new TextBoxField(baseField.Name) { Text = (baseField as PdfTextFormField)?.Text };
		}
	}

	internal class RadioGroupFieldLoader : TypedFieldLoader {
		public RadioGroupFieldLoader() : base(PdfFormFieldType.RadioGroup) { }
		protected override FormField CreateField(PdfInteractiveFormField baseField) {
			// The Off state means no item is selected.
			string state = (baseField as PdfButtonFormField)?.State;
			// A state such as "Choice1" becomes the Value "Choice1", while "Off" and a missing
			// state both give a null Value.
			return new RadioGroupField(baseField.Name) { Value = state == "Off" ? null : state };
		}
	}

	internal class ListBoxFieldLoader : TypedFieldLoader {
		public ListBoxFieldLoader() : base(PdfFormFieldType.ListBox) { }
		protected override FormField CreateField(PdfInteractiveFormField baseField) {
			var field = new ListBoxField(baseField.Name);
			if(baseField is PdfChoiceFormField choice) {
				field.Items.AddRange(Items(choice));
				// The engine's selected export values are copied as they are; they are not checked
				// against Items.
				field.SelectedValues.AddRange(choice.SelectedValues);
			}
			return field;
		}
		internal static IEnumerable<FormFieldChoiceItem> Items(PdfChoiceFormField choice) {
			// Each option keeps its text and export value, and a null export value falls back to
			// the text in the item's constructor.
			return choice.Options.Select(option => new FormFieldChoiceItem(option.Text, option.ExportValue));
		}
	}

	internal class ComboBoxFieldLoader : TypedFieldLoader {
		public ComboBoxFieldLoader() : base(PdfFormFieldType.ComboBox) { }
		protected override FormField CreateField(PdfInteractiveFormField baseField) {
			var field = new ComboBoxField(baseField.Name);
			if(baseField is PdfChoiceFormField choice) {
				field.Items.AddRange(ListBoxFieldLoader.Items(choice));
				// Only the first selected value is kept, and no selection gives null.
				field.Value = choice.SelectedValues.FirstOrDefault();
			}
			return field;
		}
	}

	internal class SignatureFieldLoader : TypedFieldLoader {
		public SignatureFieldLoader() : base(PdfFormFieldType.Signature) { }
		protected override FormField CreateField(PdfInteractiveFormField baseField) => new SignatureField(baseField.Name);
	}
}
