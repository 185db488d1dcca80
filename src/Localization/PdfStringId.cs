/*
 * Identifiers for localized strings; MsgUnavailableOperation has value 0.
 */
namespace DevExpress.Docs.Pdf.Localization {
    public enum PdfStringId : int {
        MsgUnavailableOperation = 0
    }
}
