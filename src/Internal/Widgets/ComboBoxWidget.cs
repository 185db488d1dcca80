using DevExpress.Pdf;

#nullable enable
namespace DevExpress.Docs.Pdf.Internal.Widgets
{
    /// <summary>
    /// Combo box widget
    /// </summary>
    public class ComboBoxWidget : BaseWidget
    {
        /// <summary>
        /// Editable defaults to false. ValueFormat holds the default value of
        /// PdfAcroFormValueFormat until it is set.
        /// </summary>
        public ComboBoxWidget(FormField formField) : base(formField) { }

        /// <summary>
        /// Gets or sets a value indicating whether the specified widget is editable.
        /// </summary>
        public bool Editable { get; set; }
        /// <summary>
        /// Gets or sets a value format.
        /// </summary>
        public PdfAcroFormValueFormat ValueFormat { get; set; }
    }
}
