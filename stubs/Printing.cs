// Stand-in for the outside PDF engine's save, signature and print settings, and for a printer, which writes to a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using DevExpress.Drawing.Printing;

namespace DevExpress.Pdf {
    public class PdfSaveOptions {
        public bool DisableMetadataUpdate { get; set; }
        public bool DisableModDateUpdate { get; set; }
        public bool DisableCreationDateUpdate { get; set; }
    }

    public class PdfSignature {
        public PdfSignature(X509Certificate2 certificate) {
            Certificate = certificate;
        }
        public X509Certificate2 Certificate { get; }
        public string Reason { get; set; }
        public string Location { get; set; }
        public string ContactInfo { get; set; }
    }

    public enum PdfPrintScaleMode { Fit = 0, ActualSize = 1, CustomScale = 2 }

    public enum PdfPrintPageOrientation { Auto = 0, Portrait = 1, Landscape = 2 }

    public class PdfPrinterSettings {
        public PdfPrinterSettings(DXPrinterSettings settings) {
            Settings = settings;
        }
        public DXPrinterSettings Settings { get; }
        // 1-based; null or empty prints every page.
        public int[] PageNumbers { get; set; }
        public float Scale { get; set; } = 100;
        public PdfPrintScaleMode ScaleMode { get; set; }
        public PdfPrintPageOrientation PageOrientation { get; set; }
        public bool PrintInGrayscale { get; set; }
        public bool PrintStickyNotes { get; set; }
        public bool PrintTextAsOutlines { get; set; }
    }

    // Each printed page is one line in the print file.
    public static class PdfPrinter {
        public static void Print(IList<PdfPage> pages, PdfPrinterSettings settings) {
            // Without a print file name this stub throws, whereas real printing sends the pages to
            // the printer the settings select.
            string fileName = settings.Settings?.PrintFileName ?? throw new InvalidOperationException("The printer settings name no print file.");
            DXPaperKind paperKind = settings.Settings.PaperKind;
            PdfRectangle paper = DXPaperKindConverter.ConvertToPdfRectangle(paperKind);
            int[] numbers = settings.PageNumbers;
            if(numbers == null || numbers.Length == 0) {
                numbers = new int[pages.Count];
                for(int i = 0; i < numbers.Length; i++)
                    numbers[i] = i + 1;
            }
            using var writer = new StreamWriter(fileName);
            foreach(int number in numbers) {
                // Numbers outside the document are not printed.
                if(number < 1 || number > pages.Count)
                    continue;
                PdfRectangle box = pages[number - 1].CropBox;
                bool landscape = settings.PageOrientation == PdfPrintPageOrientation.Landscape || settings.PageOrientation == PdfPrintPageOrientation.Auto && box.Width > box.Height;
                double paperWidth = landscape ? paper.Height : paper.Width, paperHeight = landscape ? paper.Width : paper.Height;
                double scale = settings.ScaleMode switch {
                    PdfPrintScaleMode.ActualSize => 100,
                    PdfPrintScaleMode.CustomScale => settings.Scale,
                    _ => Math.Min(paperWidth / box.Width, paperHeight / box.Height) * 100
                };
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "page {0}: paper {1} {2}x{3} {4}, scale {5:0.##}%, grayscale {6}, sticky notes {7}, text as outlines {8}",
                    number, paperKind, paperWidth, paperHeight, landscape ? "landscape" : "portrait", scale, settings.PrintInGrayscale, settings.PrintStickyNotes, settings.PrintTextAsOutlines));
            }
        }
    }
}
