/*
 * Keeps public form fields in step with the native interactive form fields of the PDF document
 * model. ProcessFields splits the collection. Fields that already have a native counterpart get
 * their properties written through the processor for their kind, and the rest are gathered and
 * passed to CreateInteractiveFormFields. That step adds the owners of any new widgets found on the
 * document's pages and builds native fields for them. It then records each new pairing in the
 * collection's field map and registers the field in the catalog's interactive form. The processor
 * for each field is chosen by the field's runtime type.
 */
using System;
using System.Collections.Generic;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Pdf;
using DevExpress.Pdf.Native;

namespace DevExpress.Docs.Pdf.DocumentFields {
    internal class FormFieldProcessor {
        readonly PdfDocument document;
        readonly PdfDocumentStateBase documentState;
        /// <summary>
        /// One processor per supported field kind. Both dispatch methods pick from these by type,
        /// and a field of any other type is skipped.
        /// </summary>
        readonly TextBoxFieldProcessor textBoxFieldProcessor;
        readonly CheckBoxFieldProcessor checkBoxFieldProcessor;
        readonly RadioGroupFieldProcessor radioGroupFieldProcessor;
        readonly ListBoxFieldProcessor listBoxFieldProcessor;
        readonly ComboBoxFieldProcessor comboBoxFieldProcessor;
        readonly SignatureFieldProcessor signatureFieldProcessor;

        public FormFieldProcessor(PdfDocument document, PdfDocumentStateBase documentState) {
            this.documentState              = documentState;
            this.document                   = document;
            textBoxFieldProcessor           = new TextBoxFieldProcessor();
            checkBoxFieldProcessor          = new CheckBoxFieldProcessor();
            radioGroupFieldProcessor        = new RadioGroupFieldProcessor();
            listBoxFieldProcessor           = new ListBoxFieldProcessor();
            comboBoxFieldProcessor          = new ComboBoxFieldProcessor();
            signatureFieldProcessor         = new SignatureFieldProcessor();
        }

        /// <summary>
        /// A field with no native field yet is deferred rather than mapped, so that it is built
        /// once, with all its widgets, in CreateInteractiveFormFields. Fields that have a native
        /// field only have their values written onto it.
        /// </summary>
        public void ProcessFields(FormFieldCollection fields, DevExpress.Pdf.PdfDocument documentModel) {
            HashSet<FormField> newFields = new HashSet<FormField>();
            foreach (var field in fields) {
                if (!fields.TryGetBaseField(field, out PdfInteractiveFormField baseField)) {
                    newFields.Add(field);
                    continue;
                }
                MapToBaseField(baseField, field);
            }
            CreateInteractiveFormFields(newFields, fields, documentModel);
        }

        /// <summary>
        /// Types are checked in a fixed order and at most one processor is called. A field matching
        /// none of the types is left unchanged without error.
        /// </summary>
        private void MapToBaseField(PdfInteractiveFormField baseField, FormField field) {
            if (field is TextBoxField)
                textBoxFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
            else if (field is CheckBoxField)
                checkBoxFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
            else if (field is RadioGroupField)
                radioGroupFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
            else if (field is ListBoxField)
                listBoxFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
            else if (field is ComboBoxField)
                comboBoxFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
            else if (field is SignatureField)
                signatureFieldProcessor.MapToBaseField(baseField, field, documentState.FontSearch);
        }

        /// <summary>
        /// Does nothing when either the field set or the model is null. The passed set is modified:
        /// owners of new widgets are added to it. A field that already exists natively but gained a
        /// widget on some page is therefore also processed here.
        /// </summary>
        public void CreateInteractiveFormFields(HashSet<FormField> fields, FormFieldCollection fieldCollection, DevExpress.Pdf.PdfDocument documentModel) {
            if (fields == null || documentModel == null)
                return;
            Dictionary<BaseWidget, PageModel> widgets = GetNewWidgets(document);
            // The HashSet ignores a field that is already present, so a field that is both new and
            // a widget owner is handled once.
            foreach (var widgetPair in widgets) {
                if (!fields.Contains(widgetPair.Key.FormField))
                    fields.Add(widgetPair.Key.FormField);
            }
            foreach (FormField field in fields) {
                // A field that already has its native field gets its new widgets on that one.
                fieldCollection.TryGetBaseField(field, out PdfInteractiveFormField baseField);
                // For a new field baseField is null. Otherwise the processor gets the existing
                // native field along with the full widget map.
                PdfInteractiveFormField formField = CreateAcroFormField(field, widgets, documentModel, baseField);
                // Registration happens only when a different native field comes back. A null
                // result (unsupported type) or the same base field means nothing must be added to
                // the form or the map.
                if(formField != null && formField != baseField) {
                    fieldCollection.UpdateFieldMap(field, formField);
                    documentModel.DocumentCatalog.GetExistingOrCreateNewInteractiveForm().AddInteractiveFormField(formField);
                }
            }
        }

        Dictionary<BaseWidget, PageModel> GetNewWidgets(PdfDocument document) {
            // Keys are widgets and values are the pages that hold them, collected across every
            // page in page order. Dictionary.Add throws if two pages report the same widget
            // instance.
            Dictionary<BaseWidget, PageModel> widgets = new Dictionary<BaseWidget, PageModel>();
            foreach (PageModel page in document.Pages.Models) {
                foreach (BaseWidget widget in page.PublicObject.Widgets.GetNewWidgets()) {
                    widgets.Add(widget, page);
                }
            }
            return widgets;
        }

        /// <summary>
        /// Uses the same type dispatch as MapToBaseField, but returns the processor's result, or
        /// null for any other field type, which the caller then skips.
        /// </summary>
        PdfInteractiveFormField CreateAcroFormField(FormField field, Dictionary<BaseWidget, PageModel> widgets, DevExpress.Pdf.PdfDocument document, PdfInteractiveFormField baseField) {
            if (field is TextBoxField)
                return textBoxFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            if (field is CheckBoxField)
                return checkBoxFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            if (field is RadioGroupField)
                return radioGroupFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            if (field is ListBoxField)
                return listBoxFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            if (field is ComboBoxField)
                return comboBoxFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            if (field is SignatureField)
                return signatureFieldProcessor.CreateFormField(field, widgets, documentState.FontSearch, document, baseField);
            return null;
        }
    }
}
