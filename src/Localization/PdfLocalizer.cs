/*
 * Supplies localized strings keyed by PdfStringId. The static constructor installs a
 * PdfResLocalizer as the default, which reads the named resource set and is built on a
 * PdfLocalizer whose string table AddStrings fills with the built-in English text. GetString reads
 * through whichever localizer is Active at call time.
 */
using DevExpress.Docs.Pdf.Localization;
using DevExpress.Utils.Localization;
using DevExpress.Utils.Localization.Internal;
using System.Globalization;

namespace DevExpress.Docs.Pdf.Localization {
    public class PdfLocalizer : XtraLocalizer<PdfStringId> {
        void AddStrings() {
            AddString(PdfStringId.MsgUnavailableOperation, "This operation is not available while no document is being loaded.");
        }
        static PdfLocalizer() {
            // Runs once before the type is first used, so Active already holds a localizer when
            // GetString is first called.
            SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<PdfStringId>(CreateDefaultLocalizer()));
        }
        public static XtraLocalizer<PdfStringId> CreateDefaultLocalizer() {
            return new PdfResLocalizer();
        }
        public static XtraLocalizer<PdfStringId> Active { get { return XtraLocalizer<PdfStringId>.Active; } set { XtraLocalizer<PdfStringId>.Active = value; } }
        public static string GetString(PdfStringId id) { return Active.GetLocalizedString(id); }
        public override XtraLocalizer<PdfStringId> CreateResXLocalizer() {
            return new PdfResLocalizer();
        }
        /// <summary>
        /// Follows the current UI culture, so the reported language changes with the thread's
        /// culture.
        /// </summary>
        public override string Language { get { return CultureInfo.CurrentUICulture.Name; } }
        protected override void PopulateStringTable() {
            AddStrings();
        }
    }
    public class PdfResLocalizer : XtraResXLocalizer<PdfStringId> {
        public PdfResLocalizer() : base(new PdfLocalizer()) { }
        protected override System.Resources.ResourceManager CreateResourceManagerCore() {
            return XtraLocalizer.CreateResourceManager<PdfStringId>(this, "DevExpress.Docs.Pdf.LocalizationRes", typeof(PdfStringId));
        }
    }
}
