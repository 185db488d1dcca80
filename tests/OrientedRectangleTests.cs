using System.Drawing;
using DevExpress.Docs.Pdf;
using Xunit;

namespace Docs.Pdf.Tests {
    public class OrientedRectangleTests {
        [Fact]
        public void RotatedRectangleTurnsAroundItsPivot() {
            var rectangle = new OrientedRectangle(new PointF(10, 20), 10, 20, -270);
            PointF[] vertices = rectangle.Vertices;
            Assert.Equal(new[] { 10f, 10f, -10f, -10f }, new[] { vertices[0].X, vertices[1].X, vertices[2].X, vertices[3].X }, new ToleranceComparer());
            Assert.Equal(new[] { 20f, 30f, 30f, 20f }, new[] { vertices[0].Y, vertices[1].Y, vertices[2].Y, vertices[3].Y }, new ToleranceComparer());
            RectangleF box = rectangle.BoundingBox;
            Assert.Equal(new[] { -10f, 20f, 20f, 10f }, new[] { box.X, box.Y, box.Width, box.Height }, new ToleranceComparer());
        }
    }

    class ToleranceComparer : System.Collections.Generic.IEqualityComparer<float> {
        public bool Equals(float x, float y) => System.Math.Abs(x - y) < 0.01;
        public int GetHashCode(float value) => 0;
    }
}
