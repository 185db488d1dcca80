// Stand-in for the outside drawing library: fonts, images, string formats, paper kinds and printer settings.
using System;
using System.IO;

namespace DevExpress.Drawing {
    [Flags]
    public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public class DXFont {
        public DXFont(string familyName, float size, DXFontStyle style = DXFontStyle.Regular) {
            Name = familyName;
            Size = size;
            Style = style;
        }
        public string Name { get; }
        public float Size { get; }
        public DXFontStyle Style { get; }
    }

    // Holds the encoded bytes of a PNG or JPEG image.
    public class DXImage {
        DXImage(byte[] data) {
            Data = data;
        }
        public byte[] Data { get; }
        public static DXImage FromStream(Stream stream) {
            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return new DXImage(buffer.ToArray());
        }
    }

    [Flags]
    public enum DXStringFormatFlags { None = 0, DirectionRightToLeft = 1, MeasureTrailingSpaces = 2 }

    public class DXStringFormat {
        public static DXStringFormat CreateGenericTypographic() => new DXStringFormat();
        public DXStringFormatFlags FormatFlags { get; set; }
    }
}

namespace DevExpress.Drawing.Internal {
    [Flags]
    public enum DXFontDecorations { None = 0, Underline = 1, Strikeout = 2 }
}

namespace DevExpress.Drawing.Printing {
    public enum DXPaperKind { Custom = 0, Letter = 1, Legal = 5, A3 = 8, A4 = 9, A5 = 11 }

    public class DXPrinterSettings {
        public DXPaperKind PaperKind { get; set; } = DXPaperKind.Letter;
        // The stand-in printer writes its output to this file.
        public string PrintFileName { get; set; }
    }
}
