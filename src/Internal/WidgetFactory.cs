/*
 * Builds public widget objects from native widget annotations. It picks a loader keyed on the
 * annotation's form field type and hands it the matching public form field.
 */
using System;
using System.Collections.Generic;
using DevExpress.Drawing;
using DevExpress.Pdf;
using DevExpress.Pdf.Native;

namespace DevExpress.Docs.Pdf.Internal {
    public class WidgetFactory {
        /// <summary>
        /// One loader per field type. RegisterLoader assigns through the indexer, so registering a
        /// type again replaces its loader instead of throwing.
        /// </summary>
        readonly Dictionary<PdfFormFieldType, BaseWidgetLoader> loaders = new Dictionary<PdfFormFieldType, BaseWidgetLoader>();
        public WidgetFactory() {
            RegisterDefaultLoaders();
        }
        void RegisterDefaultLoaders() {
            RegisterLoader(PdfFormFieldType.Text, new TextBoxWidgetLoader());
            RegisterLoader(PdfFormFieldType.CheckBox, new CheckBoxWidgetLoader());
            RegisterLoader(PdfFormFieldType.RadioGroup, new RadioGroupItemWidgetLoader());
            RegisterLoader(PdfFormFieldType.ListBox, new ListBoxWidgetLoader());
            RegisterLoader(PdfFormFieldType.ComboBox, new ComboBoxWidgetLoader());
            RegisterLoader(PdfFormFieldType.Signature, new SignatureWidgetLoader());
        }
        void RegisterLoader(PdfFormFieldType type, BaseWidgetLoader widgetLoader) {
            loaders[type] = widgetLoader;
        }
        /// <summary>
        /// Returns null when the annotation or its native field is null, or when no loader is
        /// registered for the field type. A native field with no public counterpart in
        /// document.Fields is passed to the loader as null.
        /// </summary>
        public BaseWidget CreateWidget(PdfWidgetAnnotation widgetAnnotation, PdfDocument document) {
            if(widgetAnnotation?.InteractiveFormField == null)
                return null;
            BaseWidget widget = null;
            loaders.TryGetValue(widgetAnnotation.InteractiveFormField.Type, out BaseWidgetLoader loader);
            FormField field = document.Fields.TryGetField(widgetAnnotation.InteractiveFormField, out var formField) ? formField : null;
            if(loader != null)
                widget = loader.CreateFromWidgetAnnotation(widgetAnnotation, field);
            return widget;
        }
    }
}
