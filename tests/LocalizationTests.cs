/*
 * Checks that PDF messages come from the assembly's localization resources by default and from
 * whichever localizer is made active. The message is observed through a disposed document, whose
 * later calls throw InvalidOperationException carrying that text. PdfLocalizer.Active is static
 * and shared, so the test saves it and puts it back in a finally block.
 */
using System;
using System.IO;
using System.Resources;
using DevExpress.Docs.Pdf;
using DevExpress.Docs.Pdf.Localization;
using DevExpress.Utils.Localization;
using Xunit;

namespace Docs.Pdf.Tests {
    public class LocalizationTests {
        class GermanLocalizer : XtraLocalizer<PdfStringId> {
            /// <summary>
            /// Returning the instance itself keeps this hand-filled string table in use as the
            /// localizer.
            /// </summary>
            public override XtraLocalizer<PdfStringId> CreateResXLocalizer() => this;
            public override string Language => "de";
            protected override void PopulateStringTable() => AddString(PdfStringId.MsgUnavailableOperation, "Nicht verfügbar.");
        }

        [Fact]
        public void MessagesComeFromTheResourcesOrTheActiveLocalizer() {
            var resources = new ResourceManager("DevExpress.Docs.Pdf.LocalizationRes", typeof(PdfDocument).Assembly);
            Assert.Equal(resources.GetString("MsgUnavailableOperation"), PdfLocalizer.GetString(PdfStringId.MsgUnavailableOperation));
            var document = new PdfDocument();
            // After Dispose, both Save and FindText throw, so each assertion below can read the
            // localized message.
            document.Dispose();
            Assert.Equal(PdfLocalizer.GetString(PdfStringId.MsgUnavailableOperation), Assert.Throws<InvalidOperationException>(() => document.Save(new MemoryStream())).Message);

            XtraLocalizer<PdfStringId> original = PdfLocalizer.Active;
            try {
                PdfLocalizer.Active = new GermanLocalizer();
                Assert.Equal("Nicht verfügbar.", Assert.Throws<InvalidOperationException>(() => document.FindText("x")).Message);
            } finally {
                PdfLocalizer.Active = original;
            }
        }
    }
}
