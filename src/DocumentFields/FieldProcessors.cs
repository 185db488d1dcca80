/*
 * Turns the library's own form fields and their widgets into native PDF form fields and widget
 * annotations. CreateFormField builds a native field only when none is passed in, adds one
 * annotation for each of the field's widgets to both the page and the native field, and then
 * copies flags and value through MapToBaseField. Each subclass supplies the native field kind
 * through CreateBaseField, writes its value through MapValue and may add per-widget settings
 * through MapWidget. Each widget is mapped to its annotation once written, so a later save does
 * not treat it as new.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing.GDI;
using DevExpress.Pdf.Native;

namespace DevExpress.Docs.Pdf.DocumentFields {
    // A new field gets a widget annotation for each new widget, on that widget's page.
    internal abstract class BaseFieldProcessor {
        /// <summary>
        /// Runs after the widgets are attached, so a MapValue that walks the native field's widgets
        /// also sees the ones just added.
        /// </summary>
        public void MapToBaseField(PdfInteractiveFormField baseField, FormField field, PdfFontSearch fontSearch) {
            baseField.AlternateName = field.AlternateName;
            // SetFlag clears as well as sets, so a field read from a file as read-only loses that
            // bit when ReadOnly is now false. All other flag bits are kept.
            baseField.Flags = SetFlag(SetFlag(baseField.Flags, PdfInteractiveFormFieldFlags.ReadOnly, field.ReadOnly), PdfInteractiveFormFieldFlags.Required, field.Required);
            MapValue(baseField, field);
        }

        // A field that has its native field already passes it in, to get only its new widgets.
        public PdfInteractiveFormField CreateFormField(FormField field, Dictionary<BaseWidget, PageModel> widgets, PdfFontSearch fontSearch, DevExpress.Pdf.PdfDocument document, PdfInteractiveFormField baseField) {
            // The new native field takes the field's name.
            baseField ??= CreateBaseField(field);
            // The dictionary may hold widgets of several fields, so only those pointing at this
            // field are used. A field with none here still gets its flags and value below.
            foreach(KeyValuePair<BaseWidget, PageModel> pair in widgets.Where(pair => pair.Key.FormField == field)) {
                BaseWidget widget = pair.Key;
                var page = (PdfPage)pair.Value.InnerObject;
                // Print and ReadOnly are set when true, and Hidden when Visible is false; for
                // example Print true and Visible false gives Print|Hidden. Rotation is truncated
                // to an int. Dashed, Beveled and Inset map to D, B and I, and any other style is
                // written as solid S.
                var annotation = new PdfWidgetAnnotation(page, baseField, widget.Bounds.ToPdfRectangle()) {
                    Flags = (widget.Print ? PdfAnnotationFlags.Print : PdfAnnotationFlags.None) | (widget.Visible ? PdfAnnotationFlags.None : PdfAnnotationFlags.Hidden) | (widget.ReadOnly ? PdfAnnotationFlags.ReadOnly : PdfAnnotationFlags.None),
                    AppearanceCharacteristics = new PdfWidgetAppearanceCharacteristics { RotationAngle = (int)widget.RotationAngle, BackgroundColor = ToPdfColor(widget.BackgroundColor), BorderColor = ToPdfColor(widget.BorderColor) },
                    BorderWidth = widget.BorderWidth,
                    BorderStyle = new PdfAnnotationBorderStyle(widget.BorderStyle switch { FormFieldBorderStyle.Dashed => "D", FormFieldBorderStyle.Beveled => "B", FormFieldBorderStyle.Inset => "I", _ => "S" })
                };
                // Runs before the annotation is listed, so kind-specific settings such as a radio
                // item's on state are already in place.
                MapWidget(annotation, widget, field);
                // The annotation is listed both on the page and on the native field.
                page.Widgets.Add(annotation);
                baseField.Widgets.Add(annotation);
                // The field takes alignment and font from its widgets.
                baseField.TextJustification = widget.TextAlignment switch { FormFieldTextAlignment.Center => PdfTextJustification.Center, FormFieldTextAlignment.Far => PdfTextJustification.Right, _ => PdfTextJustification.Left };
                // Bold alone gives "Bold", Bold with Italic gives "BoldItalic", and neither gives
                // an empty string.
                string style = (widget.FontStyle.HasFlag(DXFontStyle.Bold) ? "Bold" : string.Empty) + (widget.FontStyle.HasFlag(DXFontStyle.Italic) ? "Italic" : string.Empty);
                string family = widget.FontFamily.Length > 0 ? widget.FontFamily : "Helvetica";
                // Gives a name such as "Arial,BoldItalic", or the bare family when there is no
                // style. Because this runs per widget, the last widget of the field decides the
                // field's justification and text state.
                baseField.TextState = new PdfAppearanceTextParameters(style.Length > 0 ? family + "," + style : family, widget.FontSize, ToPdfColor(widget.ForeColor));
                // Mapped now, the widget is not new on the next save.
                pair.Value.PublicObject.Widgets.UpdateWidgetMap(widget, annotation);
            }
            // Runs once, after every widget, whether or not any were added.
            MapToBaseField(baseField, field, fontSearch);
            return baseField;
        }

        /// <summary>
        /// Must return the native field of the right kind, since MapValue and MapWidget cast to it.
        /// </summary>
        protected abstract PdfInteractiveFormField CreateBaseField(FormField field);
        protected abstract void MapValue(PdfInteractiveFormField baseField, FormField field);
        /// <summary>
        /// Runs before the annotation is added to the page and the field; the default adds nothing.
        /// </summary>
        protected virtual void MapWidget(PdfWidgetAnnotation annotation, BaseWidget widget, FormField field) { }

        /// <summary>
        /// With flags ReadOnly|Required, the ReadOnly flag and false, this returns Required alone.
        /// </summary>
        static PdfInteractiveFormFieldFlags SetFlag(PdfInteractiveFormFieldFlags flags, PdfInteractiveFormFieldFlags flag, bool value) => value ? flags | flag : flags & ~flag;

        // An empty colour means no colour.
        static PdfColor ToPdfColor(Color color) => color.IsEmpty ? null : new PdfColor(color.R / 255.0, color.G / 255.0, color.B / 255.0);
    }

    /// <summary>
    /// Text boxes become native text fields that carry the text as their value.
    /// </summary>
    internal class TextBoxFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfTextFormField(field.Name);
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) {
            ((PdfTextFormField)baseField).Text = ((TextBoxField)field).Text;
        }
    }

    /// <summary>
    /// Check boxes become native check-box buttons.
    /// </summary>
    internal class CheckBoxFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfButtonFormField(PdfFormFieldType.CheckBox, field.Name);
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) {
            var checkBox = (CheckBoxField)field;
            var button = (PdfButtonFormField)baseField;
            button.OnState = checkBox.OnStateValue;
            // An unchecked box is written with state "Off", and a checked one with its own
            // on-state name.
            button.State = checkBox.Checked ? checkBox.OnStateValue : "Off";
            // Every widget of the button gets the same on state, including those already in the
            // file, so they switch together.
            foreach(PdfWidgetAnnotation widget in button.Widgets)
                widget.OnState = checkBox.OnStateValue;
        }
        protected override void MapWidget(PdfWidgetAnnotation annotation, BaseWidget widget, FormField field) {
            // Only check-box widgets carry a button style; other widget types keep the
            // annotation's default.
            if(widget is CheckBoxWidget checkBox)
                annotation.ButtonStyle = FormFieldButtonStyleConverter.Default.Convert(checkBox.ButtonStyle);
        }
    }

    /// <summary>
    /// Radio groups become a single native radio button field, and each item widget becomes one of
    /// its annotations.
    /// </summary>
    internal class RadioGroupFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfButtonFormField(PdfFormFieldType.RadioGroup, field.Name);
        /// <summary>
        /// A null value is written as "Off", so no item is selected.
        /// </summary>
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) {
            ((PdfButtonFormField)baseField).State = ((RadioGroupField)field).Value ?? "Off";
        }
        protected override void MapWidget(PdfWidgetAnnotation annotation, BaseWidget widget, FormField field) {
            if(widget is RadioGroupItemWidget item) {
                // Each item's annotation is on under its own value, so the field state selects the
                // item whose value matches.
                annotation.OnState = item.Value;
                annotation.ButtonStyle = FormFieldButtonStyleConverter.Default.Convert(item.ButtonStyle);
            }
        }
    }

    /// <summary>
    /// List boxes become native list-box choice fields.
    /// </summary>
    internal class ListBoxFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfChoiceFormField(PdfFormFieldType.ListBox, field.Name);
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) {
            var listBox = (ListBoxField)field;
            MapChoices((PdfChoiceFormField)baseField, listBox.Items, listBox.SelectedValues);
        }
        /// <summary>
        /// Replaces the options and the selection wholesale, with no merging. Options are written
        /// as (export value, text) pairs, and selected values are copied as given without being
        /// checked against the options.
        /// </summary>
        internal static void MapChoices(PdfChoiceFormField choice, List<FormFieldChoiceItem> items, IEnumerable<string> selectedValues) {
            choice.Options.Clear();
            choice.Options.AddRange(items.Select(item => (item.ExportValue, item.Text)));
            choice.SelectedValues.Clear();
            choice.SelectedValues.AddRange(selectedValues);
        }
    }

    /// <summary>
    /// Combo boxes become native combo-box choice fields.
    /// </summary>
    internal class ComboBoxFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfChoiceFormField(PdfFormFieldType.ComboBox, field.Name);
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) {
            var comboBox = (ComboBoxField)field;
            // A combo box holds at most one value, so the selection is either empty or that single
            // value.
            ListBoxFieldProcessor.MapChoices((PdfChoiceFormField)baseField, comboBox.Items, comboBox.Value == null ? new string[0] : new[] { comboBox.Value });
        }
        protected override void MapWidget(PdfWidgetAnnotation annotation, BaseWidget widget, FormField field) {
            // Any editable combo widget sets Edit on the whole field, and nothing in this
            // processor clears it again.
            if(widget is ComboBoxWidget { Editable: true })
                annotation.InteractiveFormField.Flags |= PdfInteractiveFormFieldFlags.Edit;
        }
    }

    /// <summary>
    /// Signature fields become plain native fields of the signature type.
    /// </summary>
    internal class SignatureFieldProcessor : BaseFieldProcessor {
        protected override PdfInteractiveFormField CreateBaseField(FormField field) => new PdfInteractiveFormField(PdfFormFieldType.Signature, field.Name);
        // A signature field has no value to write.
        protected override void MapValue(PdfInteractiveFormField baseField, FormField field) { }
    }
}
