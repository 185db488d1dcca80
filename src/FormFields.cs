using System.Collections.Generic;

namespace DevExpress.Docs.Pdf {
    /// <summary>
    /// A form field; its widgets are in the pages' widget collections.
    /// </summary>
    public abstract class FormField {
        protected FormField(string name) {
            Name = name;
        }
        public string Name { get; internal set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }
        public string AlternateName { get; set; }
    }
    public class TextBoxField : FormField {
        public TextBoxField(string name) : base(name) { }
        public string Text { get; set; }
    }
    public class CheckBoxField : FormField {
        public CheckBoxField(string name) : base(name) { }
        /// <summary>
        /// The name of the checked state.
        /// </summary>
        public string OnStateValue { get; set; } = "Yes";
        public bool Checked { get; set; }
    }
    public class RadioGroupField : FormField {
        public RadioGroupField(string name) : base(name) { }
        /// <summary>
        /// The value of the selected item, or null when none is selected.
        /// </summary>
        public string Value { get; set; }
        public bool ShouldGeneratePressedAppearance { get; set; } = true;
    }
    /// <summary>
    /// An item of a list box or combo box: the text shown and the value stored.
    /// </summary>
    public class FormFieldChoiceItem {
        public FormFieldChoiceItem(string text, string exportValue = null) {
            Text = text;
            ExportValue = exportValue ?? text;
        }
        public string Text { get; }
        public string ExportValue { get; }
    }
    public class ListBoxField : FormField {
        public ListBoxField(string name) : base(name) { }
        public List<FormFieldChoiceItem> Items { get; } = new List<FormFieldChoiceItem>();
        /// <summary>
        /// The export values of the selected items.
        /// </summary>
        public List<string> SelectedValues { get; } = new List<string>();
    }
    public class ComboBoxField : FormField {
        public ComboBoxField(string name) : base(name) { }
        public List<FormFieldChoiceItem> Items { get; } = new List<FormFieldChoiceItem>();
        /// <summary>
        /// The selected item's export value, or text typed into an editable combo box.
        /// </summary>
        public string Value { get; set; }
    }
    public class SignatureField : FormField {
        public SignatureField(string name) : base(name) { }
    }
}
