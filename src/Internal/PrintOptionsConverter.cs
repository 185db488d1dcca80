/*
 * Maps the library's print options onto the PDF engine's printer settings. The printer settings go
 * to the constructor, and page numbers, scale and the grayscale, sticky-note and text-as-outlines
 * flags are copied. The scale mode and orientation enums are translated by switch expressions.
 */
using System;
using DevExpress.Docs.Pdf.Printing;
using DevExpress.Pdf;

namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Provides methods to convert <see cref="PrintOptions"/> to <see cref="PdfPrinterSettings"/>
    /// </summary>
    public static class PrintOptionsConverter
    {
        /// <summary>
        /// Converts <see cref="PrintOptions"/> to <see cref="PdfPrinterSettings"/>.
        /// </summary>
        /// <param name="source">
        /// A <see cref="PrintOptions"/> to be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PdfPrinterSettings"/>.
        /// </returns>
        public static PdfPrinterSettings Convert(PrintOptions source)
        {
            // Scale is copied whatever ScaleMode is.
            PdfPrinterSettings settings = new PdfPrinterSettings(source.PrinterSettings);
            settings.PageNumbers = source.PageNumbers;
            settings.Scale = source.Scale;
            settings.ScaleMode = ConvertScaleMode(source.ScaleMode);
            settings.PageOrientation = ConvertPageOrientation(source.PageOrientation);
            settings.PrintInGrayscale = source.PrintInGrayscale;
            settings.PrintStickyNotes = source.PrintStickyNotes;
            settings.PrintTextAsOutlines = source.PrintTextAsOutlines;

            return settings;
        }

        /// <summary>
        /// Any value outside the three named modes falls back to Fit, so an out-of-range cast value
        /// does not throw.
        /// </summary>
        static PdfPrintScaleMode ConvertScaleMode(PrintScaleMode source)
        {
            return source switch
            {
                PrintScaleMode.ActualSize => PdfPrintScaleMode.ActualSize,
                PrintScaleMode.Fit => PdfPrintScaleMode.Fit,
                PrintScaleMode.CustomScale => PdfPrintScaleMode.CustomScale,
                _ => PdfPrintScaleMode.Fit,
            };
        }

        /// <summary>
        /// Unnamed orientation values fall back to Auto.
        /// </summary>
        static PdfPrintPageOrientation ConvertPageOrientation(PrintPageOrientation source)
        {
            return source switch
            {
                PrintPageOrientation.Auto => PdfPrintPageOrientation.Auto,
                PrintPageOrientation.Portrait => PdfPrintPageOrientation.Portrait,
                PrintPageOrientation.Landscape => PdfPrintPageOrientation.Landscape,
                _ => PdfPrintPageOrientation.Auto,
            };
        }
    }
}
