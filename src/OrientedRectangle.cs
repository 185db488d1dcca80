/*
 * Represents a rectangle given by its unrotated top-left corner and size, turned by Angle degrees
 * around Pivot. Vertices rotates the four corners each time it is read, and BoundingBox takes the
 * axis-aligned extent of those points; nothing is cached, as the struct is immutable.
 */
using System;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    public readonly struct OrientedRectangle {
        public float Left { get; }
        public float Top { get; }
        public float Width { get; }
        public float Height { get; }
        public PointF Pivot { get; }
        public double Angle { get; }
        public PointF TopLeft => new PointF(Left, Top);
        /// <summary>
        /// Pivot defaults to the top-left corner, so the rectangle turns about that corner.
        /// </summary>
        public OrientedRectangle(PointF topLeft, float width, float height, double angleDegrees = 0.0) : this(topLeft, width, height, topLeft, angleDegrees) {
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = width;
            Height = height;
            Angle = angleDegrees;
        }
        public OrientedRectangle(PointF topLeft, float width, float height, PointF pivot, double angleDegrees = 0.0) {
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = width;
            Height = height;
            Pivot = pivot;
            Angle = angleDegrees;
        }
        private double AngleRad {
            get {
                // Angles are first folded into 0 up to below 360, e.g. -90 becomes 270 and 725
                // becomes 5.
                double deg = NormalizeAngleDegrees(Angle);
                return deg * (Math.PI / 180.0);
            }
        }
        private PointF LocalTopLeft => TopLeft;
        private PointF LocalTopRight => new PointF(Left + Width, Top);
        private PointF LocalBottomRight => new PointF(Left + Width, Top + Height);
        private PointF LocalBottomLeft => new PointF(Left, Top + Height);
        public PointF[] Vertices {
            get {
                double a = AngleRad;
                var p0 = RotateAround(LocalTopLeft, Pivot, a);
                var p1 = RotateAround(LocalTopRight, Pivot, a);
                var p2 = RotateAround(LocalBottomRight, Pivot, a);
                var p3 = RotateAround(LocalBottomLeft, Pivot, a);
                // Order is top-left, top-right, bottom-right, bottom-left, going around the
                // outline. With corner (0,0), size 10 by 5, pivot (0,0) and 90 degrees they become
                // about (0,0), (0,10), (-5,10), (-5,0).
                return new[] { p0, p1, p2, p3 };
            }
        }
        public RectangleF BoundingBox {
            get {
                var pts = Vertices;
                // Starting from the extreme float values lets the first vertex set every bound;
                // the 90-degree example yields (-5, 0, 5, 10).
                float minX = float.MaxValue, minY = float.MaxValue;
                float maxX = float.MinValue, maxY = float.MinValue;
                foreach(var pt in pts) {
                    if(pt.X < minX)
                        minX = pt.X;
                    if(pt.X > maxX)
                        maxX = pt.X;
                    if(pt.Y < minY)
                        minY = pt.Y;
                    if(pt.Y > maxY)
                        maxY = pt.Y;
                }
                return new RectangleF(minX, minY, maxX - minX, maxY - minY);
            }
        }
        static double NormalizeAngleDegrees(double angleDeg) {
            double v = angleDeg % 360.0;
            if(v < 0)
                v += 360.0;
            return v;
        }
        static PointF RotateAround(PointF pt, PointF center, double angleRad) {
            double c = Math.Cos(angleRad);
            double s = Math.Sin(angleRad);
            float dx = pt.X - center.X;
            float dy = pt.Y - center.Y;
            // Rotates the offset from center: x' = cx + dx·cos − dy·sin, y' = cy + dx·sin +
            // dy·cos; with y growing downward a positive angle turns clockwise.
            return new PointF(center.X + (float)(dx * c) - (float)(dy * s), center.Y + (float)(dx * s) + (float)(dy * c));
        }
    }
}
