// The library's start: builds a document with text and a form field, finds text in it, saves and signs it, opens
// it again, reads it, and prints it on the stand-in printer.
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DevExpress.Docs.Pdf;
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Docs.Pdf.Printing;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;

// CreateDirectory returns the directory whether or not it already exists, so repeated runs reuse
// it and overwrite its files.
string output = Directory.CreateDirectory("example-out").FullName;
string file = Path.Combine(output, "example.pdf");

using(var document = new PdfDocument()) {
    Page page = document.Pages.Add(DXPaperKind.A4);
    // Locations are in points from the page's bottom-left corner, so Y 760 lies near the top of an
    // A4 page and X 72 is one inch in.
    page.Elements.Add(new TextFragment { Text = "Hello from Docs.Pdf\nA second line", Location = new PointF(72, 760), Font = new DXFont("Helvetica", 14) });
    page.Elements.Add(new TextFragment { Text = "Bold and red", Location = new PointF(72, 700), Font = new DXFont("Times New Roman", 18, DXFontStyle.Bold), Color = Color.Red });
    // The field goes into the document's fields and its widget into the page's widgets; the
    // widget's bounds place the box on the page.
    var agree = new CheckBoxField("agree") { Checked = true };
    document.Fields.Add(agree);
    page.Widgets.Add(new CheckBoxWidget(agree) { Bounds = new RectangleF(72, 640, 14, 14) });
    document.Pages.Add(DXPaperKind.Letter);

    // The first call searches from the first page; another call with the same text would return
    // the next match.
    TextSearchResult found = document.FindText("second");
    Console.WriteLine($"Found \"{found.Parts[0].Text}\" on page {found.PageIndex + 1}");

    // The unsigned copy is written first; the signed copy below is a second write of the same
    // document.
    using(FileStream stream = File.Create(file))
        document.Save(stream);

    // A self-signed certificate valid for one day is enough to sign the example.
    using var key = RSA.Create(2048);
    using X509Certificate2 certificate = new CertificateRequest("CN=Example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
    using(FileStream stream = File.Create(Path.Combine(output, "signed.pdf")))
        document.Sign(stream, new SignatureOptions { Certificate = certificate, Reason = "Example" });
}

// Reading the saved file again shows what survived saving: the pages, the text fragments and the
// field's state.
using(FileStream stream = File.OpenRead(file))
using(var document = new PdfDocument(stream)) {
    foreach(Page page in document.Pages) {
        Console.WriteLine($"Page {page.Width} x {page.Height}");
        foreach(PageFragment fragment in page.Elements)
            if(fragment is TextFragment text)
                Console.WriteLine($"Text \"{text.Text}\" at {text.Location} in {text.Font.Name} {text.Font.Size}");
    }
    Console.WriteLine($"Check box \"agree\" is checked: {((CheckBoxField)document.Fields["agree"]).Checked}");

    // The print output goes to this file, which is then read back and written to the console.
    var print = new PrintOptions();
    print.PrinterSettings.PrintFileName = Path.Combine(output, "print.txt");
    document.Print(print);
    Console.Write(File.ReadAllText(print.PrinterSettings.PrintFileName));
}
Console.WriteLine($"Written to {output}");
