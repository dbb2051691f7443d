/*
 * Represents SVG path commands as segments. Each segment stores its points and, for drawing
 * segments, builds a VectorList at construction. ToString writes the command back in path syntax,
 * with numbers in invariant culture.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PriraTor;
using Point = PriraTor.Point;

namespace SvgParser
{
    public sealed class SvgClosePathSegment : SvgPathSegment
    {
        public SvgClosePathSegment(SvgPathSegment first, SvgPathSegment last)
        {
            Point start = new Point(first.End);
            // Count - 1 picks the final vector of last, so last must hold at least one vector. The
            // closing vector runs from first's end point to that vector's end.
            Point end = last.Vector_List.Element(last.Vector_List.Count - 1).End;

            Vector_List = new VectorList(new Vector(start, end));
        }

        public override string ToString()
        {
            return "z";
        }
    }


    public sealed class SvgCubicCurveSegment : SvgPathSegment
    {
        public PointF FirstControlPoint { get; set; }
        public PointF SecondControlPoint { get; set; }

        public SvgCubicCurveSegment(PointF start, PointF firstControlPoint, PointF secondControlPoint, PointF end, int segments)
        {
            Start = start;
            End = end;
            FirstControlPoint = firstControlPoint;
            SecondControlPoint = secondControlPoint;
            Segments = segments;

            Vector_List = new VectorList(new CubicBezierProperties(new Point(start), new Point(firstControlPoint), new Point(secondControlPoint),  new Point(end), Segments));
        }

        public override string ToString()
        {
            // The start point is left out because path syntax continues from the previous point;
            // controls (1,2), (3,4) and end (5,6) give "C1 2 3 4 5 6".
            return $"C{FirstControlPoint.ToSvgString()} {SecondControlPoint.ToSvgString()} {End.ToSvgString()}";
        }
    }


    public sealed class SvgLineSegment : SvgPathSegment
    {
        public SvgLineSegment(PointF start, PointF end)
        {
            Start = start;
            End = end;

            Vector_List = new VectorList(new Vector(start.X, start.Y, end.X, end.Y));
        }

        public override string ToString()
        {
            return $"L{End.ToSvgString()}";
        }
    }

    public class SvgMoveToSegment : SvgPathSegment
    {

        /// <summary>
        /// Start and End are the same point and no vector is built, so this segment draws nothing.
        /// </summary>
        public SvgMoveToSegment(PointF moveTo)
        {
            Start = moveTo;
            End = moveTo;
        }

        public override string ToString()
        {
            return $"M{Start.ToSvgString()}";
        }
    }

    /// <summary>Helper class to write PointF</summary>
    public static class PointFExtensions
    {
        /// <summary>
        /// Invariant culture keeps "." as the decimal separator in any locale: (1.5, 2) gives "1.5
        /// 2".
        /// </summary>
        public static string ToSvgString(this PointF point) =>
            point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " "
            + point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
