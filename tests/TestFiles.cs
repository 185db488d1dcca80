/*
 * Builds test input as raw bytes. Pdf lays out numbered objects with a matching cross-reference
 * table and trailer. OnePage supplies a fixed catalog, page tree, page, font and content stream
 * around the pieces the caller passes. Png wraps zlib-compressed rows in chunks. Saved writes a
 * PdfDocument to memory and reopens it with PdfPig with lenient parsing off, so malformed output
 * makes a test fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using DevExpress.Docs.Pdf;

namespace Docs.Pdf.Tests {
    // Hand-made input for the tests: small PDFs written byte by byte, and PNG and JPEG images.
    static class TestFiles {
        // Objects are numbered from 1; object 1 is the catalog.
        public static MemoryStream Pdf(params string[] objects) {
            var text = new StringBuilder("%PDF-1.7\n");
            var offsets = new List<int>();
            for(int i = 0; i < objects.Length; i++) {
                // Offsets are counted in chars, which equal byte offsets because the text is
                // encoded as Latin-1, one byte per char.
                offsets.Add(text.Length);
                text.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = text.Length;
            // One subsection counts objects.Length + 1 entries, with entry 0 the free head. With
            // three objects it reads "0 4".
            text.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach(int offset in offsets)
                text.Append($"{offset:D10} 00000 n \n");
            text.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return new MemoryStream(Encoding.Latin1.GetBytes(text.ToString()));
        }

        /// <summary>
        /// /Length is the char count, which equals the byte count only while the content has no
        /// char above U+00FF.
        /// </summary>
        public static string Stream(string content, string entries = "") => $"<<{entries} /Length {content.Length} >>\nstream\n{content}\nendstream";

        // One page, its media box inherited, with Helvetica as /F1, an image as /Im1, and more objects from 7 on.
        public static MemoryStream OnePage(string pageEntries, string content, string image = null, params string[] more) {
            var objects = new List<string> {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 595 842] >>",
                $"<< /Type /Page /Parent 2 0 R /Resources << /Font << /F1 4 0 R >> /XObject << /Im1 6 0 R >> >> /Contents 5 0 R{pageEntries} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                Stream(content)
            };
            // A null object keeps slot 6 filled when no image is given, so the extra objects
            // always begin at 7.
            objects.Add(image ?? "null");
            objects.AddRange(more);
            return Pdf(objects.ToArray());
        }

        // An 8-bit PNG whose pixels all have the given samples, with the given chunks (a palette) before its data; the
        // checksums are left zero.
        public static byte[] Png(int width, int height, byte colorType, byte[] pixel, params (string Type, byte[] Data)[] chunks) {
            var rows = new MemoryStream();
            using(var zlib = new ZLibStream(rows, CompressionLevel.Optimal, true))
                for(int y = 0; y < height; y++) {
                    // Filter type 0 starts each row, so the samples are stored without prediction.
                    zlib.WriteByte(0);
                    for(int x = 0; x < width; x++)
                        zlib.Write(pixel);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            void Chunk(string type, byte[] data) {
                // The big-endian length counts only the data, not the type or checksum.
                png.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
                png.Write(Encoding.ASCII.GetBytes(type));
                png.Write(data);
                png.Write(new byte[4]);
            }
            // Width and height are written as big-endian 32-bit values with only their low byte
            // set, so each must be below 256. Then follow bit depth 8, the colour type, and zeros
            // for compression, filter and interlace.
            Chunk("IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, colorType, 0, 0, 0 });
            foreach(var (type, data) in chunks)
                Chunk(type, data);
            Chunk("IDAT", rows.ToArray());
            Chunk("IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        // A baseline JPEG, 16 by 8 grey pixels.
        public static byte[] Jpeg => Convert.FromBase64String("/9j/2wBDAAEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQH/wAALCAAIABABAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAAP/EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AD//Z");

        public static UglyToad.PdfPig.PdfDocument Saved(PdfDocument document, SaveOptions options = null) {
            var output = new MemoryStream();
            document.Save(output, options);
            return UglyToad.PdfPig.PdfDocument.Open(output.ToArray(), UglyToad.PdfPig.ParsingOptions.LenientParsingOff);
        }
    }
}
