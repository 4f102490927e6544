/*
 * The rules that tell what a free-hand or touch track means: a track that crosses itself closes a
 * loop (IsCrossCircle), one whose ends come back close to each other nearly closes one
 * (IsNearCircle), and a straight stroke corner to corner stands for a rectangle (IsRectangle).
 * Tracks are in the capture window's units, in the order they were drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ScreenSnipper.Common
{
    public class PointCalculator
    {
        /// <summary>
        /// A near circle is at least this wide or high, and its ends are closer than this share
        /// of that size.
        /// </summary>
        private const double MIN_CIRCLE_SIZE = 60;
        private const double NEAR_CIRCLE_GAP = 0.25;

        /// <summary>
        /// A rectangle stroke spans at least this much each way, and this share of its points
        /// keep its direction within ANGLE_TOLERANCE radians.
        /// </summary>
        private const double MIN_RECTANGLE_SIDE = 30;
        private const double ANGLE_TOLERANCE = 0.3;
        private const double STRAIGHT_SHARE = 0.8;

        public static MyRect FindMinRect(IList<Point> track)
        {
            MyRect rect = new MyRect();
            if (track.Count == 0)
            {
                return rect;
            }
            rect.left = track.Min(p => p.X);
            rect.top = track.Min(p => p.Y);
            rect.right = track.Max(p => p.X);
            rect.bottom = track.Max(p => p.Y);
            return rect;
        }

        /// <summary>
        /// True when a segment of the track crosses an earlier one that it does not touch. The
        /// loop then runs from start to end: the segment (start - 1, start) crosses (end, end + 1).
        /// The first loop that closes is taken.
        /// </summary>
        public static bool IsCrossCircle(IList<Point> track, ref int start, ref int end)
        {
            for (int j = 2; j < track.Count - 1; ++j)
            {
                for (int i = 0; i < j - 1; ++i)
                {
                    if (IsSegmentCross(track[i], track[i + 1], track[j], track[j + 1]))
                    {
                        start = i + 1;
                        end = j;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the track is large enough and its last point came back near its first.
        /// </summary>
        public static bool IsNearCircle(IList<Point> track)
        {
            if (track.Count < 3)
            {
                return false;
            }
            MyRect rect = FindMinRect(track);
            double size = Math.Max(rect.right - rect.left, rect.bottom - rect.top);
            Vector gap = track[track.Count - 1] - track[0];
            return size >= MIN_CIRCLE_SIZE && gap.Length < size * NEAR_CIRCLE_GAP;
        }

        /// <summary>
        /// The point where the line through p1 and p2 meets the line through p3 and p4; cross
        /// tells whether they meet. Parallel lines give the middle of p2 and p4.
        /// </summary>
        public static Point GetCrossPoint(Point p1, Point p2, Point p3, Point p4, out bool cross)
        {
            Vector d1 = p2 - p1;
            Vector d2 = p4 - p3;
            double denominator = Vector.CrossProduct(d1, d2);
            cross = denominator != 0;
            if (!cross)
            {
                return new Point((p2.X + p4.X) / 2, (p2.Y + p4.Y) / 2);
            }
            double t = Vector.CrossProduct(p3 - p1, d2) / denominator;
            return p1 + t * d1;
        }

        /// <summary>
        /// True when the track is a straight stroke from one corner of a rectangle to the other:
        /// it spans both ways, its points seen from the first one (angle) keep the direction of
        /// the last, and its steps (relativeAngles, 0 to pi) all lean the same way.
        /// </summary>
        public static bool IsRectangle(List<double> angle, List<double> relativeAngles, IList<Point> track)
        {
            if (angle.Count == 0 || relativeAngles.Count == 0)
            {
                return false;
            }
            MyRect rect = FindMinRect(track);
            if (rect.right - rect.left < MIN_RECTANGLE_SIDE || rect.bottom - rect.top < MIN_RECTANGLE_SIDE)
            {
                return false;
            }
            double diagonal = angle[angle.Count - 1];
            int straight = angle.Count(a => Math.Abs(a - diagonal) < ANGLE_TOLERANCE);
            bool falling = relativeAngles.Average() < Math.PI / 2;
            int sameWay = relativeAngles.Count(a => (a < Math.PI / 2) == falling);
            return straight >= angle.Count * STRAIGHT_SHARE && sameWay >= relativeAngles.Count * STRAIGHT_SHARE;
        }

        private static bool IsSegmentCross(Point a1, Point a2, Point b1, Point b2)
        {
            double d1 = Vector.CrossProduct(a2 - a1, b1 - a1);
            double d2 = Vector.CrossProduct(a2 - a1, b2 - a1);
            double d3 = Vector.CrossProduct(b2 - b1, a1 - b1);
            double d4 = Vector.CrossProduct(b2 - b1, a2 - b1);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }
    }
}
