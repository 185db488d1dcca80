/*
 * Tests signing and printing of small documents built in memory. The signing test parses the
 * signed bytes itself: it reads /ByteRange and checks that the unsigned gap is exactly the hex
 * /Contents string. It then verifies the detached CMS signature over the rest, and PdfPig confirms
 * a signature form field. The printing test sends output to a print file and compares what was
 * written there.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Docs.Pdf;
using DevExpress.Docs.Pdf.Printing;
using DevExpress.Drawing.Printing;
using Xunit;
using PdfDocument = DevExpress.Docs.Pdf.PdfDocument;

namespace Docs.Pdf.Tests {
    public class SignPrintTests {
        [Fact]
        public void SignatureCoversTheWholeFileButItsContents() {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            using var document = new PdfDocument();
            document.Pages.Add(DXPaperKind.A4);
            document.Pages.Add(DXPaperKind.A5);
            var output = new MemoryStream();
            document.Sign(output, new SignatureOptions { Certificate = certificate, Reason = "Approval", Location = "Office", ContactInfo = "me@example.com" });

            byte[] bytes = output.ToArray();
            string text = Encoding.Latin1.GetString(bytes);
            // Groups 1 to 4 are the offset and length of the part before /Contents, then the
            // offset and length of the part after it.
            int[] range = Regex.Match(text, @"/ByteRange \[(\d+) (\d+) (\d+) (\d+)\]").Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            // The two signed parts must start at byte 0 and end at the file's end, so that only
            // the gap between them is left unsigned.
            Assert.Equal((0, bytes.Length), (range[0], range[2] + range[3]));
            // The gap starts at the '<' that opens the hex string, which is the last of the 11
            // characters read here. It ends at the '>' checked next.
            Assert.Equal("/Contents <", text.Substring(range[1] - 10, 11));
            Assert.Equal('>', text[range[2] - 1]);
            var cms = new SignedCms(new ContentInfo(bytes.Take(range[1]).Concat(bytes.Skip(range[2])).ToArray()), detached: true);
            cms.Decode(Convert.FromHexString(text.Substring(range[1] + 1, range[2] - range[1] - 2)));
            // Passing true verifies the signature alone, not the chain of the self-signed
            // certificate.
            cms.CheckSignature(true);
            Assert.Contains("/Reason (Approval) /Location (Office) /ContactInfo (me@example.com)", text);
            using var saved = UglyToad.PdfPig.PdfDocument.Open(bytes);
            Assert.True(saved.TryGetForm(out var form) && form.Fields.Any(field => field.FieldType == UglyToad.PdfPig.AcroForms.Fields.AcroFieldType.Signature));
        }

        [Fact]
        public void PrinterGetsTheChosenPagesWithScaleAndOrientation() {
            using var document = new PdfDocument();
            document.Pages.Add(DXPaperKind.A4);
            document.Pages.Add(842, 595);
            var options = new PrintOptions { PageNumbers = new[] { 2 }, ScaleMode = PrintScaleMode.Fit };
            options.PrinterSettings.PrintFileName = Path.GetTempFileName();
            document.Print(options);
            // Only page 2 (842 by 595) is printed. Fit turns Letter to landscape and takes the
            // smaller of 792/842 and 612/595, which gives 94.06%.
            Assert.Equal(new[] { "page 2: paper Letter 792x612 landscape, scale 94.06%, grayscale True, sticky notes True, text as outlines False" }, File.ReadAllLines(options.PrinterSettings.PrintFileName));
            options.ScaleMode = PrintScaleMode.CustomScale;
            options.Scale = 50;
            options.PageOrientation = PrintPageOrientation.Portrait;
            document.Print(options);
            // Forcing portrait with a custom 50% scale gives Letter as 612x792. Trim drops any
            // trailing line break before the comparison.
            Assert.Equal("page 2: paper Letter 612x792 portrait, scale 50%, grayscale True, sticky notes True, text as outlines False", File.ReadAllText(options.PrinterSettings.PrintFileName).Trim());
            File.Delete(options.PrinterSettings.PrintFileName);
        }
    }
}
