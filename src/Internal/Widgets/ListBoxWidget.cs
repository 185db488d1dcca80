#nullable enable
namespace DevExpress.Docs.Pdf.Internal.Widgets
{
    /// <summary>
    /// List box widget
    /// </summary>
    public class ListBoxWidget : BaseWidget
    {
        /// <summary>
        /// Adds no members beyond those of BaseWidget.
        /// </summary>
        public ListBoxWidget(FormField formField) : base(formField) { }
    }
}
