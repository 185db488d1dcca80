#nullable enable
namespace DevExpress.Docs.Pdf.Internal.Widgets
{
    /// <summary>
    /// Text box widget.
    /// </summary>
    public class TextBoxWidget : BaseWidget
    {
        /// <summary>
        /// Adds no members beyond those of BaseWidget.
        /// </summary>
        public TextBoxWidget(FormField formField) : base(formField) { }
    }
}
