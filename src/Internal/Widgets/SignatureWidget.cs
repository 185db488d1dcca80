/*
 * Widget type for signature form fields; it only passes its FormField to BaseWidget.
 */
#nullable enable
namespace DevExpress.Docs.Pdf.Internal.Widgets {
    /// <summary>
    /// Signature widget.
    /// </summary>
    public class SignatureWidget : BaseWidget {
        public SignatureWidget(FormField formField) : base(formField) { }
    }
}
