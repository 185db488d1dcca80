// Stand-in for the outside PDF engine's rectangles, points, matrices, colours and paper sizes.
using System;
using System.Drawing;
using DevExpress.Drawing.Printing;

namespace DevExpress.Pdf {
    public class PdfRectangle {
        public PdfRectangle(double left, double bottom, double right, double top) {
            Left = Math.Min(left, right);
            Right = Math.Max(left, right);
            Bottom = Math.Min(bottom, top);
            Top = Math.Max(bottom, top);
        }
        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width => Right - Left;
        public double Height => Top - Bottom;
    }

    public readonly struct PdfPoint {
        public PdfPoint(double x, double y) {
            X = x;
            Y = y;
        }
        public double X { get; }
        public double Y { get; }
    }

    // Row-vector convention of PDF: a point (x, y) maps to (a*x + c*y + e, b*x + d*y + f).
    public class PdfTransformationMatrix {
        public PdfTransformationMatrix() : this(1, 0, 0, 1, 0, 0) { }
        public PdfTransformationMatrix(double a, double b, double c, double d, double e, double f) {
            A = a; B = b; C = c; D = d; E = e; F = f;
        }
        public double A { get; }
        public double B { get; }
        public double C { get; }
        public double D { get; }
        public double E { get; }
        public double F { get; }
        public static PdfTransformationMatrix CreateScale(double scaleX, double scaleY) => new PdfTransformationMatrix(scaleX, 0, 0, scaleY, 0, 0);
        // Counter-clockwise, in degrees.
        public static PdfTransformationMatrix CreateRotate(double degree) {
            double radians = degree * Math.PI / 180;
            double cos = Math.Cos(radians), sin = Math.Sin(radians);
            return new PdfTransformationMatrix(cos, sin, -sin, cos, 0, 0);
        }
        // m1 is applied first, then m2.
        public static PdfTransformationMatrix Multiply(PdfTransformationMatrix m1, PdfTransformationMatrix m2) {
            return new PdfTransformationMatrix(
                m1.A * m2.A + m1.B * m2.C, m1.A * m2.B + m1.B * m2.D,
                m1.C * m2.A + m1.D * m2.C, m1.C * m2.B + m1.D * m2.D,
                m1.E * m2.A + m1.F * m2.C + m2.E, m1.E * m2.B + m1.F * m2.D + m2.F);
        }
        public static PdfTransformationMatrix Translate(PdfTransformationMatrix m, double dx, double dy) => new PdfTransformationMatrix(m.A, m.B, m.C, m.D, m.E + dx, m.F + dy);
        public PdfPoint Transform(double x, double y) => new PdfPoint(A * x + C * y + E, B * x + D * y + F);
        internal PdfTransformationMatrix Invert() {
            double det = A * D - B * C;
            return new PdfTransformationMatrix(D / det, -B / det, -C / det, A / det, (C * F - D * E) / det, (B * E - A * F) / det);
        }
    }

    public class PdfColor {
        public PdfColor(params double[] components) {
            Components = components ?? Array.Empty<double>();
        }
        public double[] Components { get; }
    }

    public abstract class PdfColorSpace { }

    public enum PdfDeviceColorSpaceKind { DeviceGray = 0, DeviceRGB = 1, DeviceCMYK = 2 }

    public class PdfDeviceColorSpace : PdfColorSpace {
        public PdfDeviceColorSpace(PdfDeviceColorSpaceKind kind) { }
    }

    public static class PdfColorsConverter {
        // Gray, RGB and CMYK components in 0..1; no colour gives Color.Empty.
        public static Color ConvertToColor(PdfColor color) {
            double[] c = color?.Components ?? Array.Empty<double>();
            switch(c.Length) {
                case 1:
                    return FromRgb(c[0], c[0], c[0]);
                case 3:
                    return FromRgb(c[0], c[1], c[2]);
                case 4:
                    return FromRgb((1 - c[0]) * (1 - c[3]), (1 - c[1]) * (1 - c[3]), (1 - c[2]) * (1 - c[3]));
                default:
                    return Color.Empty;
            }
        }
        static Color FromRgb(double r, double g, double b) {
            static int Byte(double v) => (int)Math.Round(Math.Clamp(v, 0, 1) * 255);
            return Color.FromArgb(Byte(r), Byte(g), Byte(b));
        }
    }

    /// <summary>
    /// Only Letter, Legal, A3, A4 and A5 have a size in this stub, and any other paper kind throws,
    /// although DXPaperKind, like System.Drawing's PaperKind, names many more sizes.
    /// </summary>
    public static class DXPaperKindConverter {
        // Portrait sizes in points (1/72 inch).
        public static PdfRectangle ConvertToPdfRectangle(DXPaperKind kind) {
            (double width, double height) = kind switch {
                DXPaperKind.Letter => (612, 792),
                DXPaperKind.Legal => (612, 1008),
                DXPaperKind.A3 => (842, 1191),
                DXPaperKind.A4 => (595, 842),
                DXPaperKind.A5 => (420, 595),
                _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "No paper size is known for this kind.")
            };
            return new PdfRectangle(0, 0, width, height);
        }
    }
}

namespace DevExpress.Pdf.Drawing.GDI {
    using System.Drawing;

    public static class PdfRectangleGdiExtensions {
        // A RectangleF keeps X as the left edge and Y as the bottom edge.
        public static PdfRectangle ToPdfRectangle(this RectangleF rectangle) => new PdfRectangle(rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
        public static RectangleF ToRectangleF(this PdfRectangle rectangle) => rectangle == null ? RectangleF.Empty : new RectangleF((float)rectangle.Left, (float)rectangle.Bottom, (float)rectangle.Width, (float)rectangle.Height);
    }
}
