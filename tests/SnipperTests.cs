/*
 * Checks the snipping helpers without WPF: cutting a polygon out of a bitmap into a file, the
 * first-use hint flags in the current user's registry, the close message sent to the host, and the
 * geometry that classifies a drawn track. Each fact builds its own input, mostly through Track,
 * and asserts values worked out by hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ScreenSnipper.Common;
using Xunit;
using WinPoint = System.Windows.Point;

namespace Program.Tests
{
    // The parts of 002 that run without WPF.
    public class SnipperTests
    {
        /// <summary>
        /// Turns flat x,y pairs into points: Track(0, 50, 100, 50) gives (0,50) and (100,50). A
        /// trailing odd value is dropped by the integer division.
        /// </summary>
        static List<WinPoint> Track(params double[] xy)
        {
            return Enumerable.Range(0, xy.Length / 2).Select(i => new WinPoint(xy[2 * i], xy[2 * i + 1])).ToList();
        }

        [Fact]
        public void CutPitureSavesThePolygonAndRefusesALine()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp");
            using (Bitmap screen = new Bitmap(200, 100))
            {
                using (Graphics gh = Graphics.FromImage(screen))
                {
                    gh.Clear(Color.Red);
                    // The colour of a kept pixel shows which side of x = 100 it came from.
                    gh.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
                }
                // A triangle from (50,10) to (150,10) and (150,90).
                Assert.True(Util.CutPiture(new[] { 50, 150, 150, 0 }, new[] { 10, 10, 90, 0 }, 3, screen.GetHbitmap(), file));
                // The trailing zeros lie past the count of 3. Three points on y = 20 enclose no
                // area, so this cut is refused and writes no file.
                Assert.False(Util.CutPiture(new[] { 10, 60, 110 }, new[] { 20, 20, 20 }, 3, screen.GetHbitmap(), file + ".2"));
            }
            using (Bitmap cut = new Bitmap(file))
            {
                // The bounding box of the triangle is 150-50 by 90-10.
                Assert.Equal(new Size(100, 80), cut.Size);
                // The cut starts at screen (50,10). So (40,5) is screen (90,15), inside the
                // triangle and red. (95,60) is screen (145,70), blue. (10,70) is screen (60,80),
                // below the hypotenuse and transparent.
                Assert.Equal(Color.Red.ToArgb(), cut.GetPixel(40, 5).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), cut.GetPixel(95, 60).ToArgb());
                Assert.Equal(0, cut.GetPixel(10, 70).A);
            }
            Assert.False(File.Exists(file + ".2"));
            File.Delete(file);
        }

        [Fact]
        public void EachHintIsFirstUntilItIsSetSeen()
        {
            // Deleting the key without throwing when it is absent leaves every flag unset.
            Registry.CurrentUser.DeleteSubKeyTree(ConstVar.MessageTipItem.TrimStart('\\'), false);
            Assert.True(Util.IsFirstTriFinger());
            // The mouse hints stay first after this, so each flag is stored on its own.
            Util.SetNotFirstTrifnger();
            Assert.False(Util.IsFirstTriFinger());
            Assert.True(Util.IsFirstMouseSnipperTouch());
            Assert.True(Util.IsFirstMouseSnipperUnTouch());
            Util.SetNotFirstMouseTouch();
            Util.SetNotFirstMouseUnTouch();
            Assert.False(Util.IsFirstMouseSnipperTouch());
            Assert.False(Util.IsFirstMouseSnipperUnTouch());
        }

        [Fact]
        public void ClosingTheCaptureTellsTheHost()
        {
            // The host side has to be listening before the message is sent.
            HostStandIn.Start();
            IPCHelper.SendUICloseMsg();
            Assert.Equal(IPCHelper.UI_CLOSE_MSG, HostStandIn.NextLine());
        }

        [Fact]
        public void CrossingTrackGivesItsLoop()
        {
            // In at (0,50), round a square, and out again across the first segment.
            List<WinPoint> track = Track(0, 50, 100, 50, 100, 150, 50, 150, 50, 0);
            int start = 0, end = 0;
            // Segment 0-1 on y = 50 crosses segment 3-4 on x = 50, so the loop is points 1 to 3.
            Assert.True(PointCalculator.IsCrossCircle(track, ref start, ref end));
            Assert.Equal(1, start);
            Assert.Equal(3, end);
            bool cross;
            Assert.Equal(new WinPoint(50, 50), PointCalculator.GetCrossPoint(track[start - 1], track[start], track[end], track[end + 1], out cross));
            Assert.True(cross);

            Assert.False(PointCalculator.IsCrossCircle(Track(0, 0, 100, 0, 100, 100, 0, 100), ref start, ref end));
            // Two zero-length segments give no crossing, and the point returned is (50,0).
            Assert.Equal(new WinPoint(50, 0), PointCalculator.GetCrossPoint(new WinPoint(0, 0), new WinPoint(0, 0), new WinPoint(100, 0), new WinPoint(100, 0), out cross));
            Assert.False(cross);
        }

        [Fact]
        public void AlmostClosedTrackIsNearCircle()
        {
            // A gap of about 14 closes a 100-wide track, but a gap of about 71 does not. A gap of
            // about 7 on a 40-wide track is refused, so the result depends on more than the gap
            // alone.
            Assert.True(PointCalculator.IsNearCircle(Track(0, 10, 0, 100, 100, 100, 100, 0, 10, 0)));
            Assert.False(PointCalculator.IsNearCircle(Track(0, 50, 0, 100, 100, 100, 100, 0, 50, 0)));
            Assert.False(PointCalculator.IsNearCircle(Track(0, 5, 0, 40, 40, 40, 40, 0, 5, 0)));
        }

        [Fact]
        public void StraightDiagonalStrokeIsRectangle()
        {
            // Angles as the touch capture keeps them: from the first point, and of each step (0 to pi).
            List<WinPoint> diagonal = Track(0, 0, 20, 10, 40, 20, 60, 30, 80, 40);
            // 0.46 is atan(10/20), so every angle matches and the stroke is straight.
            Assert.True(PointCalculator.IsRectangle(new List<double> { 0.46, 0.46, 0.46, 0.46 }, new List<double> { 0.46, 0.46, 0.46, 0.46 }, diagonal));
            MyRect rect = PointCalculator.FindMinRect(diagonal);
            Assert.Equal(new[] { 0.0, 0, 80, 40 }, new[] { rect.left, rect.top, rect.right, rect.bottom });

            List<WinPoint> zigzag = Track(0, 0, 40, 40, 80, 0, 40, 40, 80, 40);
            // 0.79 and 2.36 are pi/4 and 3pi/4. The downward step is folded into the range 0 to
            // pi.
            Assert.False(PointCalculator.IsRectangle(new List<double> { 0.79, 0, 0.79, 0.46 }, new List<double> { 0.79, 2.36, 2.36, 0 }, zigzag));
            Assert.False(PointCalculator.IsRectangle(new List<double> { 0, 0 }, new List<double> { 0, 0 }, Track(0, 0, 40, 0, 80, 0)));
        }
    }
}
