/*
 * Extension methods for integer rectangles that give a rectangle's area, the overlap of two
 * rectangles and the size of that overlap, and the corners of a rectangle turned about its centre.
 * IntersectionArea passes the result of Intersection to Area. Rotate stands apart: it works in
 * double precision and narrows only the final points to float.
 */
using System;
using System.Drawing;

namespace Symenex.Common {

  // See: http://stackoverflow.com/questions/1585639/how-to-intersect-two-rectangles-in-c
  // Or just use System.Drawing.Rectangle.Intersect instead.

  public static class DrawingHelper {

    //-----------------------------------------------------------------------------------------------

    public static int Area(this Rectangle source) {
      // Math.Abs keeps the area positive when width or height is negative, and Rectangle.Empty
      // gives 0.
      return Math.Abs(source.Width * source.Height);
    }

    //-----------------------------------------------------------------------------------------------

    public static Rectangle Intersection(this Rectangle first, Rectangle second) {
      // The overlap is found one axis at a time, and edges that only touch (left == right) count
      // as no overlap. Example: (0,0,10,10) and (5,5,10,10) give left 5, right 10, top 5 and
      // bottom 10, so the result is (5,5,5,5) with area 25.
      int left = Math.Max(first.Left, second.Left);
      int right = Math.Min(first.Right, second.Right);
      if (left < right) {
        int top = Math.Max(first.Top, second.Top);
        int bottom = Math.Min(first.Bottom, second.Bottom);
        if (top < bottom)
          return new Rectangle(left, top, right - left, bottom - top);
      }
      return Rectangle.Empty;
    }

    public static int IntersectionArea(this Rectangle first, Rectangle second) {
      return Area(Intersection(first, second));
    }

    //-----------------------------------------------------------------------------------------------

    public static PointF[] Rotate(this Rectangle source, double angleInDegrees) {
      // Each corner is the centre (x, y) plus or minus the half-width vector (cos, sin) and plus
      // or minus the half-height vector (-sin, cos). At 0 degrees, pt1 is the bottom-right corner
      // (x + halfWidth, y + halfHeight), with y growing downward.
      double halfWidth = source.Width / 2.0;
      double halfHeight = source.Height / 2.0;
      double angleInRadians = angleInDegrees * Math.PI / 180.0;
      double widthXcos = halfWidth * Math.Cos(angleInRadians);
      double widthXsin = halfWidth * Math.Sin(angleInRadians);
      double heightXcos = halfHeight * Math.Cos(angleInRadians);
      double heightXsin = halfHeight * Math.Sin(angleInRadians);
      double x = source.X + halfWidth;
      double y = source.Y + halfHeight;
      PointF pt1 = new PointF((float) (x + widthXcos - heightXsin), (float) (y + heightXcos + widthXsin));
      PointF pt2 = new PointF((float) (x - widthXcos - heightXsin), (float) (y + heightXcos - widthXsin));
      PointF pt3 = new PointF((float) (x + widthXcos + heightXsin), (float) (y - heightXcos + widthXsin));
      PointF pt4 = new PointF((float) (x - widthXcos + heightXsin), (float) (y - heightXcos - widthXsin));
      // At 0 degrees the order pt1, pt2, pt4, pt3 walks bottom-right, bottom-left, top-left,
      // top-right. Repeating pt1 at the end closes the outline when the points are drawn as a
      // polyline.
      return new PointF[] { pt1, pt2, pt4, pt3, pt1 };
    }

    //-----------------------------------------------------------------------------------------------

  }

}
