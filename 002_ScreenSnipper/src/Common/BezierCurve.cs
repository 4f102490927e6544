/*
 * Samples a quadratic Bézier curve, set by a start, a control and an end point, into a
 * PointCollection with about one point per 20 units of Manhattan distance between the two ends.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ScreenSnipper.Common
{
    public class BezierCurve
    {
        private Point startPoint;//起始点
        private Point controlPoint;//中间点
        private Point endPoint;//结束点

        public BezierCurve(Point start, Point control, Point end)
        {
            startPoint = start;
            controlPoint = control;
            endPoint = end;
        }

        //quadratic 二次方
        private Point CalculateBezierPointForQuadratic(float ratio)
        {
            // Evaluates B(t) = (1−t)²·start + 2t(1−t)·control + t²·end, where t = 0 gives the
            // start point and t = 1 gives the end point.
            Point point = new Point();
            float temp = 1 - ratio;
            point.X = temp * temp * startPoint.X + 2 * ratio * temp * controlPoint.X + ratio * ratio * endPoint.X;
            point.Y = temp * temp * startPoint.Y + 2 * ratio * temp * controlPoint.Y + ratio * ratio * endPoint.Y;
            return point;
        }

        public PointCollection GetBezierCurve()
        {
            var lineLength = (int)(Math.Abs(startPoint.X - endPoint.X) + Math.Abs(startPoint.Y - endPoint.Y));
            // From (0,0) to (100,60) the length is 160, which gives 8 points at t = 8/9 down to
            // 1/9. The points run from near the end back toward the start, and neither endpoint is
            // included. Ends closer together than 20 units give an empty collection.
            var pointCount = lineLength / 20;
            PointCollection points = new PointCollection(pointCount);

            for (float i = pointCount; i >= 1; i--)
            {
                Point p = CalculateBezierPointForQuadratic(i / (pointCount + 1));
                points.Add(p);
            }

            return points;
        }
    }
}
