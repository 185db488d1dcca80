#nullable enable
namespace DevExpress.Docs.Pdf.Internal.Widgets {
    /// <summary>
    /// A checkbox field in a PDF document.
    /// </summary>
    public class CheckBoxWidget : BaseWidget {
        /// <summary>
        /// Gets or sets a button style.
        /// </summary>
        public FormFieldButtonStyle ButtonStyle { get; set; } = FormFieldButtonStyle.Check;
        /// <summary>
        /// Gets or sets a value indicating whether it generates a pressed appearance.
        /// </summary>
        public bool ShouldGeneratePressedAppearance { get; set; } = true;

        /// <summary>
        /// The button style defaults to Check, and a pressed appearance is generated unless it is
        /// turned off.
        /// </summary>
        public CheckBoxWidget(FormField formField) : base(formField) {
        }
    }
}
