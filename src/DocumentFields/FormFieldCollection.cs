/*
 * Keeps form fields in order and links each one both ways to its native PDF field, and by Name to
 * itself. AddField fills all three maps and the list, UpdateFieldMap relinks a field already
 * listed, and removal through the base collection clears the maps again in OnItemRemoved.
 */
using DevExpress.Pdf;
using System.Collections.Generic;

namespace DevExpress.Docs.Pdf.DocumentFields {
    public class FormFieldCollection : ObjectCollectionBase<FormField> {
        readonly Dictionary<FormField, PdfInteractiveFormField> fieldMap = new Dictionary<FormField, PdfInteractiveFormField>();
        readonly Dictionary<PdfInteractiveFormField, FormField> pdfFieldMap = new Dictionary<PdfInteractiveFormField, FormField>();
        readonly Dictionary<string, FormField> nameMap = new Dictionary<string, FormField>();
        internal void AddField(FormField field, PdfInteractiveFormField pdfField) {
            fieldMap.Add(field, pdfField);
            pdfFieldMap.Add(pdfField, field);
            // Dictionary.Add throws on a repeated key, so a field whose name is already taken is
            // rejected here before it reaches the list.
            nameMap.Add(field.Name, field);
            AddInternal(field);
        }
        internal bool TryGetBaseField(FormField field, out PdfInteractiveFormField baseField) {
            return fieldMap.TryGetValue(field, out baseField);
        }
        internal void UpdateFieldMap(FormField field, PdfInteractiveFormField pdfField) {
            fieldMap[field] = pdfField;
            pdfFieldMap.Add(pdfField, field);
            nameMap.Add(field.Name, field);
        }
        internal bool TryGetField(PdfInteractiveFormField pdfField, out FormField field) {
            bool found = pdfFieldMap.TryGetValue(pdfField, out field);
            // When the native field itself has no entry, its direct parent is tried, one level
            // only.
            if(!found && pdfField.Parent != null)
                found = pdfFieldMap.TryGetValue(pdfField.Parent, out field);
            return found;
        }
        protected override void OnItemRemoved(int index, FormField item) {
            base.OnItemRemoved(index, item);
            if(fieldMap.TryGetValue(item, out PdfInteractiveFormField pdfField))
                pdfFieldMap.Remove(pdfField);
            fieldMap.Remove(item);
            nameMap.Remove(item.Name);
        }
        /// <summary>
        /// Returns null instead of throwing when no field has that name.
        /// </summary>
        public FormField this[string name] => nameMap.TryGetValue(name, out FormField field) ? field : null;
    }
}
